/*
 * Drives blend shapes on facecontrol and IK switching from a Unity scene. Each frame it reads the
 * voice AudioSource's output level and animates mouth shapes while sound is present. It also
 * replays a short eye transition on a 15 to 25 second random timer, and calls ikc.IkSet when the
 * Animator's base layer enters certain states or is transitioning. facechange resets the eye and
 * mouth shape groups and records noweye and nowmouth, which Update reads every frame to choose
 * which shapes to drive.
 */
using UnityEngine;

public class Suzukomain : MonoBehaviour
{
    public bool IsTalk;
    public ikcontrol ikc;//IK制御変数
    /// <summary>
    /// Sum, not mean, of absolute sample values from GetLoudness, refreshed every frame; Update
    /// treats 1 or more as sound present.
    /// </summary>
    public float loudness;//平均ラウドネス
    public AudioSource voice;//ここにVoiceを
    public SkinnedMeshRenderer facecontrol;//ここに顔メッシュを
    public Animator posecontrol;
    /// <summary>
    /// noweye and nowmouth select the branches Update drives; values outside 0 to 8 and 0 to 5
    /// match no branch and leave those shapes at zero.
    /// </summary>
    public int noweye;
    public int nowmouth;
    public float nowblow;
    public bool mesen;
    public bool mofuri;

    /// <summary>
    /// Seconds since the eye cycle last restarted; up to 0.25 runs the ramp, later values hold the
    /// steady pose.
    /// </summary>
    float eyetime;
    float preeyetime;
    /// <summary>
    /// Interval after which eyetime restarts; it starts at 0, so the first Update frame restarts
    /// the cycle and picks a real interval.
    /// </summary>
    float eyedefine;
    float mouthopen;
    float nextmouthclose;

    float tillnegoto;
    float negototime;
    AnimatorStateInfo stateInfo;
    int beforehash;
    public int nowtalk;

