/*
 * Loops voices[0] and replaces one play in every 5 to 9 with a different clip. Most often that
 * clip is voices[1], but 1 time in 5 it is a random clip from voices[2] to voices[5]. A click
 * interrupts with one of voices[2] to voices[5].
 */
using UnityEngine;

public class sleep : MonoBehaviour
{
    public AudioSource voicectrl;
    public AudioClip[] voices;
    public int loopnum;
    private float nowtime;

    void Start()
    {
        loopnum = UnityEngine.Random.Range(5, 10);
    }

    void Update()
    {
        if (voicectrl.isPlaying == false)
        {
            // The countdown is decremented before the check, so a roll of 5 gives four plays of
            // voices[0] and then the special clip.
            loopnum--;
            if (loopnum == 0)
            {
                if (UnityEngine.Random.Range(0, 5) == 0)
                {
                    voicectrl.clip = voices[2 + UnityEngine.Random.Range(0, 4)];
                    voicectrl.Play();
                }
                else
                {
                    voicectrl.clip = voices[1];
                    voicectrl.Play();
                }
                loopnum = UnityEngine.Random.Range(5, 10);
            }
            else
            {
                voicectrl.clip = voices[0];
                voicectrl.Play();
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            // Play makes isPlaying true, so the interrupting clip does not advance the countdown.
            voicectrl.Stop();
            voicectrl.clip = voices[2 + UnityEngine.Random.Range(0, 4)];
            voicectrl.Play();
        }
    }
}
