/*
 * While the left button is held, casts a ray from the main camera each frame. The first frame it
 * hits an object named "mof" picks a clip index, from a range that widens as gm.koukando rises. It
 * then plays that clip and sets the animator and suzuko's face. Holding keeps "kyun" on, while
 * releasing or hitting nothing resets every value.
 */
using UnityEngine;

public class mofu : MonoBehaviour
{
    private GameObject clickedGameObject;
    public Animator mofor;
    public gamemain gm;
    public AudioSource voicectrl;
    public AudioClip[] voices;
    public Suzukomain suzuko;
    /// <summary>
    /// Ensures a clip is chosen once per press on mof, not every frame.
    /// </summary>
    private bool mofed;
    public int mofnum;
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
                if (clickedGameObject.name == "mof")
                {
                    if (mofed == false)
                    {
                        mofed = true;
                        // From the lowest band up, the index ranges are 0, 0–1, 0–4, 0–7 and 0–12,
                        // with the upper bound excluded. The top band therefore needs at least 13
                        // clips in voices.
                        if (gm.koukando < 20)
                        {
                            mofnum = 0;
                            suzuko.facechange(6, 2, 50);
                        }
                        else if (gm.koukando < 40)
                        {
                            mofnum = UnityEngine.Random.Range(0, 2);
                        }
                        else if (gm.koukando < 60)
                        {
                            mofnum = UnityEngine.Random.Range(0, 5);
                        }
                        else if (gm.koukando < 80)
                        {
                            mofnum = UnityEngine.Random.Range(0, 8);
                        }
                        else
                        {
                            mofnum = UnityEngine.Random.Range(0, 13);
                        }
                        // Indices 8, 10, 11 and 12 also change the face.
                        if (mofnum == 8 || mofnum >= 10)
                        {
                            suzuko.facechange(2, 1, -50);
                        }
                        voicectrl.Stop();
                        voicectrl.clip = voices[mofnum];
                        voicectrl.Play();
                        // Index 0 fires the one-shot biku trigger. Every other index holds the
                        // kyun bool.
                        if (mofnum == 0)
                        {
                            mofor.SetTrigger("biku");
                        }
                        else
                        {
                            mofor.SetBool("kyun", true);
                        }
                    }
                    else
                    {
                        if (mofnum >= 1)
                        {
                            mofor.SetBool("kyun", true);
                        }
                    }
                }
                else
                {
                    // Dragging off mof onto another collider keeps kyun on for non-zero reactions.
                    // mofnum is -1 after a reset, so this stays off until an index has been
                    // picked.
                    if (mofnum >= 1)
                    {
                        mofor.SetBool("kyun", true);
                    }
                }
            }
            else
            {
                // A ray that hits nothing resets exactly as a release does. The face returns to
                // (0, 0, 0) unless suzuko.noweye is already 0.
                mofed = false;
                mofnum = -1;
                mofor.SetBool("kyun", false);
                if (suzuko.noweye != 0)
                {
                    suzuko.facechange(0, 0, 0);
                }
            }
        }
        else
        {
            mofed = false;
            mofnum = -1;
            mofor.SetBool("kyun", false);
            if (suzuko.noweye != 0)
            {
                suzuko.facechange(0, 0, 0);
            }
        }
    }
}