    // Start is called before the first frame update
    void Start()
    {
        facechange(noweye, nowmouth,nowblow);

        if (mofuri)
        {
            ikc.IkSet(false, true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        loudness = GetLoudness();

        if (loudness >= 1)
        {
            // The phase advances 12 radians per second and weights follow abs(sin), so one
            // open-close cycle lasts PI/12, about 0.26 seconds; at 60 fps each frame adds 0.2.
            mouthopen += Time.deltaTime * 12f;
            if (mouthopen > Mathf.PI)
            {
                // Wrapping to exactly 0 gives this frame a weight of sin(0) = 0, fully closed, and
                // is what lets the silent branch below stop.
                mouthopen = 0;
            }
            if (nowmouth == 0)
            {
                facecontrol.SetBlendShapeWeight(29, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
            }
            if (nowmouth == 1)
            {
                // The two shapes crossfade so their weights sum to 100; at phase 0 shape 25 is
                // 100, the resting value facechange sets for mouth 1.
                facecontrol.SetBlendShapeWeight(26, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
                facecontrol.SetBlendShapeWeight(25, 100 * (1 - Mathf.Abs(Mathf.Sin(mouthopen))));
            }
            if(nowmouth==2)
            {
                facecontrol.SetBlendShapeWeight(28, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
            }
            if (nowmouth == 3)
            {
                facecontrol.SetBlendShapeWeight(27, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
                facecontrol.SetBlendShapeWeight(23,100 * (1 - Mathf.Abs(Mathf.Sin(mouthopen))));
            }
            if(nowmouth==4)
            {
                facecontrol.SetBlendShapeWeight(25,50);
                facecontrol.SetBlendShapeWeight(30,50);
                facecontrol.SetBlendShapeWeight(29, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
            }
            if (nowmouth==5)
            {
                // Oscillates between 80 and 100 instead of closing, matching the 80 facechange
                // sets at rest.
                facecontrol.SetBlendShapeWeight(28, 80+20 * Mathf.Abs(Mathf.Sin(mouthopen)));
            }
        }
        else
        {
            // When sound stops mid-cycle the phase keeps advancing until it wraps to 0, so the
            // mouth finishes closing instead of freezing open; at 0 nothing here runs. The
            // per-mouth code duplicates the branch above and must be changed with it.
            if (mouthopen != 0)
            {
                mouthopen += Time.deltaTime * 12f;
                if (mouthopen > Mathf.PI)
                {
                    mouthopen = 0;
                }
                if (nowmouth == 0)
                {
                    facecontrol.SetBlendShapeWeight(29, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
                }
                if (nowmouth == 1)
                {
                    facecontrol.SetBlendShapeWeight(26, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
                    facecontrol.SetBlendShapeWeight(25, 100 * (1 - Mathf.Abs(Mathf.Sin(mouthopen))));
                }
                if (nowmouth == 2)
                {
                    facecontrol.SetBlendShapeWeight(28, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
                }
                if (nowmouth == 3)
                {
                    facecontrol.SetBlendShapeWeight(27, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
                    facecontrol.SetBlendShapeWeight(23, 100 * (1 - Mathf.Abs(Mathf.Sin(mouthopen))));
                }
                if (nowmouth == 4)
                {
                    facecontrol.SetBlendShapeWeight(25, 50);
                    facecontrol.SetBlendShapeWeight(30, 50);
                    facecontrol.SetBlendShapeWeight(29, 100 * Mathf.Abs(Mathf.Sin(mouthopen)));
                }
                if (nowmouth == 5)
                {
                    facecontrol.SetBlendShapeWeight(28, 80 + 20 * Mathf.Abs(Mathf.Sin(mouthopen)));
                }
            }
        }

        eyetime += Time.deltaTime;

        // For the first 0.25 seconds every eye shape is zeroed and then the current noweye's
        // shapes set, so weights from a previous noweye never linger.
        if (eyetime <= 0.25f)
        {
                        facecontrol.SetBlendShapeWeight(11,0);
            facecontrol.SetBlendShapeWeight(12, 0);
            facecontrol.SetBlendShapeWeight(13, 0);
            facecontrol.SetBlendShapeWeight(14, 0);
            facecontrol.SetBlendShapeWeight(15, 0);
            facecontrol.SetBlendShapeWeight(16, 0);
            facecontrol.SetBlendShapeWeight(17, 0);
            facecontrol.SetBlendShapeWeight(18, 0);
            facecontrol.SetBlendShapeWeight(19, 0);
            facecontrol.SetBlendShapeWeight(20, 0);
            facecontrol.SetBlendShapeWeight(40, 0);

            if (noweye == 0)
            {
                // (0.25 - eyetime) * 400 runs from 100 at eyetime 0 to 50 at 0.125 to 0 at 0.25,
                // ending on the steady 0 of noweye 0.
                facecontrol.SetBlendShapeWeight(12, (0.25f - eyetime) * 400);
            }
            if (noweye == 1)
            {
                // Ramps from 100 down to 25, the steady weight held after 0.25 seconds; noweye 3
                // does the same on shape 12.
                facecontrol.SetBlendShapeWeight(15, (0.25f - eyetime) * 300+25);
            }
            if (noweye == 2)
            {
                facecontrol.SetBlendShapeWeight(15,100);
            }
            if (noweye == 3)
            {
                facecontrol.SetBlendShapeWeight(12, (0.25f - eyetime) * 300 + 25);
            }
            if (noweye == 4)
            {
                facecontrol.SetBlendShapeWeight(12, (0.25f - eyetime) * 400);
                // Shape 12 fades out while shape 11 fades in from 0 to 100, handing over to the
                // steady 100 below; noweye 5 and 6 repeat this with shapes 18 and 19.
                facecontrol.SetBlendShapeWeight(11, eyetime * 400);
            }
            if (noweye == 5)
            {
                facecontrol.SetBlendShapeWeight(12, (0.25f - eyetime) * 400);
                facecontrol.SetBlendShapeWeight(18, eyetime * 400);

            }
            if (noweye == 6)
            {
                facecontrol.SetBlendShapeWeight(12, (0.25f - eyetime) * 400);
                facecontrol.SetBlendShapeWeight(19, eyetime * 400);

            }
            if(noweye==7)
            {
                facecontrol.SetBlendShapeWeight(20, 100);
                facecontrol.SetBlendShapeWeight(40, 100);
            }
            if(noweye==8)
            {
                facecontrol.SetBlendShapeWeight(12, 100);
            }
        }
        else if(eyetime>0.25f)
        {
            // Past 0.25 seconds the same zeroing runs every frame before the steady pose is
            // reapplied; noweye 0 leaves every eye shape at 0.
            facecontrol.SetBlendShapeWeight(11, 0);
            facecontrol.SetBlendShapeWeight(12, 0);
            facecontrol.SetBlendShapeWeight(13, 0);
            facecontrol.SetBlendShapeWeight(14, 0);
            facecontrol.SetBlendShapeWeight(15, 0);
            facecontrol.SetBlendShapeWeight(16, 0);
            facecontrol.SetBlendShapeWeight(17, 0);
            facecontrol.SetBlendShapeWeight(18, 0);
            facecontrol.SetBlendShapeWeight(19, 0);
            facecontrol.SetBlendShapeWeight(20, 0);
            facecontrol.SetBlendShapeWeight(40, 0);

            if (noweye != 0)
            {
                if (noweye == 1)
                {
                    facecontrol.SetBlendShapeWeight(15, 25);
                }
                if (noweye == 2)
                {
                    facecontrol.SetBlendShapeWeight(15, 100);
                }
                if (noweye == 3)
                {
                    facecontrol.SetBlendShapeWeight(12, 25);
                }
                if (noweye == 4)
                {
                    facecontrol.SetBlendShapeWeight(11, 100);

                }
                if (noweye == 5)
                {

                    facecontrol.SetBlendShapeWeight(18, 100);

                }
                if (noweye == 6)
                {

                    facecontrol.SetBlendShapeWeight(19, 100);

                }
                if (noweye == 7)
                {
                    facecontrol.SetBlendShapeWeight(20, 100);
                    facecontrol.SetBlendShapeWeight(40, 100);
                }
                if (noweye == 8)
                {
                    facecontrol.SetBlendShapeWeight(12, 100);
                }
            }
        }
        

        // Restarting eyetime replays the 0.25 second ramp; the next interval is 20 plus a random
        // offset in [-5, 5], so 15 to 25 seconds.
        if (eyetime > eyedefine)
        {
            eyetime = 0;
            eyedefine = 20+Random.Range(-5f, 5f);
        }

        preeyetime = eyetime;

        

        stateInfo = posecontrol.GetCurrentAnimatorStateInfo(0);

        // True only on the first frame a new state is seen, so each IkSet below fires once per
        // state entry.
        if (beforehash != stateInfo.nameHash)
        {
            if (stateInfo.nameHash == Animator.StringToHash("Base Layer.suzuko_moji"))
            {
                if (mesen)
                {
                    ikc.IkSet(false, true);
                }
                else
                {
                    ikc.IkSet(false, false);
                }
                Debug.Log("mojimoji");
            }

            if (stateInfo.nameHash == Animator.StringToHash("Base Layer.suzuko_naderare"))
            {
                    ikc.IkSet(false, true);
                
                Debug.Log("mojimoji");
            }

            if (stateInfo.nameHash == Animator.StringToHash("Base Layer.suzuko_unazuki"))
            {
                ikc.IkSet(false, false);
                Debug.Log("unazuki");
            }

            if (stateInfo.nameHash == Animator.StringToHash("Base Layer.base"))
            {
                    ikc.IkSet(true, false);

                Debug.Log("base");
            }

        }
        else
        {
            // While layer 0 transitions within an unchanged state hash, IkSet runs every frame:
            // (false, true) only when mofuri and mesen are both set, otherwise (true, false).
            if(posecontrol.IsInTransition(0))
            {
                if (mofuri)
                {
                    if (mesen)
                    {
                        ikc.IkSet(false, true);
                    }
                    else
                    {
                        ikc.IkSet(true, false); 
                    }
                }
                else
                {
                    ikc.IkSet(true, false);
                }
            }
        }
        beforehash = stateInfo.nameHash;  
    }

    public void posechange(string id)
    {
        // id must name an Animator trigger parameter; the resulting state change is handled by
        // Update's hash check once the Animator reports it.
        posecontrol.SetTrigger(id);
    }

    public void facechange(int eye, int mouth,float blow)
    {
        facecontrol.SetBlendShapeWeight(11, 0);
        facecontrol.SetBlendShapeWeight(12, 0);
        facecontrol.SetBlendShapeWeight(13, 0);
        facecontrol.SetBlendShapeWeight(14, 0);
        facecontrol.SetBlendShapeWeight(15, 0);
        facecontrol.SetBlendShapeWeight(16, 0);
        facecontrol.SetBlendShapeWeight(17, 0);
        facecontrol.SetBlendShapeWeight(18, 0);
        facecontrol.SetBlendShapeWeight(19, 0);
        facecontrol.SetBlendShapeWeight(20, 0);
        facecontrol.SetBlendShapeWeight(40, 0);
        noweye = eye;
        // Resetting eyetime replays the 0.25 second eye ramp for the new expression.
        eyetime = 0;

        facecontrol.SetBlendShapeWeight(23, 0);
        facecontrol.SetBlendShapeWeight(25, 0);
        facecontrol.SetBlendShapeWeight(26, 0);
        facecontrol.SetBlendShapeWeight(27, 0);
        facecontrol.SetBlendShapeWeight(28, 0);
        facecontrol.SetBlendShapeWeight(29, 0);
        facecontrol.SetBlendShapeWeight(30, 0);
        facecontrol.SetBlendShapeWeight(31, 0);
        facecontrol.SetBlendShapeWeight(32, 0);
        facecontrol.SetBlendShapeWeight(33, 0);
        nowmouth = mouth;
        mouthopen = 0;

        if (nowmouth == 1)
        {
            // These resting weights equal what Update writes at phase 0, so the face does not jump
            // when sound starts or ends; mouth 0 and 2 rest at 0.
            facecontrol.SetBlendShapeWeight(25, 100);
        }
        if (nowmouth == 3)
        {
            facecontrol.SetBlendShapeWeight(23, 100);
        }
        if (nowmouth == 4)
        {
            facecontrol.SetBlendShapeWeight(25,50);
            facecontrol.SetBlendShapeWeight(30,50);

        }
        if(nowmouth == 5)
        {
            facecontrol.SetBlendShapeWeight(28,80);
        }

        // blow is split by sign: 30 sets shape 6 to 30, -30 sets shape 5 to 30, and 0 leaves both
        // at 0.
        facecontrol.SetBlendShapeWeight(5, 0);
        facecontrol.SetBlendShapeWeight(6, 0);
        if(blow>0)
        {
            facecontrol.SetBlendShapeWeight(6, blow);
        }
        else if(blow<0)
        {
            facecontrol.SetBlendShapeWeight(5, -blow);

        }

    }

    private float GetLoudness()//ここからラウドネスを撮る
    {
        float[] sample = new float[256];
        float temp_loudness = 0;
        voice.GetOutputData(sample, 0);
        foreach (float item in sample)
        {
            temp_loudness += Mathf.Abs(item);
        }
        // Returns the plain sum, so Update's threshold of 1 means a mean absolute sample of 1/256,
        // about 0.0039.
        return temp_loudness;
    }
}
