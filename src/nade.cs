/*
 * While the left button is held, casts a ray from the main camera each frame and reacts when it
 * hits an object named "atama". The clip and face depend on the band that gm.koukando falls in.
 * Below 40, a fixed clip replays whenever the voice is silent. At 40 and above, the animator bool
 * "naderare" acts as a latch, so a random clip plays once per stroke. Any frame not on atama
 * clears that bool.
 */
using UnityEngine;

public class nade : MonoBehaviour
{
    private GameObject clickedGameObject;
    public Animator mofor;
    public gamemain gm;
    public AudioSource voicectrl;
    public AudioClip[] voices;
    public Suzukomain talksuzuko;
    void Update()
    {
        clickedGameObject = null;

        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit))
            {
                clickedGameObject = hit.collider.gameObject;
            }

            if (clickedGameObject != null)
            {
                Debug.Log(clickedGameObject);
                if (clickedGameObject.name == "atama")
                {
                    if (gm.koukando < 20)
                    {
                        // Because this band has no latch, holding the button repeats the clip each
                        // time it ends.
                        if (voicectrl.isPlaying == false)
                        {
                            voicectrl.clip = voices[0];
                            voicectrl.Play();
                            talksuzuko.facechange(3, 3, -30);
                        }
                    }
                    else if (gm.koukando < 40)
                    {
                        if (voicectrl.isPlaying == false)
                        {
                            voicectrl.clip = voices[1];
                            voicectrl.Play();
                            talksuzuko.facechange(3, 3, -30);
                        }
                    }
                    else if (gm.koukando < 60)
                    {
                        // The bool is still false only on the first frame of a stroke, so the
                        // clip, IK release and face change run once.
                        if (!mofor.GetBool("naderare"))
                        {
                            // Index ranges are 2–4, 2–7 and 2–12 across the three upper bands, so
                            // voices needs 13 entries.
                            int num = 2 + UnityEngine.Random.Range(0, 3);
                            voicectrl.Stop();
                            voicectrl.clip = voices[num];
                            voicectrl.Play();
                            talksuzuko.ikc.IkSet(false);
                            talksuzuko.facechange(8, 1, -30);
                        }
                        // Set on every frame of the stroke so the latch holds until contact ends.
                        mofor.SetBool("naderare", true);
                    }
                    else if (gm.koukando < 80)
                    {
                        if (!mofor.GetBool("naderare"))
                        {
                            int num = 2 + UnityEngine.Random.Range(0, 6);
                            voicectrl.Stop();
                            voicectrl.clip = voices[num];
                            voicectrl.Play();
                            talksuzuko.ikc.IkSet(false);
                            talksuzuko.facechange(8, 1, -30);
                        }
                        mofor.SetBool("naderare", true);
                    }
                    else
                    {
                        if (!mofor.GetBool("naderare"))
                        {
                            int num = 2 + UnityEngine.Random.Range(0, 11);
                            voicectrl.Stop();
                            voicectrl.clip = voices[num];
                            voicectrl.Play();
                            talksuzuko.ikc.IkSet(false);
                            talksuzuko.facechange(8, 1, -30);
                        }
                        mofor.SetBool("naderare", true);
                    }
                }
            }
        }

        // Covers release, a miss and a hit on any other object. The null reset at the top of
        // Update makes a release count here.
        if (clickedGameObject == null || clickedGameObject.name != "atama")
        {
            mofor.SetBool("naderare", false);
        }
    }
}
