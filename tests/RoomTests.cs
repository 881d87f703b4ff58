/*
 * Covers the room's start-up, task, appointment and scene-switch behaviour through PlayerPrefs
 * values saved before a Room is built. Each Room is stepped with Wait so its frame logic runs.
 * Click then presses named buttons with an optional argument. Assertions read the playing clip,
 * affection (koukando), dialog visibility, animator flags and the saved values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void After_three_days_away_voice3_plays_affection_decays_and_the_start_is_saved()
    {
        PlayerPrefs.SetInt("koukando", 60);
        // 4 days 6 hours away with affection 60 is expected to give voice003 and leave 20, a drop
        // of 40 that is also written back to the save.
        SaveTime("lastkidou", DateTime.Now.AddDays(-4).AddHours(-6));
        var room = new Room(false);
        room.Wait(Scene.Step);
        Assert.Equal("voice003", Playing(room.gm.voicectrl));
        Assert.Equal(20, room.gm.koukando);
        Assert.Equal(20, PlayerPrefs.GetInt("koukando", 0));
        // The start rewrites lastkidou to the current time.
        Assert.True(DateTime.Now - SavedTime("lastkidou") < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void Decay_is_floored_at_1_skipped_at_100_and_starts_at_three_days()
    {
        // With an empty prefs file, affection comes out at the floor of 1.
        var first = new Room(false);
        first.Wait(Scene.Step);
        Assert.Equal(1, first.gm.koukando);

        PlayerPrefs.SetInt("koukando", 100);
        // Ten days away at affection 100 still plays voice003 but leaves the value at 100.
        SaveTime("lastkidou", DateTime.Now.AddDays(-10));
        var full = new Room(false);
        full.Wait(Scene.Step);
        Assert.Equal(("voice003", 100), (Playing(full.gm.voicectrl), full.gm.koukando));

        PlayerPrefs.SetInt("koukando", 60);
        // One minute short of three days: neither the voice003 greeting nor the decay happens.
        SaveTime("lastkidou", DateTime.Now.AddDays(-3).AddMinutes(1));
        var recent = new Room(false);
        recent.Wait(Scene.Step);
        Assert.NotEqual("voice003", Playing(recent.gm.voicectrl));
        Assert.Equal(60, recent.gm.koukando);
    }

    [Fact]
    public void A_recent_start_plays_the_greeting_for_the_hour_or_voice4()
    {
        int hour = DateTime.Now.Hour;
        // Greeting bands by hour: 4–10 gives voice000, 11–18 gives voice002, and any other hour
        // gives voice001. The SceneTest constructor keeps the run away from the turn of the hour.
        var greeting = hour > 3 && hour < 11 ? "voice000" : hour >= 11 && hour < 19 ? "voice002" : "voice001";
        var heard = new HashSet<string>();
        // Ten seeds give both random outcomes a chance. The set must be exactly the hour's
        // greeting plus voice004, with nothing else.
        for (int seed = 0; seed < 10; seed++)
        {
            SaveTime("lastkidou", DateTime.Now);
            UnityEngine.Random.InitState(seed);
            var room = new Room(false);
            room.Wait(Scene.Step);
            heard.Add(Playing(room.gm.voicectrl));
        }
        Assert.Equal(new HashSet<string> { greeting, "voice004" }, heard);
    }

    [Fact]
    public void Test_play_holds_affection_at_50_while_the_decay_is_saved()
    {
        PlayerPrefs.SetInt("koukando", 60);
        SaveTime("lastkidou", DateTime.Now.AddDays(-4).AddHours(-6));
        // In test play the live affection is held at 50, while the decayed 20 is still saved.
        var room = new Room(true);
        room.Wait(1.1f);
        Assert.Equal((50, 20), (room.gm.koukando, PlayerPrefs.GetInt("koukando", 0)));
        room.Click("talkgenerate");
        // In test play an answer writes the held 50 to the save and adds nothing, unlike the +2
        // seen in normal play.
        room.Click("save_lasttime", "lasteat_false");
        Assert.Equal((50, 50), (room.gm.koukando, PlayerPrefs.GetInt("koukando", 0)));
    }
}

public class TaskTests : SceneTest
{
    [Fact]
    public void The_badge_counts_overdue_tasks_and_the_talk_button_hides_when_none()
    {
        // With the first two tasks done an hour ago the badge reads 3. With all five done the talk
        // button hides.
        var room = Started(50, tasksDone: 2);
        Assert.Equal(("3", true), (room.gm.lastbtntext.text, room.gm.talkbtn.activeSelf));

        var done = Started(50, tasksDone: 5);
        Assert.False(done.gm.talkbtn.activeSelf);
        // Moving lastwork three hours back makes one task overdue again; the 1.1 s wait lets the
        // room recount it.
        done.gm.lastwork = DateTime.Now.AddHours(-3);
        done.Wait(1.1f);
        Assert.Equal(("1", true), (done.gm.lastbtntext.text, done.gm.talkbtn.activeSelf));
    }

    [Fact]
    public void Talkgenerate_asks_the_first_overdue_task_and_nothing_while_busy()
    {
        SaveTime("lastkidou", DateTime.Now);
        // lasteat was done an hour ago, so the first overdue task is the one behind dialog 1.
        SaveTime("lasteat", DateTime.Now.AddHours(-1));
        var room = new Room(false);
        room.Wait(Scene.Step);
        // This click comes before the 1.1 s start-up has passed, and no dialog opens.
        room.Click("talkgenerate");
        Assert.DoesNotContain(room.gm.talk_dialog, d => d.activeSelf);

        room.Wait(1.1f);
        room.Click("talkgenerate");
        Assert.Equal(new[] { false, true, false, false, false }, room.gm.talk_dialog.Select(d => d.activeSelf));
        Assert.Equal("voice024", Playing(room.gm.voicectrl));
        Assert.True(room.animator.GetBool("kasige"));

        room.Wait(1.1f);
        // A third click while dialog 1 is still open plays no voice.
        room.Click("talkgenerate");
        Assert.Null(Playing(room.gm.voicectrl));
    }

    [Fact]
    public void An_answer_closes_the_dialog_plays_a_band_clip_raises_affection_and_is_saved()
    {
        var room = Started(50);
        room.Click("talkgenerate");
        Assert.Null(room.Click("save_lasttime", "lasteat_true"));
        Assert.False(room.gm.talk_dialog[0].activeSelf);
        // At affection 50 the answer plays one of these band clips. voice009 is not in the list.
        Assert.Contains(Playing(room.gm.voicectrl), new[] { "voice005", "voice006", "voice007", "voice008", "voice010", "voice011", "voice012" });
        Assert.True(room.animator.GetBool("unazuki") || room.animator.GetBool("nade"));
        Assert.Equal((2, 1, 30f), (room.suzuko.noweye, room.suzuko.nowmouth, room.face.GetBlendShapeWeight(5)));
        // Answering adds 2 to affection (50 to 52) and saves it at once.
        Assert.Equal((52, 52), (room.gm.koukando, PlayerPrefs.GetInt("koukando", 0)));

        var next = new Room(false);
        next.Wait(Scene.Step);
        Assert.True(DateTime.Now - next.gm.lasteat < TimeSpan.FromMinutes(1));
        // The new room reads the saved lasteat, so the badge drops from 5 to 4.
        Assert.Equal("4", next.gm.lastbtntext.text);
        next.gm.koukando = 99;
        // 99 + 2 is capped at 100.
        next.gm.save_lasttime("lastsleep_false");
        Assert.Equal(100, next.gm.koukando);
    }

    /// <summary>
    /// Repeats the answer 60 times and resets affection before each one, so the +2 never moves it
    /// into another band. Clip names are collected whether or not a clip is playing.
    /// </summary>
    static HashSet<string> Heard(Room room, int koukando, string mode)
    {
        var heard = new HashSet<string>();
        for (int i = 0; i < 60; i++)
        {
            room.gm.koukando = koukando;
            room.gm.save_lasttime(mode);
            heard.Add(room.gm.voicectrl.clip.name);
        }
        return heard;
    }

    [Fact]
    public void Each_affection_band_reaches_one_more_clip()
    {
        var room = Started(50, testplay: true);
        Assert.Equal(new HashSet<string> { "voice005", "voice006", "voice007", "voice008", "voice010" }, Heard(room, 10, "lasteat_true"));
        Assert.Equal(new HashSet<string> { "voice030", "voice031", "voice032", "voice033", "voice034" }, Heard(room, 90, "lastsleep_false"));

        int hour = DateTime.Now.Hour;
        // The lasteat_false clips depend on the hour. At 14:00, for example, part is 1, which adds
        // voice019 and voice022 to the three fixed clips.
        int part = hour > 3 && hour < 11 ? 0 : hour >= 11 && hour < 17 ? 1 : 2;
        var eatFalse = new HashSet<string> { "voice015", "voice016", "voice017", "voice0" + (18 + part), "voice0" + (21 + part) };
        Assert.Equal(eatFalse, Heard(room, 90, "lasteat_false"));
    }
}

public class AppointmentTests : SceneTest
{
    string Ask(DateTime? day)
    {
        // Stores the day's last second, the same form that submit saves; null leaves no
        // appointment saved.
        if (day != null) SaveTime("yotei_date", day.Value.Date.AddHours(23).AddMinutes(59).AddSeconds(59));
        var room = Started(50);
        room.Click("yoteigenerate");
        return room.gm.yotei_text.text + "|" + Playing(room.gm.voicectrl);
    }

    [Fact]
    public void Yoteigenerate_shows_days_left_with_countdown_voices_on_their_days()
    {
        Assert.Equal("なにか予定があるかのう？|voice094", Ask(null));
        // 10 days out gives voice098 and 11 days gives no voice; the day itself gives voice103,
        // and a past date counts as no appointment.
        Assert.Equal("※予定まであと10日です。\n　予定日を変更しますか？|voice098", Ask(DateTime.Today.AddDays(10)));
        Assert.Equal("※予定まであと11日です。\n　予定日を変更しますか？|", Ask(DateTime.Today.AddDays(11)));
        Assert.Equal("※予定当日です。新たな予定を入れますか？|voice103", Ask(DateTime.Today));
        Assert.Equal("なにか予定があるかのう？|voice094", Ask(DateTime.Today.AddDays(-1)));
    }

    [Fact]
    public void The_dialog_calls_the_date_picker_and_closes()
    {
        var room = Started(50);
        room.Click("yoteigenerate");
        Assert.NotNull(room.Click("submit"));
        room.Click("yoteishosaicall");
        Assert.True(room.gm.yotei_shosai.activeSelf);
        room.Click("yoteierase");
        Assert.False(room.gm.yotei_dialog.activeSelf);
    }

    [Fact]
    public void The_date_picker_shows_today_wraps_month_and_day_keeps_the_day_in_the_month_and_submits_at_the_days_end()
    {
        var room = Started(50);
        room.Click("yoteigenerate");
        room.Click("yoteishosaicall");
        room.Wait(Scene.Step);
        Assert.Equal(DateTime.Now.ToString("yyyy年MM月dd日"), room.yotei.datetext.text);
        (room.yotei.year, room.yotei.month, room.yotei.day) = (2028, 2, 29);
        room.Click("yearchange", "1");
        Assert.Equal((2029, 2, 28), (room.yotei.year, room.yotei.month, room.yotei.day));

        int year = room.yotei.year;
        room.yotei.month = 12;
        // Month 12 + 1 wraps to 01 and leaves the year unchanged.
        room.Click("monthchange", "1");
        Assert.Equal($"{year}年01月{room.yotei.day:00}日", room.yotei.datetext.text);
        room.Click("monthchange", "-1");
        room.yotei.day = 31;
        // Day changes wrap inside the month: 31 + 1 gives 1, and 1 − 1 gives 31 with December
        // kept.
        room.Click("daychange", "1");
        Assert.Equal(1, room.yotei.day);
        room.Click("daychange", "-1");
        Assert.Equal((12, 31), (room.yotei.month, room.yotei.day));
        // Going from 31 December to November clamps the day to 30.
        room.Click("monthchange", "-1");
        Assert.Equal((11, 30), (room.yotei.month, room.yotei.day));
        room.Click("monthchange", "1");
        // November 30 goes forward one month to December 30, then one day to the 31st, the date
        // that submit saves.
        room.Click("daychange", "1");

        room.Click("submit");
        var date = new DateTime(year, 12, 31, 23, 59, 59);
        Assert.Equal((date, date), (room.gm.yotei_date, SavedTime("yotei_date")));
        Assert.Equal("voice095", Playing(room.gm.voicectrl));
        Assert.False(room.gm.yotei_shosai.activeSelf);
    }
}

public class SceneChangeTests : SceneTest
{
    [Fact]
    public void Scenechange_switches_waits_for_the_outfit_voice_and_holds_while_a_dialog_is_open()
    {
        var room = Started(50);
        bool[] Active() => room.gm.scenes.Select(s => s.activeSelf).ToArray();
        // From scene 0, scene 2 switches on the same frame.
        room.Click("scenechange", "2");
        Assert.Equal(new[] { false, false, true }, Active());
        room.Click("scenechange", "1");
        // Going from 2 to 1 takes effect after one step.
        room.Wait(Scene.Step);
        Assert.Equal(new[] { false, true, false }, Active());

        room.Click("scenechange", "0");
        // Going from 0 to 1 first plays an outfit voice. Scene 0 stays shown at 0.5 s and scene 1
        // appears by 1.1 s.
        room.Click("scenechange", "1");
        Assert.Contains(Playing(room.gm.voicectrl), new[] { "voice104", "voice105" });
        room.Wait(0.5f);
        Assert.Equal(new[] { true, false, false }, Active());
        room.Wait(0.6f);
        Assert.Equal(new[] { false, true, false }, Active());

        room.Click("scenechange", "0");
        // An open talk dialog blocks the scene change.
        room.Click("talkgenerate");
        room.Click("scenechange", "2");
        Assert.Equal(new[] { true, false, false }, Active());
    }
}
