/*
 * Drives one or more character faces and bodies each frame from the voice output level, the clock
 * and a scripted talk sequence. Update measures loudness, starts the talk sequence on the hour and
 * half hour, and while idle and silent applies a resting face, then plays a random clip from
 * negotos every 50 to 60 seconds. During a sequence, Update calls talknext each time a clip ends,
 * and talknext steps through talks, changing face, animator flags and IK. facechange writes noweye
 * and nowmouth, and the per-face loop in Update reads them to animate mouth and blink blend
 * shapes. Per-face state is kept in index-aligned arrays sized in Start.
 */
using UnityEngine;
using System;

public class KyubiMain : MonoBehaviour
{
    /*----8>--------8>--------8>--------8>--------8>--------8>--------8>
     * Kyubiくんの挙動をすべて管理するスクリプトです。
     * 以下が使えるChangeについて
     * 
     * -posechange
     * --id,TFを入れたらその通りにアニメーションを変更してくれます。
     * 
     * -facechange
     * --eye,mouth,blow,targetを入れたらその通りに変えてくれます。
     * 
     * --↓表情番号↓
     * -目-   -口-   (かわ)
     * 0'無'  0'無'  0'無'
     * 1'＾'  1'ぺ'  1'＼/'
     * 2'ー'  2'あ'  2'/＼'
     * 3'゜'  3'お'  3'￣'
     * 4'˙˚' 4'！'  
     * 5'˚˙' 5'ー' 
     * 6'˙˙'
     * 7'ー-'
     * 8'kawa'
     * -------------------
     *
     *  loudnessで口パク判定してるよ.
     *  Updateの中にIsTaik使ってるのはみぅー時の時.
     * 
     *  指定したposecontrolの中とかfacecontrolの指定している子供を動かしています。
     ----8>--------8>--------8>--------8>--------8>--------8>--------8>*/

    public bool IsTalk;//会話流れ有効化フラグ
    /// <summary>
    /// Switched on at talk step 1 and off when the sequence ends, both in talknext.
    /// </summary>
    public ikcontrol ikc;//IKコントロール
    /// <summary>
    /// Sum of the absolute values of 256 output samples, recomputed at the start of each Update.
    /// Lip sync runs while it is at least 1. For example, samples averaging 0.004 in magnitude give
    /// about 1.02.
    /// </summary>
    public float loudness;//声量
    public AudioSource kyubivoice;//ボイス
    /// <summary>
    /// Entry i pairs with entry i of noweye, nowmouth, eyetime and mouthopen. It must have no more
    /// entries than posecontrol, because those arrays are sized from posecontrol.
    /// </summary>
    public SkinnedMeshRenderer[] facecontrol;//顔
    /// <summary>
    /// Its length sizes every per-face array. Entry 0 receives the talk bool and the bikkuri
    /// trigger.
    /// </summary>
    public Animator[] posecontrol;//アニメ
    /// <summary>
    /// Set only through facechange and read every frame by the blink code. Entry 0 also tells
    /// Update whether the idle face has been applied.
    /// </summary>
    public int[] noweye;//今の目
    public int[] nowmouth;//今の口
    public float[] nowblow;//今の頬
    /// <summary>
    /// Seconds since the last blink started. The first 0.25 s after each reset is the blink window.
    /// </summary>
    private float[] eyetime;//目のやつ
    private float[] preeyetime;//こっちは使ってない
    /// <summary>
    /// Starts at 0, so the first frame resets eyetime and rolls an interval. After that each
    /// interval falls between 15 and 25 seconds.
    /// </summary>
    private float[] eyedefine;//目の間隔
    /// <summary>
    /// Phase in radians from 0 to π. Lip-sync weights use its absolute sine, so one open-close
    /// cycle lasts π/12, about 0.26 s.
    /// </summary>
    private float[] mouthopen;//口の間隔
    private float[] nextmouthclose;//口を閉じるかもしれないやつ
    /// <summary>
    /// Starts at 0, so the first idle clip plays on the first silent frame after the idle face is
    /// set.
    /// </summary>
    private float tillnegoto;//ネガティブボイスまで何秒
    private float negototime;//ネガティブボイスカウント
    /// <summary>
    /// Starts at DateTime.MinValue, so the first time check passes at once.
    /// </summary>
    private DateTime lasttalk;//最後にみぅートークを始めた時刻
    /// <summary>
    /// Entry 0 is played by talkstart. Steps 1 to 4 have hard-coded face changes in talknext, and
    /// later entries only play audio.
    /// </summary>
    public AudioClip[] talks;//みぅー時のボイス
    /// <summary>
    /// Entry 0 also plays as the closing clip of every talk sequence.
    /// </summary>
    public AudioClip[] negotos;//ネガティブボイス達
    public int nowtalk;//今のみぅートーク番号

