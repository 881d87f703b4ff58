/*
 * Runs a voiced character screen. Start restores the koukando score, five activity timestamps and
 * a scheduled date from PlayerPrefs, applies a penalty after a long absence and plays a greeting
 * clip. Update refreshes the talk button about once a second, resets the face when a clip ends and
 * finishes a deferred switch to scenes[1]. The UI callbacks scenechange, yoteigenerate,
 * talkgenerate, save_lasttime and save_yotei share one AudioSource and the dialog objects, and the
 * first three refuse to act while a blocking dialog is showing. Every time comparison goes through
 * timespan_to_int, so thresholds are in its days*100+hours unit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class gamemain : MonoBehaviour
{
    /// <summary>
    /// When set, Start overwrites the loaded and penalised koukando with 50, and save_lasttime
    /// skips its +2 gain. The clamp and PlayerPrefs write there still run, so that 50 can end up
    /// saved.
    /// </summary>
    public bool testplay;
    /// <summary>
    /// Persisted under the PlayerPrefs key "koukando". Start floors it at 1 after an absence
    /// penalty, save_lasttime caps it at 100, and its bands below 20, 40, 60 and 80 decide how many
    /// reply clips are eligible.
    /// </summary>
    public int koukando;//0~100
    /// <summary>
    /// Holds the previous launch time read in Start. The current launch is written only to
    /// PlayerPrefs, so this field keeps the old value for the absence check that follows.
    /// </summary>
    public DateTime lastkidou;
    /// <summary>
    /// Each is stored as DateTime.ToBinary text under a key with the same name. An activity counts
    /// as due once timespan_to_int(now, it) reaches 3, which is three hours.
    /// </summary>
    public DateTime lasteat,lastsleep,lastwork,lastbath,lastexa;
    /// <summary>
    /// save_yotei sets this to 23:59:59 local time on the chosen day, so yoteigenerate treats the
    /// rest of that day as the target day.
    /// </summary>
    public DateTime yotei_date;
    /// <summary>
    /// Loaded in Start, with a fixed fallback string when the key is absent.
    /// </summary>
    public string yotei_naiyo;
    public GameObject yotei_dialog,yotei_shosai;//予定ダイアログ
    public Text yotei_text;
    /// <summary>
    /// Indexes 0–4 belong to eat, sleep, work, bath and exa, in talkgenerate's order. Any active
    /// entry blocks scenechange, yoteigenerate and talkgenerate, and save_lasttime hides all of
    /// them.
    /// </summary>
    public GameObject[] talk_dialog;
    public GameObject talkbtn;
    public Text lastbtntext;
    public GameObject[] scenes;//ゲーム内Objを[0]から代入する。
    public AudioSource voicectrl;
    /// <summary>
    /// Clips are picked by fixed index throughout, up to 105 for the clips in scenechange, so the
    /// array needs at least 106 entries.
    /// </summary>
    public AudioClip[] voices;
    /// <summary>
    /// Branches that play a clip call posechange or facechange on this object to match it. Update
    /// reads its nowmouth value.
    /// </summary>
    public Suzukomain talksuzuko;

    /// <summary>
    /// Seconds accumulated since the last talk-button refresh in Update.
    /// </summary>
    float updatetime;
    /// <summary>
    /// True while a scenechange(1) waits for its clip to end. Update performs the actual switch and
    /// clears the flag.
    /// </summary>
    bool kigae;
    // Start is called before the first frame update
    void Start()
    {
        // Fallback for every missing timestamp key. On a first launch this makes the absence span
        // huge, so the penalty branch fires and koukando drops from 0 to the floor of 1.
        DateTime initialtime=new DateTime(2019,10,1,0,0,0,DateTimeKind.Local);

        // ToBinary keeps the DateTimeKind along with the ticks. PlayerPrefs has no 64-bit integer
        // slot, so the long is stored as decimal text, and every read below reverses this with
        // Convert.ToInt64 and FromBinary.
        string init_string=initialtime.ToBinary().ToString();

        //起動時上昇度。初期値は0。
        koukando=PlayerPrefs.GetInt("koukando",0);

        //最終起動時刻。初期値はinitialtime。
        lastkidou=DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastkidou",init_string)));

        // If a stored value is not decimal long text, Convert.ToInt64 throws and the rest of Start
        // does not run.
        lasteat=DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lasteat",init_string)));
        lastsleep=DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastsleep",init_string)));
        lastwork=DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastwork",init_string)));
        lastbath=DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastbath",init_string)));
        lastexa=DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastexa",init_string)));
        // The default lies in the past, so yoteigenerate takes its "no plan" branch until
        // save_yotei stores a date.
        yotei_date=DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("yotei_date",init_string)));
        yotei_naiyo=PlayerPrefs.GetString("yotei_naiyo","なんじゃったっけ？");

        //起動時刻をさいしゅう起動時刻として保存
        PlayerPrefs.SetString("lastkidou",DateTime.Now.ToBinary().ToString());

        //Suzuko向きをよそ見に変更
        talksuzuko.posechange("yokoso");

        //最後に起動した時間から3日以上経過→ボイス3を使う
        //経過していなかったら時間帯ボイスかボイス4を使う。
        if(timespan_to_int(DateTime.Now,lastkidou)>=300)
        {
            //音声再生
            voicectrl.Stop();
            // Clip 3 plays only when the previous launch is at least 300 units (three days) ago.
            // Stop comes first so any clip already playing is cut.
            voicectrl.clip=voices[3];
            voicectrl.Play();

            //up処理。ナイスUPならやらない
            if(koukando!=100)
            {
                // The penalty is one point per ten span units. Being away 4 days 7 hours gives
                // 407, so 40 points come off. A 30-day absence gives 3000/10 = 300, which drives
                // the score below zero and the clamp then sets it to 1. A score of exactly 100 is
                // exempt.
                koukando-=timespan_to_int(DateTime.Now,lastkidou)/10;
                // Clamps at 1 and saves immediately, so the penalty persists even if no activity
                // is answered this session.
                if(koukando<=0)koukando=1;
                PlayerPrefs.SetInt("koukando",koukando);
            }
        }
        else
        {
            // Range with int arguments excludes the maximum, so this is 0 or 1 with even odds. 0
            // picks a time-of-day clip and 1 picks clip 4.
            int voicersl=UnityEngine.Random.Range(0,2);//ボイスを再生するか決める
            Debug.Log(voicersl);
            if(voicersl==0)
            {
                // Hours 4–10 play clip 0, hours 11–18 play clip 2, and hours 19–3 (wrapping past
                // midnight) play clip 1.
                if(DateTime.Now.Hour>3&&DateTime.Now.Hour<11)
                {
                    voicectrl.Stop();
                    voicectrl.clip=voices[0];
                    voicectrl.Play();
                }
                else if(DateTime.Now.Hour>=11&&DateTime.Now.Hour<19)
                {
                    voicectrl.Stop();
                    voicectrl.clip=voices[2];
                    voicectrl.Play();
                }
                else
                {
                    voicectrl.Stop();
                    voicectrl.clip=voices[1];
                    voicectrl.Play();
                }
            }
            else if(voicersl==1)
            {
                voicectrl.Stop();
                voicectrl.clip=voices[4];
                voicectrl.Play();
            }
        }

        // Runs after the absence penalty, so it replaces that result in memory. Nothing is written
        // to PlayerPrefs here.
        if(testplay)
        {
            koukando=50;
        }
        // Shows the due-activity count at once instead of waiting for the first refresh in Update.
        lastbtntext_update();
    }

    // Update is called once per frame
    void Update()
    {
        // Resetting to 0 rather than subtracting 1 drops the overshoot, so refreshes land slightly
        // more than a second apart.
        updatetime+=Time.deltaTime;
        if(updatetime>1)
        {
            updatetime=0;
            lastbtntext_update();
        }

        // Once the clip has ended, the face is reset with facechange(0,0,0f). The nowmouth test
        // keeps this call from repeating on every idle frame.
        if(!voicectrl.isPlaying&&talksuzuko.nowmouth!=0)
        {
            talksuzuko.facechange(0,0,0f);
        }
        // Completes a deferred scenechange(1): it waits for the changing clip to finish, then
        // leaves only scenes[1] active.
        if(kigae&&!voicectrl.isPlaying)
        {
            for(int i=0;i<scenes.Length;i++)scenes[i].SetActive(false);
            scenes[1].SetActive(true);
            kigae=false;
        }
    }

    //scenechange全体の処理はここで行う。
    public void scenechange(int to)
    {
        // This stops the clip even when the change is refused below. If kigae is still set, Update
        // then switches to scenes[1] on the next frame.
        voicectrl.Stop();
        // Only the talk dialogs and yotei_dialog block here. A playing clip or an open
        // yotei_shosai does not block, unlike in yoteigenerate and talkgenerate.
        bool busy=false;
        for(int i=0;i<talk_dialog.Length;i++)
        {
            if(talk_dialog[i].activeSelf)busy=true;
        }
        if(yotei_dialog.activeSelf)busy=true;

        if(!busy)
        {
            kigae=false;//着替えボイス中に選んだシーンを優先
            if(to==1)//着替えはボイス対応
            {
                talksuzuko.posechange("unazuki");//着替え前に上を向く
                kigae=true;
                // Range(0,2) gives 0 or 1, so clip 104 or 105 plays. The scene itself changes
                // later in Update, not here.
                voicectrl.clip=voices[104+UnityEngine.Random.Range(0,2)];//着替えボイス
                voicectrl.Play();
                return;
            }
            // Other targets switch at once. If to is out of range, the indexing below throws after
            // every scene has already been hidden.
            for(int i=0;i<scenes.Length;i++)
            {
                scenes[i].SetActive(false);
            }
            scenes[to].SetActive(true);
        }
    }

    /// <summary>
    /// Opens the schedule dialog and fills yotei_text from the time left until yotei_date. A
    /// character clip plays on certain countdown days.
    /// </summary>
    public void yoteigenerate()
    {
        bool busy=false;
        //話しかけダイアログが出てたら生成しない。
        for(int i=0;i<talk_dialog.Length;i++)
        {
            if(talk_dialog[i].activeSelf)busy=true;
        }
        // A clip still playing also blocks, so a greeting or activity reply is not cut off by the
        // schedule clips.
        if(voicectrl.isPlaying)busy=true;


        if(yotei_dialog.activeSelf)busy=true;
        if(yotei_shosai.activeSelf)busy=true;
        if(!busy)
        {
            yotei_dialog.SetActive(true);
            // timespan_to_int(yotei_date, now) is positive while the date is still ahead. A value
            // of 100 or more means at least one full day remains.
            if(timespan_to_int(yotei_date,DateTime.Now)>=100)
            {
                // Dividing by 100 drops the two hour digits, so 2 days 5 hours gives 205 and
                // nichisuu is 2. Because the stored time is 23:59:59, this counts whole days left
                // before the end of the target day.
                int nichisuu=timespan_to_int(yotei_date,DateTime.Now)/100;
                yotei_text.text="※予定まであと"+nichisuu+"日です。\n　予定日を変更しますか？";
                // Clips 96–102 play only when the day count is 30, 20, 10, 7, 5, 3 or 1. Any other
                // count shows the text without a clip.
                if(nichisuu==30)
                {
                    talksuzuko.posechange("kasige");
                    voicectrl.Stop();
                    voicectrl.clip=voices[96];
                    voicectrl.Play();
                }
                if(nichisuu==20)
                {
                    talksuzuko.posechange("kasige");
                    voicectrl.Stop();
                    voicectrl.clip=voices[97];
                    voicectrl.Play();
                }
                if(nichisuu==10)
                {
                    talksuzuko.posechange("kasige");
                    voicectrl.Stop();
                    voicectrl.clip=voices[98];
                    voicectrl.Play();
                }
                if(nichisuu==7)
                {
                    talksuzuko.posechange("kasige");
                    voicectrl.Stop();
                    voicectrl.clip=voices[99];
                    voicectrl.Play();
                }
                if(nichisuu==5)
                {
                    talksuzuko.posechange("kasige");
                    voicectrl.Stop();
                    voicectrl.clip=voices[100];
                    voicectrl.Play();
                }
                if(nichisuu==3)
                {
                    talksuzuko.posechange("kasige");
                    voicectrl.Stop();
                    voicectrl.clip=voices[101];
                    voicectrl.Play();
                }
                if(nichisuu==1)
                {
                    talksuzuko.facechange(2,1,-30f);
                    talksuzuko.posechange("unazuki");
                    voicectrl.Stop();
                    voicectrl.clip=voices[102];
                    voicectrl.Play();
                }
            }
            else
            {
                // Reached when less than a full day remains (0–99). timespan_to_int drops minutes,
                // so a date passed by under an hour still yields 0 and lands here too.
                if(timespan_to_int(yotei_date,DateTime.Now)>=0)
                {
                    talksuzuko.facechange(2,1,-30f);
                    talksuzuko.posechange("unazuki");
                    voicectrl.Stop();
                    voicectrl.clip=voices[103];
                    voicectrl.Play();
                    yotei_text.text="※予定当日です。新たな予定を入れますか？";
                }
                else
                {
                    // A negative span means the date has passed or was never saved. The dialog
                    // then asks for a new plan with clip 94.
                    talksuzuko.posechange("kasige");

                    voicectrl.Stop();
                    voicectrl.clip=voices[94];
                    voicectrl.Play();
                    yotei_text.text="なにか予定があるかのう？";
                }
            }
        }
    }

    /// <summary>
    /// While this panel is active, yoteigenerate and talkgenerate refuse to run.
    /// </summary>
    public void yoteishosaicall()
    {
        yotei_shosai.SetActive(true);
    }

    /// <summary>
    /// Hides only the dialog. yotei_shosai keeps its current state.
    /// </summary>
    public void yoteierase()
    {
        yotei_dialog.SetActive(false);
    }

    /// <summary>
    /// Opens at most one overdue activity per call, checked in fixed priority order: eat, sleep,
    /// work, bath, exa.
    /// </summary>
    public void talkgenerate()
    {
        bool busy=false;
        //予定ダイアログが出てたら生成しない。
        for(int i=0;i<talk_dialog.Length;i++)
        {
            if(talk_dialog[i].activeSelf)busy=true;
        }
        if(voicectrl.isPlaying)busy=true;

        if(yotei_dialog.activeSelf)busy=true;
        if(yotei_shosai.activeSelf)busy=true;

        if(!busy)
        {
            // 3 in timespan_to_int units is three hours, and any span of a day or more is 100+ and
            // also passes. Each branch opens the talk_dialog with the matching index and plays its
            // opening clip: 9, 24, 35, 46 or 57.
            if(timespan_to_int(DateTime.Now,lasteat)>=3)
            {
                talksuzuko.posechange("kasige");

                voicectrl.Stop();
                voicectrl.clip=voices[9];
                voicectrl.Play();
                talk_dialog[0].SetActive(true);
            }
            else if(timespan_to_int(DateTime.Now,lastsleep)>=3)
            {
                talksuzuko.posechange("kasige");

                voicectrl.Stop();
                voicectrl.clip=voices[24];
                voicectrl.Play();
                talk_dialog[1].SetActive(true);
            }
            else if(timespan_to_int(DateTime.Now,lastwork)>=3)
            {
                talksuzuko.posechange("kasige");

                voicectrl.Stop();
                voicectrl.clip=voices[35];
                voicectrl.Play();
                talk_dialog[2].SetActive(true);
            }
            else if(timespan_to_int(DateTime.Now,lastbath)>=3)
            {
                talksuzuko.posechange("kasige");

                voicectrl.Stop();
                voicectrl.clip=voices[46];
                voicectrl.Play();
                talk_dialog[3].SetActive(true);
            }
            else if(timespan_to_int(DateTime.Now,lastexa)>=3)
            {
                talksuzuko.posechange("kasige");

                voicectrl.Stop();
                voicectrl.clip=voices[57];
                voicectrl.Play();
                talk_dialog[4].SetActive(true);
            }
            // Logs even when nothing was due and no dialog was opened.
            Debug.Log("OK");
        }
    }

    /// <summary>
    /// Counts how many of the five activities are due, using the same test as talkgenerate, and
    /// shows that number on the talk button. The button is hidden when the count is zero. Example:
    /// eat five hours ago and the other four within three hours gives 5-4 = 1.
    /// </summary>
    public void lastbtntext_update()
    {
        int btn_count=5;

        // A timestamp in the future gives a negative span, which counts as not due.
        if(timespan_to_int(DateTime.Now,lasteat)<3)btn_count--;
        if(timespan_to_int(DateTime.Now,lastsleep)<3)btn_count--;
        if(timespan_to_int(DateTime.Now,lastwork)<3)btn_count--;
        if(timespan_to_int(DateTime.Now,lastbath)<3)btn_count--;
        if(timespan_to_int(DateTime.Now,lastexa)<3)btn_count--;

        if(btn_count>0)
        {
            lastbtntext.text=btn_count.ToString();
            talkbtn.SetActive(true);
        }
        else
        {
            talkbtn.SetActive(false);
        }
    }

    /// <summary>
    /// Handles a dialog answer. mode is an activity name followed by _true or _false. The method
    /// picks a reply clip and pose from the koukando band, stamps that activity's time and raises
    /// koukando by 2.
    /// </summary>
    public void save_lasttime(string mode)
    {
        //ダイアログを消す。
        for(int i=0;i<talk_dialog.Length;i++)talk_dialog[i].SetActive(false);

        // This stores the mode string itself as a PlayerPrefs key, such as "lasteat_true",
        // separate from the plain activity key each branch writes. An unrecognised mode still gets
        // this key, the +2 and the refresh, but no clip.
        PlayerPrefs.SetString(mode,DateTime.Now.ToBinary().ToString());
        
        // Only branches that read it afterwards assign it in every koukando band.
        int voice_number;
        

        // The _true branches share one scheme. Range(0,n) uses n = 5, 6, 7, 8 or 9 for koukando
        // below 20, 40, 60, 80 and above, so a higher score unlocks more clips. Rolls 0–3 map to
        // the shared clips 5–8. Rolls of 4 and up add a per-activity offset, which is 6 here,
        // giving clips 10–14. Example: koukando 45 gives Range(0,7), and a roll of 5 plays clip
        // 11.
        if(mode=="lasteat_true")
        {
            if(koukando<20)
            {
                voice_number=UnityEngine.Random.Range(0,5);
                if(voice_number>3)voice_number+=6;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=UnityEngine.Random.Range(0,6);
                if(voice_number>3)voice_number+=6;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=UnityEngine.Random.Range(0,7);
                if(voice_number>3)voice_number+=6;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=UnityEngine.Random.Range(0,8);
                if(voice_number>3)voice_number+=6;
                else voice_number+=5;

                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=UnityEngine.Random.Range(0,9);
                if(voice_number>3)voice_number+=6;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            
            talksuzuko.facechange(2,1,-30f);
            // Shared clips 6 and 8 get the "nade" pose. For eat, facechange is called before the
            // pose regardless of the clip.
            if(voice_number==6||voice_number==8)talksuzuko.posechange("nade");
            else talksuzuko.posechange("unazuki");

            lasteat=DateTime.Now;
            PlayerPrefs.SetString("lasteat",lasteat.ToBinary().ToString());
        }
        // Reply clips start at 15, and the band widens the pool. Below 20 the clip is always 15,
        // below 40 it is 15–16, and below 60 it is 15–17.
        if(mode=="lasteat_false")
        {
            if(koukando<20)
            {
                voicectrl.Stop();
                voicectrl.clip=voices[15];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voicectrl.Stop();
                voicectrl.clip=voices[15+UnityEngine.Random.Range(0,2)];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voicectrl.Stop();
                voicectrl.clip=voices[15+UnityEngine.Random.Range(0,3)];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voicectrl.Stop();
                // A roll of 3 is replaced by a clip chosen by hour: hours 4–10 give clip 18, 11–18
                // give clip 19, and any other hour gives clip 20.
                voice_number=UnityEngine.Random.Range(0,4);
                if(voice_number==3)
                {
                    if(DateTime.Now.Hour>3&&DateTime.Now.Hour<11)voice_number=3;
                    else if(DateTime.Now.Hour>=11&&DateTime.Now.Hour<19)voice_number=4;
                    else voice_number=5;
                }
                voicectrl.clip=voices[15+voice_number];
                voicectrl.Play();
            }
            else
            {
                voicectrl.Stop();
                // Rolls 3 and 4 become the hour-dependent clips 18–20 and 21–23. Here the
                // afternoon window ends before hour 17, not 19 as in the band above, so hours
                // 17–18 get the evening clip.
                voice_number=UnityEngine.Random.Range(0,5);
                if(voice_number==3)
                {
                    if(DateTime.Now.Hour>3&&DateTime.Now.Hour<11)voice_number=3;
                    else if(DateTime.Now.Hour>=11&&DateTime.Now.Hour<17)voice_number=4;
                    else voice_number=5;
                }
                else if(voice_number==4)
                {
                    if(DateTime.Now.Hour>3&&DateTime.Now.Hour<11)voice_number=6;
                    else if(DateTime.Now.Hour>=11&&DateTime.Now.Hour<17)voice_number=7;
                    else voice_number=8;
                }
                voicectrl.clip=voices[15+voice_number];
                voicectrl.Play();
            }

            talksuzuko.posechange("unazuki");

            lasteat=DateTime.Now;
            PlayerPrefs.SetString("lasteat",lasteat.ToBinary().ToString());
        }
        // Same scheme with offset 21, so rolls 4–8 give clips 25–29.
        if(mode=="lastsleep_true")
        {
            //ボイス生成
            if(koukando<20)
            {
                voice_number=UnityEngine.Random.Range(0,5);
                if(voice_number>3)voice_number+=21;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=UnityEngine.Random.Range(0,6);
                if(voice_number>3)voice_number+=21;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=UnityEngine.Random.Range(0,7);
                if(voice_number>3)voice_number+=21;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=UnityEngine.Random.Range(0,8);
                if(voice_number>3)voice_number+=21;
                else voice_number+=5;

                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=UnityEngine.Random.Range(0,9);
                if(voice_number>3)voice_number+=21;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            
            // Clip 27 takes "nade" like the shared 6 and 8. Clip 29 takes "mojimoji" with no
            // facechange call.
            if(voice_number==6||voice_number==8||voice_number==27)
            {
                talksuzuko.posechange("nade");
                talksuzuko.facechange(2,1,-30f);
            }
            else if(voice_number==29)talksuzuko.posechange("mojimoji");
            else
            {
                talksuzuko.posechange("unazuki");
                talksuzuko.facechange(2,1,-30f);
            }


            lastsleep=DateTime.Now;
            PlayerPrefs.SetString("lastsleep",lastsleep.ToBinary().ToString());
        }
        // Replies are 30 plus a roll whose width grows with the band, giving clips 30–34. Only
        // clip 34, reachable at koukando 80 or more, gets "mojimoji".
        if(mode=="lastsleep_false")
        {
            if(koukando<20)
            {
                voice_number=30;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=30+UnityEngine.Random.Range(0,2);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=30+UnityEngine.Random.Range(0,3);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=30+UnityEngine.Random.Range(0,4);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=30+UnityEngine.Random.Range(0,5);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }

            if(voice_number==34)talksuzuko.posechange("mojimoji");
            else talksuzuko.posechange("kasige");

            lastsleep=DateTime.Now;
            PlayerPrefs.SetString("lastsleep",lastsleep.ToBinary().ToString());
        }
        // Offset 32, so rolls 4–8 give clips 36–40. Clip 36 joins 6 and 8 for "nade", and clip 40
        // gets "mojimoji".
        if(mode=="lastwork_true")
        {
            //ボイス生成
            if(koukando<20)
            {
                voice_number=UnityEngine.Random.Range(0,5);
                if(voice_number>3)voice_number+=32;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=UnityEngine.Random.Range(0,6);
                if(voice_number>3)voice_number+=32;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=UnityEngine.Random.Range(0,7);
                if(voice_number>3)voice_number+=32;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=UnityEngine.Random.Range(0,8);
                if(voice_number>3)voice_number+=32;
                else voice_number+=5;

                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=UnityEngine.Random.Range(0,9);
                if(voice_number>3)voice_number+=32;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            
            if(voice_number==6||voice_number==8||voice_number==36)
            {
                talksuzuko.posechange("nade");
                talksuzuko.facechange(2,1,-30f);
            }
            else if(voice_number==40)talksuzuko.posechange("mojimoji");
            else
            {
                talksuzuko.posechange("unazuki");
                talksuzuko.facechange(2,1,-30f);
            }


            lastwork=DateTime.Now;
            PlayerPrefs.SetString("lastwork",lastwork.ToBinary().ToString());
        }
        // Clips 41–45 by band, always with the "unazuki" pose.
        if(mode=="lastwork_false")
        {
            if(koukando<20)
            {
                voice_number=41;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=41+UnityEngine.Random.Range(0,2);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=41+UnityEngine.Random.Range(0,3);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=41+UnityEngine.Random.Range(0,4);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=41+UnityEngine.Random.Range(0,5);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }

            talksuzuko.posechange("unazuki");

            lastwork=DateTime.Now;
            PlayerPrefs.SetString("lastwork",lastwork.ToBinary().ToString());
        }
        // Offset 43 gives clips 47–51. Clip 51 gets "mojimoji".
        if(mode=="lastbath_true")
        {
            //ボイス生成
            if(koukando<20)
            {
                voice_number=UnityEngine.Random.Range(0,5);
                if(voice_number>3)voice_number+=43;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=UnityEngine.Random.Range(0,6);
                if(voice_number>3)voice_number+=43;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=UnityEngine.Random.Range(0,7);
                if(voice_number>3)voice_number+=43;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=UnityEngine.Random.Range(0,8);
                if(voice_number>3)voice_number+=43;
                else voice_number+=5;

                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=UnityEngine.Random.Range(0,9);
                if(voice_number>3)voice_number+=43;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            
            if(voice_number==6||voice_number==8)
            {
                talksuzuko.posechange("nade");
                talksuzuko.facechange(2,1,-30f);
            }
            else if(voice_number==51)talksuzuko.posechange("mojimoji");
            else
            {
                talksuzuko.posechange("unazuki");
                talksuzuko.facechange(2,1,-30f);
            }


            lastbath=DateTime.Now;
            PlayerPrefs.SetString("lastbath",lastbath.ToBinary().ToString());
        }
        // Clips 52–56. Clips 55 and 56 get "mojimoji" and are reachable only from koukando 60
        // upward.
        if(mode=="lastbath_false")
        {
            if(koukando<20)
            {
                voice_number=52;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=52+UnityEngine.Random.Range(0,2);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=52+UnityEngine.Random.Range(0,3);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=52+UnityEngine.Random.Range(0,4);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=52+UnityEngine.Random.Range(0,5);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }

            if(voice_number>=55)talksuzuko.posechange("mojimoji");
            else talksuzuko.posechange("unazuki");
            lastbath=DateTime.Now;
            PlayerPrefs.SetString("lastbath",lastbath.ToBinary().ToString());
        }
        // Offset 54 gives clips 58–62. Only 6 and 8 get "nade".
        if(mode=="lastexa_true")
        {
            //ボイス生成
            if(koukando<20)
            {
                voice_number=UnityEngine.Random.Range(0,5);
                if(voice_number>3)voice_number+=54;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=UnityEngine.Random.Range(0,6);
                if(voice_number>3)voice_number+=54;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=UnityEngine.Random.Range(0,7);
                if(voice_number>3)voice_number+=54;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=UnityEngine.Random.Range(0,8);
                if(voice_number>3)voice_number+=54;
                else voice_number+=5;

                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=UnityEngine.Random.Range(0,9);
                if(voice_number>3)voice_number+=54;
                else voice_number+=5;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            
            if(voice_number==6||voice_number==8)
            {
                talksuzuko.posechange("nade");
                talksuzuko.facechange(2,1,-30f);
            }
            else
            {
                talksuzuko.posechange("unazuki");
                talksuzuko.facechange(2,1,-30f);
            }


            lastexa=DateTime.Now;
            PlayerPrefs.SetString("lastexa",lastexa.ToBinary().ToString());
        }
        // Clips 63–67. Clip 67, possible only at koukando 80 or more, gets "kasige".
        if(mode=="lastexa_false")
        {
            if(koukando<20)
            {
                voice_number=63;
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<40)
            {
                voice_number=63+UnityEngine.Random.Range(0,2);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<60)
            {
                voice_number=63+UnityEngine.Random.Range(0,3);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else if(koukando<80)
            {
                voice_number=63+UnityEngine.Random.Range(0,4);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }
            else
            {
                voice_number=63+UnityEngine.Random.Range(0,5);
                voicectrl.Stop();
                voicectrl.clip=voices[voice_number];
                voicectrl.Play();
            }

            if(voice_number==67)talksuzuko.posechange("kasige");
            else talksuzuko.posechange("unazuki");
            lastexa=DateTime.Now;
            PlayerPrefs.SetString("lastexa",lastexa.ToBinary().ToString());
        }

        // Every call outside test play gains 2, including _false answers and unrecognised modes.
        // Reaching the cap of 100 also exempts the score from Start's absence penalty.
        if(!testplay)
        {
            koukando+=2;
        }
        if(koukando>100)koukando=100;
        PlayerPrefs.SetInt("koukando",koukando);

        // Refreshes the button so the answered activity drops out of the count at once.
        lastbtntext_update();
    }

    /// <summary>
    /// Stores a plan ending at 23:59:59 local time on the given day. A year, month and day that
    /// form no valid date make the DateTime constructor throw before anything is saved.
    /// </summary>
    public void save_yotei(int year,int month,int day,string naiyo)
    {   
        yotei_date=new DateTime(year,month,day,23,59,59,DateTimeKind.Local);
        PlayerPrefs.SetString("yotei_date",new DateTime(year,month,day,23,59,59,DateTimeKind.Local).ToBinary().ToString());
        PlayerPrefs.SetString("yotei_naiyo",naiyo);

        talksuzuko.facechange(2,1,-30f);
        talksuzuko.posechange("unazuki");

        voicectrl.Stop();
        // Clip 95 confirms the save. yotei_text is not refreshed here.
        voicectrl.clip=voices[95];
        voicectrl.Play();
    }


    //二つの時刻の誤差を求める
    //Updateと最終時刻の場合は、少し多くしておいた方がいい。
    public int timespan_to_int(DateTime dt0,DateTime dt1)
    {
        // Custom "dhh" formatting writes whole days followed by two-digit hours, so 3 days 5 hours
        // 40 minutes becomes "305" and parses as 305, with minutes and seconds dropped. Custom
        // TimeSpan formats carry no sign, so the result is negated when dt0 is earlier: two hours
        // behind gives -2. Elsewhere, 3 means three hours, 100 one day and 300 three days.
        if(dt0<dt1)
        return int.Parse((dt0-dt1).ToString("dhh"))*-1;
        else
        return int.Parse((dt0-dt1).ToString("dhh"));
    }
}
