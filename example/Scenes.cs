// The scenes' part, done in code: each builds its objects and joins the scripts' fields as a Unity
// scene would, and wires the UI buttons to the scripts' public methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene keeps the button table for Click and builds the clips, face and pose text that Show uses.
/// </summary>
public abstract class Scene
{
    /// <summary>The fixed game time of one frame.</summary>
    public const float Step = 1f / 30;

    /// <summary>The animator that the host moves from state to state, as its animations would.</summary>
    public Animator animator;

    readonly string clipsFolder;
    /// <summary>
    /// A button's key is "method" or "method arg". Its holder is the object that must be on screen
    /// for the press to go through.
    /// </summary>
    readonly Dictionary<string, (GameObject holder, Action press)> buttons = new Dictionary<string, (GameObject, Action)>();

    protected Scene(string clipsFolder)
    {
        // Clear empties the object list before the derived constructor adds this scene's objects,
        // so objects left from another scene get no frames or raycasts.
        Engine.Clear();
        this.clipsFolder = clipsFolder;
    }

    /// <summary>Runs frames for that many seconds of game time.</summary>
    public void Wait(float seconds)
    {
        // The half-step margin guards against float drift: Wait(Step) runs exactly one frame, and
        // Wait(1) runs 30, since t reaches about 0.967 and stops short of 1 − 1/60. Anything under
        // half a step runs no frame.
        for (float t = 0; t < seconds - Step / 2; t += Step) Engine.Frame(Step);
    }

    /// <summary>Presses the button wired to that method and argument; says why not where it can't.</summary>
    public string Click(string method, string arg = null)
    {
        // Builds the same key Button was given, e.g. "scenechange 1" or "save_lasttime
        // lasteat_true".
        var name = arg == null ? method : method + " " + arg;
        if (!buttons.TryGetValue(name, out var button)) return "no button calls " + name;
        // activeInHierarchy makes a button refuse too when a parent of its holder is hidden, not
        // only the holder itself.
        if (!button.holder.activeInHierarchy) return "the " + name + " button is not on screen now (" + button.holder.name + " is hidden)";
        button.press();
        return null;
    }

    /// <summary>What the screen shows now.</summary>
    public abstract string Show();

    /// <summary>
    /// A second registration under the same name replaces the first.
    /// </summary>
    protected void Button(GameObject holder, string name, Action press) => buttons[name] = (holder, press);

