using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own PlayerPrefs file and a seeded Random, away from minutes 0 and 30 and the hour's turn.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        while (DateTime.Now.Minute % 30 == 0 || (DateTime.Now.Minute % 30 == 29 && DateTime.Now.Second >= 50)) Thread.Sleep(1000);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        UnityEngine.Random.InitState(1);
    }

    public void Dispose() => File.Delete(PlayerPrefs.path);

    protected static void SaveTime(string key, DateTime time) => PlayerPrefs.SetString(key, time.ToBinary().ToString());

    protected static DateTime SavedTime(string key) => DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(key, "0")));

    /// <summary>A room started with these saved values, after its first frame and its greeting.</summary>
    protected static Room Started(int koukando, bool testplay = false, int tasksDone = 0)
    {
        PlayerPrefs.SetInt("koukando", koukando);
        SaveTime("lastkidou", DateTime.Now.AddHours(-1));
        for (int i = 0; i < tasksDone; i++) SaveTime(Room.Tasks[i], DateTime.Now.AddHours(-1));
        var room = new Room(testplay);
        room.Wait(1.1f);
        return room;
    }

    protected static string Playing(AudioSource source) => source.isPlaying ? source.clip.name : null;
}