    // Start is called before the first frame update
    void Start()
    {
        // Every array starts zeroed, so each face begins with eye 0 and mouth 0 and blinks on the
        // first frame.
        noweye = new int[posecontrol.Length];
        nowmouth = new int[posecontrol.Length];
        nowblow = new float[posecontrol.Length];
        eyetime = new float[posecontrol.Length];
        preeyetime = new float[posecontrol.Length];
        eyedefine = new float[posecontrol.Length];
        mouthopen = new float[posecontrol.Length];
        nextmouthclose = new float[posecontrol.Length];
    }

    // Update is called once per frame
    void Update()
    {
        // Measured before the branches so this frame's lip sync uses this frame's audio.
        loudness = GetLoudness();//声量

        if (IsTalk == false)
        {
            // talkstart sets IsTalk, which keeps this check from running again until the sequence
            // ends. lasttalk keeps a sequence that ends within the same minute from starting again.
            if ((DateTime.Now.Minute == 0|| DateTime.Now.Minute == 30) && (DateTime.Now - lasttalk).TotalMinutes >= 1)
            {
                lasttalk = DateTime.Now;
                talkstart();
            }
            // Idle behaviour waits for any clip to finish, including the closing clip of a talk
            // sequence.
            if (kyubivoice.isPlaying == false)
            {
                // facechange(8, 0, -20) sets eye 8 on face 0, so the next silent frame takes the
                // else branch. Any other eye, such as the 3 left after a sequence, brings the idle
                // face back first.
                if (noweye[0] != 8)//kawa
                {
                    facechange(8, 0, -20);//hohojiri
                }
                else
                {
                    // The countdown only runs while silent with the idle face on, so time spent
                    // speaking does not count.
                    negototime += Time.deltaTime;
                    if (negototime>=tillnegoto)
                    {
                        negototime = 0;
                        tillnegoto = UnityEngine.Random.Range(50f, 60f);
                        // The integer overload of Random.Range excludes its upper bound, so any
                        // entry of negotos can be chosen.
                        kyubivoice.clip = negotos[UnityEngine.Random.Range(0, negotos.Length)];
                        kyubivoice.Play();
                    }
                }
            }
        }
        else
        {
            // talknext starts a new clip, so it runs once per finished clip rather than every
            // frame.
            if (kyubivoice.isPlaying == false)
            {
                talknext();
            }
        }
        // Each face runs its lip-sync and blink logic on its own, using its own entries in the
        // arrays.
        for (int multican = 0; multican < facecontrol.Length; multican++)
        {
            //口パク
            if (loudness >= 1)
            {
                // At 12 rad/s, 0.1 s of sound moves the phase to 1.2, where the sine is about 0.93
                // and the weight about 93.
                mouthopen[multican] += Time.deltaTime * 12;
                if (mouthopen[multican] > Mathf.PI)
                {
                    mouthopen[multican] = 0;
                }

                if (nowmouth[multican] == 0)
                {
                    // 「無」から「あ」へ
                    facecontrol[multican].SetBlendShapeWeight(29, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                }
                // Mouths 1 and 3 crossfade two shapes whose weights always add up to 100. At phase
                // 0 they return to the resting weights that facechange sets.
                if (nowmouth[multican] == 1)
                {
                    // 「ぺ」から「あ」へ
                    facecontrol[multican].SetBlendShapeWeight(26, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                    facecontrol[multican].SetBlendShapeWeight(25, 100f * (1f - Mathf.Abs(Mathf.Sin(mouthopen[multican]))));
                }
                if (nowmouth[multican] == 2)
                {
                    // 「あ」から「うわ」へ、うわうわしたい。
                    facecontrol[multican].SetBlendShapeWeight(28, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                }
                if (nowmouth[multican] == 3)
                {
                    // 「お」から「あ」へ
                    facecontrol[multican].SetBlendShapeWeight(27, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                    facecontrol[multican].SetBlendShapeWeight(23, 100f * (1f - Mathf.Abs(Mathf.Sin(mouthopen[multican]))));
                }
                // The two 50 weights match the resting values facechange sets for mouth 4, and
                // only the third shape oscillates.
                if (nowmouth[multican] == 4)
                {
                    // ！
                    facecontrol[multican].SetBlendShapeWeight(25, 50f);
                    facecontrol[multican].SetBlendShapeWeight(30, 50f);
                    facecontrol[multican].SetBlendShapeWeight(29, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                }
                // Oscillates between 80, the resting value from facechange, and 100.
                if (nowmouth[multican] == 5)
                {
                    // ー
                    facecontrol[multican].SetBlendShapeWeight(33, 80 + 20 * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                }
            }
            else
            {
                // After the sound stops, a cycle already under way runs on until the phase wraps
                // to 0. At that point every formula gives its resting weight, so the mouth ends
                // closed instead of frozen open.
                if (mouthopen[multican] != 0)
                {
                    mouthopen[multican] += Time.deltaTime * 12;
                    if (mouthopen[multican] > Mathf.PI)
                    {
                        mouthopen[multican] = 0;
                    }

                    if (nowmouth[multican] == 0)
                    {
                        // 「無」から「あ」へ
                        facecontrol[multican].SetBlendShapeWeight(29, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                    }
                    if (nowmouth[multican] == 1)
                    {
                        // 「ぺ」から「あ」へ
                        facecontrol[multican].SetBlendShapeWeight(26, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                        facecontrol[multican].SetBlendShapeWeight(25, 100f * (1f - Mathf.Abs(Mathf.Sin(mouthopen[multican]))));
                    }
                    if (nowmouth[multican] == 2)
                    {
                        // 「あ」から「うわ」へ、うわうわしたい。
                        facecontrol[multican].SetBlendShapeWeight(28, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                    }
                    if (nowmouth[multican] == 3)
                    {
                        // 「お」から「あ」へ
                        facecontrol[multican].SetBlendShapeWeight(27, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                        facecontrol[multican].SetBlendShapeWeight(23, 100f * (1f - Mathf.Abs(Mathf.Sin(mouthopen[multican]))));
                    }
                    if (nowmouth[multican] == 4)
                    {
                        // ！
                        facecontrol[multican].SetBlendShapeWeight(25, 50f);
                        facecontrol[multican].SetBlendShapeWeight(30, 50f);
                        facecontrol[multican].SetBlendShapeWeight(29, 100f * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                    }
                    if (nowmouth[multican] == 5)
                    {
                        // ー
                        facecontrol[multican].SetBlendShapeWeight(33, 80 + 20 * Mathf.Abs(Mathf.Sin(mouthopen[multican])));
                    }
                }
            }


            //目パチ設定
            eyetime[multican] += Time.deltaTime;
            // Each frame of the window clears all eye shapes, then drives only those of the
            // current eye. facechange also resets eyetime, so every new eye starts with this
            // window.
            if (eyetime[multican] <= 0.25f)
            {
                facecontrol[multican].SetBlendShapeWeight(11, 0);
                facecontrol[multican].SetBlendShapeWeight(12, 0);
                facecontrol[multican].SetBlendShapeWeight(13, 0);
                facecontrol[multican].SetBlendShapeWeight(14, 0);
                facecontrol[multican].SetBlendShapeWeight(15, 0);
                facecontrol[multican].SetBlendShapeWeight(16, 0);
                facecontrol[multican].SetBlendShapeWeight(17, 0);
                facecontrol[multican].SetBlendShapeWeight(18, 0);
                facecontrol[multican].SetBlendShapeWeight(19, 0);
                facecontrol[multican].SetBlendShapeWeight(20, 0);
                facecontrol[multican].SetBlendShapeWeight(40, 0);

                if (noweye[multican] == 0)
                {
                    // Falls from 100 to 0 over the window. For example, at t = 0.1 the weight is
                    // 60.
                    facecontrol[multican].SetBlendShapeWeight(12, (0.25f - eyetime[multican]) * 400);
                }
                if (noweye[multican] == 1)
                {
                    // Falls from 100 to the resting 25 used after the window, so the blink ends on
                    // the held shape.
                    facecontrol[multican].SetBlendShapeWeight(15, (0.25f - eyetime[multican]) * 300 + 25);
                }
                if (noweye[multican] == 2)
                {
                    facecontrol[multican].SetBlendShapeWeight(15, 100);
                }
                if (noweye[multican] == 3)
                {
                    facecontrol[multican].SetBlendShapeWeight(12, (0.25f - eyetime[multican]) * 300 + 25);
                }
                if (noweye[multican] == 4)
                {
                    // Crossfades the closed shape down while the eye's own shape rises to 100 at
                    // 0.25 s, matching its resting weight.
                    facecontrol[multican].SetBlendShapeWeight(12, (0.25f - eyetime[multican]) * 400);
                    facecontrol[multican].SetBlendShapeWeight(11, (eyetime[multican]) * 400);
                }
                if (noweye[multican] == 5)
                {
                    facecontrol[multican].SetBlendShapeWeight(12, (0.25f - eyetime[multican]) * 400);
                    facecontrol[multican].SetBlendShapeWeight(18, (eyetime[multican]) * 400);
                }
                if (noweye[multican] == 6)
                {
                    facecontrol[multican].SetBlendShapeWeight(12, (0.25f - eyetime[multican]) * 400);
                    facecontrol[multican].SetBlendShapeWeight(19, (eyetime[multican]) * 400);
                }
                if (noweye[multican] == 7)
                {
                    // Eyes 2, 7 and 8 use the same fixed weights inside and outside the window, so
                    // they never blink.
                    facecontrol[multican].SetBlendShapeWeight(20, 100);
                    facecontrol[multican].SetBlendShapeWeight(40, 100);
                }
                if (noweye[multican] == 8)
                {
                    facecontrol[multican].SetBlendShapeWeight(12, 100);
                }
            }

            else
            {
                facecontrol[multican].SetBlendShapeWeight(11, 0);
                facecontrol[multican].SetBlendShapeWeight(12, 0);
                facecontrol[multican].SetBlendShapeWeight(13, 0);
                facecontrol[multican].SetBlendShapeWeight(14, 0);
                facecontrol[multican].SetBlendShapeWeight(15, 0);
                facecontrol[multican].SetBlendShapeWeight(16, 0);
                facecontrol[multican].SetBlendShapeWeight(17, 0);
                facecontrol[multican].SetBlendShapeWeight(18, 0);
                facecontrol[multican].SetBlendShapeWeight(19, 0);
                facecontrol[multican].SetBlendShapeWeight(20, 0);
                facecontrol[multican].SetBlendShapeWeight(40, 0);

                // Eye 0 rests with every eye shape at zero.
                if (noweye[multican] != 0)
                {

                    if (noweye[multican] == 1)
                    {
                        facecontrol[multican].SetBlendShapeWeight(15, 25);
                    }
                    if (noweye[multican] == 2)
                    {
                        facecontrol[multican].SetBlendShapeWeight(15, 100);
                    }
                    if (noweye[multican] == 3)
                    {
                        facecontrol[multican].SetBlendShapeWeight(12, 25);
                    }
                    if (noweye[multican] == 4)
                    {
                        facecontrol[multican].SetBlendShapeWeight(11, 100);
                    }
                    if (noweye[multican] == 5)
                    {
                        facecontrol[multican].SetBlendShapeWeight(18, 100);
                    }
                    if (noweye[multican] == 6)
                    {
                        facecontrol[multican].SetBlendShapeWeight(19, 100);
                    }
                    if (noweye[multican] == 7)
                    {
                        facecontrol[multican].SetBlendShapeWeight(20, 100);
                        facecontrol[multican].SetBlendShapeWeight(40, 100);
                    }
                    if (noweye[multican] == 8)
                    {
                        facecontrol[multican].SetBlendShapeWeight(12, 100);
                    }
                }
            }
            // Ending an interval resets eyetime, so the next frame opens a new blink window.
            if (eyetime[multican] > eyedefine[multican])
            {
                eyetime[multican] = 0;
                eyedefine[multican] = 20 + UnityEngine.Random.Range(-5f, 5f);
            }
            preeyetime = eyetime;
        }
    }

    /// <summary>
    /// 体・頭のアニメーションを変更します。
    /// </summary>
    /// <param name="id">Animatorで作った状態名</param>
    /// <param name="TF">TrueかFalseか</param>
    /// <param name="target">弄りたい対象</param>
    public void posechange(string id, string TF, int target)
    {
        // Only the exact string "TRUE" sets the bool. Any other value, including "true", clears
        // it.
        if (TF == "TRUE")
        {
            posecontrol[target].SetBool(id, true);
        }
        else
        {
            posecontrol[target].SetBool(id, false);
        }

    }

    public void talkstart()
    {
        // IsTalk is set first so the idle branch in Update stops at once. Stopping the voice lets
        // talks[0] replace any idle clip that is playing.
        IsTalk = true;
        facechange(3, 5, 0);
        kyubivoice.Stop();
        kyubivoice.clip = talks[0];
        kyubivoice.Play();
        nowtalk = 0;
        posecontrol[0].SetBool("talk", true);
    }
    public void talknext()
    {
        // Incremented before use, so talks[0], already started by talkstart, is not repeated.
        nowtalk++;
        if (nowtalk < talks.Length)
        {
            kyubivoice.clip = talks[nowtalk];
            kyubivoice.Play();
            if (nowtalk == 1)
            {
                // IkSet is called with mesen left at false, so the body, head and eyes fade in
                // together.
                ikc.IkSet(true);
                facechange(0, 2, 0);
            }
            if (nowtalk == 2)
            {
                facechange(0, 4, 0);
            }
            if (nowtalk == 3)
            {
                posecontrol[0].SetTrigger("bikkuri");
                facechange(6, 2, 50);
            }
            if (nowtalk == 4)
            {
                facechange(0, 4, 0);
            }
        }
        else
        {
            // Because this clip is playing, the idle branch waits for it to end before putting the
            // idle face back.
            kyubivoice.clip = negotos[0];
            kyubivoice.Play();
            facechange(3, 5, 0);
            IsTalk = false;
            ikc.IkSet(false);
            posecontrol[0].SetBool("talk", false);
        }
    }


    /// <summary>
    /// 表情を変更します　その他めんどいので省略
    /// </summary>
    /// <param name="eye">どんな目か</param>
    /// <param name="mouth">どんな口か</param>
    /// <param name="blow">猫みたいなの</param>
    /// <param name="target">弄りたい対象</param>
    public void facechange(int eye, int mouth, float blow, int target = 0)
    {
        // Clears every eye shape the blink loop can set, so the previous eye never lingers under
        // the new one.
        facecontrol[target].SetBlendShapeWeight(11, 0);
        facecontrol[target].SetBlendShapeWeight(12, 0);
        facecontrol[target].SetBlendShapeWeight(13, 0);
        facecontrol[target].SetBlendShapeWeight(14, 0);
        facecontrol[target].SetBlendShapeWeight(15, 0);
        facecontrol[target].SetBlendShapeWeight(16, 0);
        facecontrol[target].SetBlendShapeWeight(17, 0);
        facecontrol[target].SetBlendShapeWeight(18, 0);
        facecontrol[target].SetBlendShapeWeight(19, 0);
        facecontrol[target].SetBlendShapeWeight(20, 0);
        facecontrol[target].SetBlendShapeWeight(40, 0);
        noweye[target] = eye;
        // Restarting eyetime gives the new eye a 0.25 s blink window.
        eyetime[target] = 0;

        facecontrol[target].SetBlendShapeWeight(23, 0);
        facecontrol[target].SetBlendShapeWeight(25, 0);
        facecontrol[target].SetBlendShapeWeight(26, 0);
        facecontrol[target].SetBlendShapeWeight(27, 0);
        facecontrol[target].SetBlendShapeWeight(28, 0);
        facecontrol[target].SetBlendShapeWeight(29, 0);
        facecontrol[target].SetBlendShapeWeight(30, 0);
        facecontrol[target].SetBlendShapeWeight(31, 0);
        facecontrol[target].SetBlendShapeWeight(32, 0);
        facecontrol[target].SetBlendShapeWeight(33, 0);
        nowmouth[target] = mouth;
        // Resetting the phase restarts lip sync from a closed mouth.
        mouthopen[target] = 0;

        //↓口の最終確認処理
        if (nowmouth[target] == 1)
        {
            facecontrol[target].SetBlendShapeWeight(25, 100);
        }
        if (nowmouth[target] == 3)
        {
            facecontrol[target].SetBlendShapeWeight(23, 100);
        }
        if (nowmouth[target] == 4)
        {
            facecontrol[target].SetBlendShapeWeight(25, 50);
            facecontrol[target].SetBlendShapeWeight(30, 50);
        }
        if (nowmouth[target] == 5)
        {
            facecontrol[target].SetBlendShapeWeight(33, 80);
        }

        // The sign of blow picks the shape and its magnitude sets the weight. For example, -20
        // sets shape 5 to 20, and 0 leaves both shapes off.
        facecontrol[target].SetBlendShapeWeight(5, 0);
        facecontrol[target].SetBlendShapeWeight(6, 0);
        //猫みたいなの
        if (blow > 0)
        {
            facecontrol[target].SetBlendShapeWeight(6, blow);
        }
        else if (blow < 0)
        {
            facecontrol[target].SetBlendShapeWeight(5, -blow);
        }
    }
    //ボリュームを返す処理
    private float GetLoudness()
    {
        // GetOutputData fills the array with the most recent samples of channel 0. Magnitudes are
        // summed without averaging, so the threshold of 1 in Update depends on this length of 256.
        float[] sampleData = new float[256];    // データを格納する配列
        float sumVolume = 0f;

        // 指定した引数の分オーディオデータを取得
        kyubivoice.GetOutputData(sampleData, 0);

        foreach (float fData in sampleData)      // ループしながら全部足す
        {
            sumVolume += Mathf.Abs(fData);      // データ取得
        }
        return sumVolume;           // 音量を返す
    }
}