    protected static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>prefix0..: a 16-bit PCM WAV of that name from the clips folder, else a silent second.</summary>
    protected AudioClip[] Clips(string prefix, int count, string digits)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            // With prefix "voice" and digits "000", i = 7 gives "voice007", read from
            // voice007.wav.
            var name = prefix + i.ToString(digits);
            var file = clipsFolder == null ? null : Path.Combine(clipsFolder, name + ".wav");
            // The fallback is 44100 mono samples at 44100 Hz, one second, and stays silent because
            // SetData is never called on it.
            clips[i] = file != null && File.Exists(file) ? Wav(name, file) : AudioClip.Create(name, 44100, 1, 44100, false);
        }
        return clips;
    }

    static AudioClip Wav(string name, string file)
    {
        var bytes = File.ReadAllBytes(file);
        int channels = 0, frequency = 0;
        // Chunks start 12 bytes in, after the RIFF header. Each chunk is a 4-byte id, a 4-byte
        // size, then its body.
        for (int at = 12; at + 8 <= bytes.Length;)
        {
            var id = Encoding.ASCII.GetString(bytes, at, 4);
            // The size is clamped to the bytes left, so a cut-off data chunk reads only what the
            // file holds.
            int size = Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8);
            // Only a fmt chunk with format code 1 at body offset 0 and 16 bits per sample at
            // offset 14 sets channels (offset 2) and frequency (offset 4).
            if (id == "fmt " && BitConverter.ToInt16(bytes, at + 8) == 1 && BitConverter.ToInt16(bytes, at + 22) == 16)
            {
                channels = BitConverter.ToInt16(bytes, at + 10);
                frequency = BitConverter.ToInt32(bytes, at + 12);
            }
            // A data chunk is read only once a matching fmt chunk has set channels. One met
            // earlier is skipped, and if none qualifies the loop ends in the throw below.
            if (id == "data" && channels > 0)
            {
                // Bytes become 16-bit samples, rounded down to whole frames: 10 bytes of stereo
                // give 5 samples, then 5 / 2 * 2 = 4.
                var samples = new float[size / 2 / channels * channels];
                // Dividing by 32768 maps −32768..32767 onto −1..just under 1.
                for (int i = 0; i < samples.Length; i++) samples[i] = BitConverter.ToInt16(bytes, at + 8 + 2 * i) / 32768f;
                var clip = AudioClip.Create(name, samples.Length / channels, channels, frequency, false);
                clip.SetData(samples, 0);
                return clip;
            }
            // An odd-sized chunk is followed by one pad byte: size 3 moves on 8 + 3 + 1 = 12
            // bytes.
            at += 8 + size + (size & 1);
        }
        throw new InvalidDataException(file + " is not a 16-bit PCM WAV");
    }

    protected static string Face(string name, SkinnedMeshRenderer face)
    {
        // Checks blend shape indices 0..40 and lists only those not zero, e.g. "3=50 12=7.5" with
        // the "0.#" format.
        var shapes = Enumerable.Range(0, 41).Where(i => face.GetBlendShapeWeight(i) != 0).Select(i => i + "=" + face.GetBlendShapeWeight(i).ToString("0.#"));
        return "face " + name + ": " + string.Join(" ", shapes) + "\n";
    }

    protected static string Pose(string name, Animator animator)
    {
        var w = animator.lookAtWeights;
        // The parameters list holds only the animator's bools, as SetBool stores them.
        return "animator " + name + ": state " + animator.state + (animator.IsInTransition(0) ? " (in transition)" : "")
            + string.Concat(animator.parameters.Select(p => ", " + p.Key + "=" + p.Value))
            + $"; look-at weight {w[0]:0.##} body {w[1]:0.##} head {w[2]:0.##} eyes {w[3]:0.##} clamp {w[4]:0.##}\n";
    }

    protected static string Playing(AudioSource source) =>
        source.gameObject.name + " plays " + (source.isPlaying ? source.clip.name : "nothing") + "\n";
}

/// <summary>Suzuko's room: the room itself, the outfit change and sleep, with the talk and appointment UI.</summary>
public class Room : Scene
{
    /// <summary>
    /// Index i pairs with gm.talk_dialog[i] in the button wiring below, so the order must match
    /// eat, sleep, work, bath, exercise.
    /// </summary>
    public static readonly string[] Tasks = { "lasteat", "lastsleep", "lastwork", "lastbath", "lastexa" };
    /// <summary>Screen points of the head and tail colliders.</summary>
    public static readonly Vector3 Atama = new Vector3(400, 500, 0), Mof = new Vector3(400, 100, 0);

    public readonly gamemain gm;
    public readonly Suzukomain suzuko;
    public readonly ikcontrol ikc;
    public readonly mofu mofu;
    public readonly nade nade;
    public readonly sleep sleep;
    public readonly yoteictrl yotei;
    public readonly Image heart;
    public readonly SkinnedMeshRenderer face;

