/*
 * Fades an Animator's look-at IK in or out over half a second whenever IkSet toggles lookmode,
 * with an option to keep only the eyes aimed, called mesen. Start copies the default weights,
 * IkSet records the mode change and resets animtime, and OnAnimatorIK advances animtime and scales
 * the weights by it. After animation, LateUpdate clamps each eye bone's local rotation to a fixed
 * range.
 */
using UnityEngine;

public class ikcontrol : MonoBehaviour
{
    //ここから見る
    public Animator animator;//上半身だけ動かす用
    public Transform lookat;//どこ見るかの変数
    public bool lookmode;//見てる状態かどうか
    /// <summary>
    /// Runs from 0 to 1 during a fade and stays at 1 afterwards. It starts at 0 with lookmode
    /// false, so the first half second runs a fade-out.
    /// </summary>
    public float animtime;//いつど初期化入れるか
    /// <summary>
    /// These four values are passed to SetLookAtWeight. Start sets them from the defaults below.
    /// </summary>
    public float lookeye;
    public float lookbody;
    public float lookhead;
    public float clamp;
    private float def_lookeye = 0.6f;
    private float def_lookbody = 0.2f;
    private float def_lookhead = 0.4f;
    private float def_clamp = 1;

    public Transform eyeR;
    public Transform eyeL;
    public bool mesen;//目線だけ対応するかどうか
    /// <summary>
    /// The mesen value from before the last IkSet. While fading in, it keeps the eyes at full
    /// weight if they were already tracking.
    /// </summary>
    private bool beforemesen;

    void Start()
    {
        lookeye = def_lookeye;
        lookbody = def_lookbody;
        lookhead = def_lookhead;
        clamp = def_clamp;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Runs after the animation and IK, so the clamp overrides whatever they produced.
    /// </summary>
    void LateUpdate()
    {
        // eulerAngles reports 0 to 360 degrees, so angles above 180 are shifted to signed values
        // before clamping. For example, 350 becomes -10.
        Vector3 tmprot = eyeL.localRotation.eulerAngles;
        float tmprotx = tmprot.x;
        if (tmprotx > 180)
        {
            tmprotx -= 360;
        }
        if (tmprotx > 10)
        {
            tmprotx = 10;
        }
        if (tmprotx < -10)
        {
            tmprotx = -10;
        }

        // The left eye's yaw range of -15 to 4 mirrors the right eye's range of -4 to 15 below.
        float tmproty = tmprot.y;
        if (tmproty > 180)
        {
            tmproty -= 360;
        }
        if (tmproty > 4)
        {
            tmproty = 4;
        }
        if (tmproty < -15)
        {
            tmproty = -15;
        }

        float tmprotz = tmprot.z;
        eyeL.localRotation = Quaternion.Euler(new Vector3(tmprotx, tmproty, tmprotz));
        tmprot = eyeR.localRotation.eulerAngles;

        tmprotx = tmprot.x;
        if (tmprotx > 180)
        {
            tmprotx -= 360;
        }
        if (tmprotx > 10)
        {
            tmprotx = 10;
        }
        if (tmprotx < -10)
        {
            tmprotx = -10;
        }

        tmproty = tmprot.y;
        if (tmproty > 180)
        {
            tmproty -= 360;
        }
        if (tmproty > 15)
        {
            tmproty = 15;
        }
        if (tmproty < -4)
        {
            tmproty = -4;
        }

        tmprotz = tmprot.z;
        eyeR.localRotation = Quaternion.Euler(new Vector3(tmprotx, tmproty, tmprotz));
    }

    void OnAnimatorIK()
    {
        // animtime runs from 0 to 1 over half a second after IkSet changes lookmode. Body and head
        // weights (lookbody, lookhead) scale with it to fade in, or with 1-animtime to fade out.
        if (animtime < 1)
        {
            // Multiplying by 2 makes the fade last 0.5 s. The value is capped at 1 so later
            // weights never overshoot.
            animtime += Time.deltaTime*2;
            if (animtime > 1) { animtime = 1; }
            if (lookmode)
            {
                animator.SetLookAtWeight(1, lookbody * animtime, lookhead * animtime, lookeye* animtime, clamp);
                if (beforemesen)
                {
                    animator.SetLookAtWeight(1, lookbody * animtime, lookhead * animtime, lookeye, clamp);
                }
                animator.SetLookAtPosition(lookat.position);
            }
            else
            {
                animator.SetLookAtWeight(1, lookbody *(1-animtime), lookhead * (1-animtime), lookeye * (1 - animtime), clamp);
                if (mesen)
                {
                    animator.SetLookAtWeight(1, lookbody * (1 - animtime), lookhead * (1 - animtime), lookeye, clamp);
                }
                animator.SetLookAtPosition(lookat.position);
            }
        }
        else
        {
            // If both flags are set, the mesen call comes later and wins, leaving only the eyes
            // weighted.
            if (lookmode)
            {
                animator.SetLookAtWeight(1, lookbody, lookhead, lookeye, clamp);
                animator.SetLookAtPosition(lookat.position);
            }
            if (mesen)
            {
                animator.SetLookAtWeight(1, 0, 0, lookeye, clamp);
                animator.SetLookAtPosition(lookat.position);
            }
        }
    }
    /// <summary>
    /// 目線あわせの処理（アニメーション無視してスクリプトでモーションを作る）
    /// </summary>
    /// <param name="tf">目線を合わせるかどうか</param>
    /// <param name="nextmesen">目線は動かすかどうか</param>
    public void IkSet(bool tf,bool nextmesen=false)
    {
        // The previous value is saved before being overwritten, because OnAnimatorIK reads it
        // during the fade-in.
        beforemesen = mesen;
        mesen = nextmesen;
        // The fade restarts only when lookmode actually changes. A repeated call still updates
        // mesen.
        if (tf && !lookmode)
        {
            animtime = 0;
            lookmode = true;
        }
        if (!tf && lookmode)
        {
            animtime = 0;
            lookmode = false;
        }
    }
}
