/*
 * Checks Suzuko's face, eye IK and heart gauge through FaceTests, and her reactions to touch
 * through TouchTests. Each test starts a room at a given affection, drives input or calls, and
 * steps time. It then reads the mouth and eye indices, the blend-shape weights, the animator flags
 * and IK modes, and the voice clips.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FaceTests : SceneTest
{
    [Fact]
    public void When_the_voice_ends_gamemain_puts_the_mouth_to_rest()
    {
        var room = Started(50);
        room.gm.voicectrl.Play();
        // The mouth stays at 3 while the voice plays. Once the clip ends, gamemain resets it to 0.
        room.suzuko.facechange(0, 3, 0f);
        room.Wait(0.5f);
        Assert.Equal((3, 100f), (room.suzuko.nowmouth, room.face.GetBlendShapeWeight(23)));
        room.Wait(0.6f);
        Assert.Equal((0, 0f), (room.suzuko.nowmouth, room.face.GetBlendShapeWeight(23)));
    }

    [Fact]
    public void Facechange_sets_mouth_and_cheek_and_the_blink_ramps_the_eye()
    {
        var room = Started(50);
        // The third argument feeds two shapes by sign: −30 puts 30 on shape 5, and 20 puts 20 on
        // shape 6, clearing the other.
        room.suzuko.facechange(0, 1, -30f);
        Assert.Equal((100f, 30f, 0f), (room.face.GetBlendShapeWeight(25), room.face.GetBlendShapeWeight(5), room.face.GetBlendShapeWeight(6)));
        room.suzuko.facechange(0, 5, 20f);
        // Switching from mouth 1 to mouth 5 clears shape 25 and sets shape 28 to 80.
        Assert.Equal((0f, 80f, 0f, 20f), (room.face.GetBlendShapeWeight(25), room.face.GetBlendShapeWeight(28), room.face.GetBlendShapeWeight(5), room.face.GetBlendShapeWeight(6)));

        // The blink ramps shape 12 to about 60 at 0.1 s and back to 0 by 0.3 s.
        room.Wait(0.1f);
        Assert.Equal(60, room.face.GetBlendShapeWeight(12), 1);
        room.Wait(0.2f);
        Assert.Equal(0, room.face.GetBlendShapeWeight(12));
    }

    [Fact]
    public void A_loud_clip_moves_the_mouth_and_a_silent_one_does_not()
    {
        var room = Started(50);
        room.gm.voicectrl.Play();
        // The default clip is silent, so the lip shape 29 stays at 0.
        room.Wait(0.2f);
        Assert.Equal(0, room.face.GetBlendShapeWeight(29));

        // One second of constant 0.5 samples at 44100 Hz, loud enough to push shape 29 past 50.
        var loud = AudioClip.Create("loud", 44100, 1, 44100, false);
        loud.SetData(Enumerable.Repeat(0.5f, 44100).ToArray(), 0);
        room.gm.voicectrl.clip = loud;
        room.gm.voicectrl.Play();
        room.Wait(0.1f);
        Assert.True(room.face.GetBlendShapeWeight(29) > 50);
    }

    [Fact]
    public void The_IK_mode_switches_when_the_animator_state_changes()
    {
        var room = Started(50);
        (bool, bool) Mode(string state)
        {
            // A 0.1 s crossfade followed by a 0.2 s wait lets the transition finish before the
            // modes are read.
            room.animator.CrossFadeInFixedTime(state, 0.1f);
            room.Wait(0.2f);
            return (room.ikc.lookmode, room.ikc.mesen);
        }
        Assert.Equal((false, false), Mode("suzuko_unazuki"));
        Assert.Equal((false, true), Mode("suzuko_naderare"));
        Assert.Equal((true, false), Mode("base"));
        // Once mesen is set on suzuko, the moji state turns IK mesen on.
        room.suzuko.mesen = true;
        Assert.Equal((false, true), Mode("suzuko_moji"));
    }

    [Fact]
    public void IkSet_fades_the_look_at_weights_over_half_a_second_and_the_eyes_are_clamped()
    {
        var room = Started(50);
        Assert.Equal(new[] { 1, 0.2f, 0.4f, 0.6f, 1 }, room.animator.lookAtWeights);
        room.ikc.IkSet(false);
        room.Wait(0.2f);
        // Two tenths into the 0.5 s fade the weights stand at 60% of 0.2, 0.4 and 0.6, which gives
        // 0.12, 0.24 and 0.36.
        Assert.Equal(new[] { 0.12f, 0.24f, 0.36f }, room.animator.lookAtWeights.Skip(1).Take(3).Select(w => (float)System.Math.Round(w, 2)));
        room.Wait(0.3f);
        Assert.Equal(new[] { 0f, 0f, 0f }, room.animator.lookAtWeights.Skip(1).Take(3));

        // Eyes are clamped to ±10 on x and ±4 on y, with z left alone. So (30, 20, 5) becomes (10,
        // 4, 5), and (−30, −20) reads as 350 and 356.
        room.ikc.eyeL.localRotation = Quaternion.Euler(new Vector3(30, 20, 5));
        room.ikc.eyeR.localRotation = Quaternion.Euler(new Vector3(-30, -20, 0));
        room.Wait(Scene.Step);
        Assert.Equal((10f, 4f, 5f), (room.ikc.eyeL.localRotation.eulerAngles.x, room.ikc.eyeL.localRotation.eulerAngles.y, room.ikc.eyeL.localRotation.eulerAngles.z));
        Assert.Equal((350f, 356f), (room.ikc.eyeR.localRotation.eulerAngles.x, room.ikc.eyeR.localRotation.eulerAngles.y));
    }

    [Fact]
    public void The_heart_fills_and_reddens_with_affection()
    {
        var room = Started(40);
        // Affection 40 gives a fill of 0.4 and a colour of (1, 0.6, 0.6), with green and blue at 1
        // − 0.4.
        Assert.Equal(0.4f, room.heart.fillAmount, 3);
        Assert.Equal((1f, 0.6f, 0.6f), (room.heart.color.r, room.heart.color.g, room.heart.color.b));
    }
}

public class TouchTests : SceneTest
{
    /// <summary>
    /// Holds the pointer at that point and runs one frame so the touch is seen.
    /// </summary>
    static void Press(Room room, Vector3 at)
    {
        Input.Press(at.x, at.y);
        room.Wait(Scene.Step);
    }

    [Fact]
    public void Holding_the_tail_below_20_startles_her_with_clip_0()
    {
        // Affection 10 is below 20, so she is startled with clip 0 instead of a band clip.
        var room = Started(10);
        Press(room, Room.Mof);
        Assert.Equal("mofu00", Playing(room.gm.voicectrl));
        Assert.True(room.animator.GetBool("biku"));
        Assert.Equal((6, 2, 50f), (room.suzuko.noweye, room.suzuko.nowmouth, room.face.GetBlendShapeWeight(6)));
        Input.Release();
        room.Wait(Scene.Step);
        Assert.Equal((0, 0), (room.suzuko.noweye, room.suzuko.nowmouth));
    }

    [Fact]
    public void Holding_the_tail_higher_plays_a_band_clip_once_and_holds_kyun_until_let_go()
    {
        var room = Started(90);
        Press(room, Room.Mof);
        // Above 20 a band clip from mofu01 to mofu12 plays once. kyun then stays set after the
        // clip ends.
        Assert.Matches("mofu(0[1-9]|1[0-2])", Playing(room.gm.voicectrl));
        room.Wait(1.1f);
        Assert.Null(Playing(room.gm.voicectrl));
        Assert.True(room.animator.GetBool("kyun"));
        // Pressing elsewhere counts as letting go, which clears kyun and the eye.
        Press(room, new Vector3(0, 0, 0));
        Assert.False(room.animator.GetBool("kyun"));
        Assert.Equal(0, room.suzuko.noweye);
    }

    [Fact]
    public void Stroking_the_head_below_40_plays_a_clip_only_when_none_plays()
    {
        var room = Started(30);
        // Replays the greeting so the voice is busy, and a stroke then starts nothing.
        room.gm.voicectrl.Play();
        var greeting = Playing(room.gm.voicectrl);
        Press(room, Room.Atama);
        Assert.Equal(greeting, Playing(room.gm.voicectrl));
        room.Wait(1.1f);
        // Below 40 the stroke plays nade01 once the voice is free and does not set naderare.
        Assert.Equal("nade01", Playing(room.gm.voicectrl));
        Assert.False(room.animator.GetBool("naderare"));
    }

    [Fact]
    public void Stroking_the_head_from_40_sets_naderare_once_and_turns_IK_off()
    {
        var room = Started(50);
        Press(room, Room.Atama);
        Assert.Matches("nade0[2-4]", Playing(room.gm.voicectrl));
        Assert.Equal((true, false, 8, 1), (room.animator.GetBool("naderare"), room.ikc.lookmode, room.suzuko.noweye, room.suzuko.nowmouth));
        room.Wait(1.1f);
        Assert.Null(Playing(room.gm.voicectrl));
        Press(room, new Vector3(0, 0, 0));
        Assert.False(room.animator.GetBool("naderare"));
    }

    [Fact]
    public void Asleep_she_loops_clip_0_then_talks_and_a_click_wakes_her()
    {
        var room = Started(50);
        room.Click("scenechange", "2");
        room.Wait(Scene.Step);
        // Sleep picks a loop count between 4 and 8 on entry.
        int loops = room.sleep.loopnum;
        Assert.InRange(loops, 4, 8);
        var heard = new System.Collections.Generic.List<string> { Playing(room.sleep.voicectrl) };
        // Over 12 seconds, records each clip that starts after a frame with no voice playing.
        for (int frame = 0; frame < 12 * 30; frame++)
        {
            bool was = room.sleep.voicectrl.isPlaying;
            room.Wait(Scene.Step);
            if (!was) heard.Add(Playing(room.sleep.voicectrl));
        }
        // sleep0 repeats loopnum times, then a talk clip from sleep1 to sleep5 follows.
        Assert.Equal(loops, heard.TakeWhile(clip => clip == "sleep0").Count());
        Assert.Matches("sleep[1-5]", heard[loops]);

        Press(room, new Vector3(0, 0, 0));
        // A press wakes her with one of sleep2 to sleep5.
        Assert.Matches("sleep[2-5]", Playing(room.sleep.voicectrl));
    }
}