    public Room(bool testplay, string clipsFolder = null) : base(clipsFolder)
    {
        gm = new GameObject("gamemain").AddComponent<gamemain>();
        gm.testplay = testplay;
        // 106 clips, voice000 to voice105.
        gm.voices = Clips("voice", 106, "000");

        // The canvas is never hidden, so buttons held by it can always be clicked.
        var canvas = new GameObject("canvas");
        gm.talkbtn = Child("talkbtn", canvas);
        gm.lastbtntext = Child("badge", gm.talkbtn).AddComponent<Text>();
        var heartObject = Child("heart", canvas);
        heart = heartObject.AddComponent<Image>();
        heartObject.AddComponent<heartctrl>().gm = gm;
        gm.talk_dialog = new[] { "eat", "sleep", "work", "bath", "exercise" }.Select(n => Child("talk_" + n, canvas)).ToArray();
        gm.yotei_dialog = Child("yotei_dialog", canvas);
        gm.yotei_text = Child("yotei_text", gm.yotei_dialog).AddComponent<Text>();
        gm.yotei_shosai = Child("yotei_shosai", canvas);
        yotei = gm.yotei_shosai.AddComponent<yoteictrl>();
        yotei.gm = gm;
        yotei.datetext = Child("date", gm.yotei_shosai).AddComponent<Text>();
        // Index 0 is the room, 1 kigae and 2 sleep; the "scenechange N" buttons use these indices.
        gm.scenes = new[] { new GameObject("room"), new GameObject("kigae"), new GameObject("sleep") };

        // Suzuko sits under scenes[0], so hiding the room also stops her scripts' messages and
        // takes her colliders out of raycasts.
        var body = Child("Suzuko", gm.scenes[0]);
        animator = body.AddComponent<Animator>();
        gm.voicectrl = body.AddComponent<AudioSource>();
        face = body.AddComponent<SkinnedMeshRenderer>();
        // The same Suzukomain is both gm.talksuzuko and this scene's suzuko, and below it is
        // mofu.suzuko and nade.talksuzuko as well.
        suzuko = gm.talksuzuko = body.AddComponent<Suzukomain>();
        suzuko.voice = gm.voicectrl;
        suzuko.facecontrol = face;
        suzuko.posecontrol = animator;
        ikc = suzuko.ikc = body.AddComponent<ikcontrol>();
        ikc.animator = animator;
        ikc.lookat = Child("camera", gm.scenes[0]).transform;
        ikc.eyeR = Child("eyeR", body).transform;
        ikc.eyeL = Child("eyeL", body).transform;
        // mofu and nade share Suzuko's animator and voice source with gm, so their voices cut into
        // hers.
        mofu = body.AddComponent<mofu>();
        (mofu.mofor, mofu.gm, mofu.voicectrl, mofu.voices, mofu.suzuko) = (animator, gm, gm.voicectrl, Clips("mofu", 13, "00"), suzuko);
        nade = body.AddComponent<nade>();
        (nade.mofor, nade.gm, nade.voicectrl, nade.voices, nade.talksuzuko) = (animator, gm, gm.voicectrl, Clips("nade", 13, "00"), suzuko);
        // Each box is 200 by 150 around its screen point. Rays run straight along z, so "press 450
        // 540" hits atama and "press 400 60" hits mof.
        foreach (var (name, at) in new[] { ("atama", Atama), ("mof", Mof) })
        {
            var collider = Child(name, body);
            collider.transform.position = at;
            collider.AddComponent<BoxCollider>().size = new Vector3(200, 150, 10);
        }

        // The sleep voice has its own source under scenes[2], which plays nothing while that scene
        // is hidden.
        var sleeper = Child("sleeping", gm.scenes[2]);
        sleep = sleeper.AddComponent<sleep>();
        sleep.voicectrl = sleeper.AddComponent<AudioSource>();
        sleep.voices = Clips("sleep", 6, "0");

        // Everything starts hidden except the canvas with its talk button and heart, and the room
        // scene.
        foreach (var hidden in gm.talk_dialog.Append(gm.yotei_dialog).Append(gm.yotei_shosai).Append(gm.scenes[1]).Append(gm.scenes[2]))
            hidden.SetActive(false);

        Button(gm.talkbtn, "talkgenerate", gm.talkgenerate);
        for (int i = 0; i < Tasks.Length; i++)
            foreach (var answer in new[] { "_true", "_false" })
            {
                // For example, "lasteat_true" becomes button "save_lasttime lasteat_true", held by
                // talk_dialog[0], so it works only while that dialog is shown.
                var mode = Tasks[i] + answer;
                Button(gm.talk_dialog[i], "save_lasttime " + mode, () => gm.save_lasttime(mode));
            }
        Button(canvas, "yoteigenerate", gm.yoteigenerate);
        Button(gm.yotei_dialog, "yoteishosaicall", gm.yoteishosaicall);
        Button(gm.yotei_dialog, "yoteierase", gm.yoteierase);
        for (int to = 0; to < gm.scenes.Length; to++)
        {
            // The copy gives each lambda its own index; capturing the shared loop variable would
            // make every button change to scene 3.
            int target = to;
            Button(canvas, "scenechange " + to, () => gm.scenechange(target));
        }
        foreach (var step in new[] { 1, -1 })
        {
            // Names come out as "yearchange 1" or "yearchange -1", both held by the date panel.
            Button(gm.yotei_shosai, "yearchange " + step, () => yotei.yearchange(step));
            Button(gm.yotei_shosai, "monthchange " + step, () => yotei.monthchange(step));
            Button(gm.yotei_shosai, "daychange " + step, () => yotei.daychange(step));
        }
        Button(gm.yotei_shosai, "submit", yotei.submit);
    }

