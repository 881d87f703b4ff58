/*
 * Drives the Kyubi scene frame by frame and checks two things: her idle murmurs, and the talk
 * sequence started by talkstart. Each check reads the voice source, the face blend-shape weights,
 * the animator flags and the IK look mode.
 */
using UnityEngine;
using Xunit;

public class KyubiTests : SceneTest
{
    [Fact]
    public void Idle_she_turns_to_eye_8_and_murmurs()
    {
        var scene = new KyubiScene();
        scene.Wait(2 * Scene.Step);
        Assert.Equal((8, 20f), (scene.kyubi.noweye[0], scene.kyubi.facecontrol[0].GetBlendShapeWeight(5)));
        Assert.Matches("negoto[0-2]", Playing(scene.kyubi.kyubivoice));
        scene.Wait(40);
        Assert.Null(Playing(scene.kyubi.kyubivoice));
        // Steps one frame at a time for at most 22 * 30 steps and stops as soon as a voice plays,
        // so the next assertion fails only if no murmur started in that window.
        for (int frame = 0; frame < 22 * 30 && !scene.kyubi.kyubivoice.isPlaying; frame++) scene.Wait(Scene.Step);
        Assert.Matches("negoto[0-2]", Playing(scene.kyubi.kyubivoice));
    }

    [Fact]
    public void Talkstart_runs_the_talks_with_their_faces_and_ends_on_negoto0()
    {
        var scene = new KyubiScene();
        var kyubi = scene.kyubi;
        var face = kyubi.facecontrol[0];
        scene.Wait(Scene.Step);
        kyubi.talkstart();
        // talkstart acts on the same frame: talk0 plays, the talk flags are set, and the face
        // shows eye 3 with shape 33 at 80 before any wait.
        Assert.Equal(("talk0", true, true, 3, 80f), (Playing(kyubi.kyubivoice), kyubi.IsTalk, scene.animator.GetBool("talk"), kyubi.noweye[0], face.GetBlendShapeWeight(33)));
        // Each 1.1 s wait is expected to move the sequence on by exactly one talk clip, with the
        // face and look mode for that clip.
        scene.Wait(1.1f);
        Assert.Equal(("talk1", true, 0, 2), (Playing(kyubi.kyubivoice), scene.ikc.lookmode, kyubi.noweye[0], kyubi.nowmouth[0]));
        scene.Wait(1.1f);
        Assert.Equal(("talk2", 4), (Playing(kyubi.kyubivoice), kyubi.nowmouth[0]));
        scene.Wait(1.1f);
        Assert.Equal(("talk3", true, 6, 50f), (Playing(kyubi.kyubivoice), scene.animator.GetBool("bikkuri"), kyubi.noweye[0], face.GetBlendShapeWeight(6)));
        scene.Wait(1.1f);
        Assert.Equal("talk4", Playing(kyubi.kyubivoice));
        scene.Wait(1.1f);
        // After talk4 she falls back to negoto0, clears both talk flags, turns the look mode off
        // and rests on eye 3, mouth 5.
        Assert.Equal(("negoto0", false, false, false, 3, 5), (Playing(kyubi.kyubivoice), kyubi.IsTalk, scene.animator.GetBool("talk"), scene.ikc.lookmode, kyubi.noweye[0], kyubi.nowmouth[0]));
    }
}
