// The start: builds the room or Kyubi's scene, runs the stand-in engine's frames and takes typed
// commands from standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
    const string Usage = "usage: Example room|kyubi [--testplay] [--clips DIR]";
    const string Commands = "commands: wait S | press X Y | release | click METHOD [ARG] | state NAME | show | quit";

    static int Main(string[] args)
    {
        if (args.Length == 0 || (args[0] != "room" && args[0] != "kyubi"))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        // A flag at index 0 would be the scene name, so only a later "--clips" counts, and its
        // value is the next argument. If "--clips" comes last, clips stays null and every clip
        // falls back to a silent one.
        int clipsAt = Array.IndexOf(args, "--clips");
        string clips = clipsAt > 0 && clipsAt + 1 < args.Length ? args[clipsAt + 1] : null;

        // The scene is laid out before the game starts: what its building shows or hides isn't news.
        var stdout = Console.Out;
        // The scene constructors hide dialogs and scenes with SetActive, which prints a line to
        // Console.Out. Pointing Console.Out at TextWriter.Null drops those lines until the real
        // writer is put back.
        Console.SetOut(TextWriter.Null);
        Scene scene = args[0] == "room" ? new Room(Array.IndexOf(args, "--testplay") > 0, clips) : new KyubiScene(clips);
        Console.SetOut(stdout);

        Console.WriteLine(Commands);
        // 0.1 s is three frames of Scene.Step, so each script's Start has run before the first
        // command is read.
        scene.Wait(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // needs is the number of arguments a command takes. A blank line gives -1 and is
            // skipped without a word. "press 5" has two words, not more than 2, so it prints the
            // command list.
            int needs = word.Length == 0 ? -1 : word[0] switch { "press" => 2, "wait" or "click" or "state" => 1, _ => 0 };
            if (word.Length <= needs)
            {
                if (needs >= 0) Console.WriteLine(Commands);
                continue;
            }
            try
            {
                switch (word[0])
                {
                    case "wait":
                        scene.Wait(Number(word[1]));
                        break;
                    case "press":
                        // One frame follows the press so scripts see GetMouseButtonDown in it.
                        Input.Press(Number(word[1]), Number(word[2]));
                        scene.Wait(Scene.Step);
                        break;
                    case "release":
                        Input.Release();
                        scene.Wait(Scene.Step);
                        break;
                    case "click":
                        // Click returns null when the button was pressed, else the reason it
                        // wasn't.
                        var refused = scene.Click(word[1], word.Length > 2 ? word[2] : null);
                        if (refused != null) Console.WriteLine(refused);
                        scene.Wait(Scene.Step);
                        break;
                    case "state":
                        // No frame runs here; the state changes only once later waits use up the
                        // 0.25 s, which is eight frames of Step.
                        scene.animator.CrossFadeInFixedTime(word[1], 0.25f);
                        break;
                    case "show":
                        Console.Write(scene.Show());
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine(Commands);
                        break;
                }
            }
            catch (FormatException)
            {
                Console.WriteLine(Commands);
            }
            catch (Exception e)
            {
                // As Unity's console does: a script's exception is logged and the game plays on.
                Console.Error.WriteLine(e);
            }
        }
        return 0;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