    public override string Show()
    {
        var text = new StringBuilder();
        text.Append($"affection {gm.koukando}, badge \"{gm.lastbtntext.text}\" ({(gm.talkbtn.activeSelf ? "shown" : "hidden")}), heart fill {heart.fillAmount:0.00} colour {heart.color}\n");
        // activeSelf lists objects switched on themselves, even when a parent is hidden.
        var open = gm.scenes.Concat(gm.talk_dialog).Append(gm.yotei_dialog).Append(gm.yotei_shosai).Where(o => o.activeSelf).Select(o => o.name);
        text.Append("active: " + string.Join(", ", open) + "\n");
        if (gm.yotei_dialog.activeSelf) text.Append("yotei_text: " + gm.yotei_text.text + "\n");
        if (gm.yotei_shosai.activeSelf) text.Append("date: " + yotei.datetext.text + "\n");
        text.Append(Playing(gm.voicectrl)).Append(Playing(sleep.voicectrl)).Append(Face("Suzuko", face)).Append(Pose("Suzuko", animator));
        return text.ToString();
    }
}

/// <summary>Kyubi's scene: one character with two faces and two animators.</summary>
public class KyubiScene : Scene
{
    /// <summary>
    /// The Kyubi scene has no canvas, so no buttons are registered and every click is refused.
    /// </summary>
    public readonly KyubiMain kyubi;
    public readonly ikcontrol ikc;

    public KyubiScene(string clipsFolder = null) : base(clipsFolder)
    {
        var root = new GameObject("Kyubi");
        kyubi = root.AddComponent<KyubiMain>();
        kyubi.kyubivoice = root.AddComponent<AudioSource>();
        kyubi.talks = Clips("talk", 5, "0");
        kyubi.negotos = Clips("negoto", 3, "0");
        var bodies = new[] { Child("kyubi0", root), Child("kyubi1", root) };
        kyubi.posecontrol = bodies.Select(b => b.AddComponent<Animator>()).ToArray();
        kyubi.facecontrol = bodies.Select(b => b.AddComponent<SkinnedMeshRenderer>()).ToArray();
        // The first body's animator is the one the "state" command drives and ikcontrol moves; the
        // second changes only through KyubiMain.
        animator = kyubi.posecontrol[0];
        ikc = kyubi.ikc = bodies[0].AddComponent<ikcontrol>();
        ikc.animator = animator;
        ikc.lookat = Child("camera", root).transform;
        ikc.eyeR = Child("eyeR", bodies[0]).transform;
        ikc.eyeL = Child("eyeL", bodies[0]).transform;
    }

    public override string Show()
    {
        var text = new StringBuilder(Playing(kyubi.kyubivoice));
        // nowtalk is shown only while IsTalk is true.
        text.Append($"talk {(kyubi.IsTalk ? "running, clip " + kyubi.nowtalk : "off")}\n");
        for (int i = 0; i < kyubi.facecontrol.Length; i++)
            text.Append(Face("kyubi" + i, kyubi.facecontrol[i])).Append(Pose("kyubi" + i, kyubi.posecontrol[i]));
        return text.ToString();
    }
}
