using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Launches the game as the example does, on a save file of the test's own, and plays it through
// the example's commands.
public abstract class Play : IDisposable
{
    static Play()
    {
        Program.Register();
    }

    protected Play()
    {
        PlayerPrefs.file = Path.GetTempFileName();
        Host.quit = false;
        Corrupted.indeed = false;
        // The first launch's Create signs a new save file; after it, the file is signed here.
        if (!Runtime.first_call)
            SecurePlayerPrefs.Save();
        Launch();
    }

    public void Dispose()
    {
        foreach (KeyCode key in Enum.GetValues<KeyCode>())
            Host.SetKey(key, false);
        File.Delete(PlayerPrefs.file);
    }

    // Saves the values through the game's own save data, then launches again.
    protected static void Launch(params (string key, int value)[] saved)
    {
        foreach ((string key, int value) in saved)
            SecurePlayerPrefs.SetInt(key, value);
        SceneManager.LoadScene("game");
        Host.Frame();
        Host.Frame();
    }

    // Starts the game as a new process would: the save-data keys are registered again.
    protected static void Relaunch()
    {
        ((List<string>)typeof(SecurePlayerPrefs).GetField("properties", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Runtime.first_call = true;
        Launch();
    }

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines)
            Program.Command(line);
    }

    protected static T One<T>()
    {
        return Host.Active<T>().First();
    }

    protected static Runtime Game { get { return One<Runtime>(); } }

    protected static Vector3 Player { get { return One<PlayerControls>().transform.position; } }

    // Every kick and note the soundtrack has played.
    protected static int MusicPlays()
    {
        return Host.Active<MelodyInstruments>().Sum(m => m.low_kick.plays + m.high_kick.plays + m.nota.plays);
    }

    protected static string Printed(Action act)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        act();
        Console.SetOut(console);
        return output.ToString();
    }

    // Moves spawned orbs onto the player until n are taken, keeping the slugs away meanwhile.
    protected static void Feed(int n)
    {
        for (int i = 0; i < 6000 && Runtime.orbsTaken < n; i++)
        {
            foreach (Orb orb in Host.Active<Orb>().Take(n - Runtime.orbsTaken))
                orb.transform.position = Player;
            Calm(Host.Step);
        }
    }

    // Runs the frames of the given seconds, keeping the slugs away from the player.
    protected static void Calm(float seconds)
    {
        for (float t = 0f; t < seconds; t += Host.Step)
        {
            foreach (EnemySlug slug in Host.Active<EnemySlug>())
                if (Math.Abs(slug.transform.position.x - Player.x) + Math.Abs(slug.transform.position.y - Player.y) < 8)
                    slug.transform.position = Player + new Vector3(20f, 0f);
            Host.Frame();
        }
    }

    // Takes a slug from the pool and holds it in the line of fire, 3 units right of the player.
    protected static EnemySlug Target()
    {
        EnemySlug slug = Runtime.ene_slugPool.Get().GetComponent<EnemySlug>();
        slug.Init(0);
        slug.transform.position = Player + new Vector3(3f, 0f);
        return slug;
    }

    protected static void KillOne()
    {
        int kills = Runtime.eneKilled;
        EnemySlug slug = Target();
        Do("mouse 700 300", "down Mouse0");
        for (int i = 0; i < 1200 && Runtime.eneKilled == kills; i++)
        {
            if (slug.gameObject.activeSelf)
                slug.transform.position = Player + new Vector3(3f, 0f);
            Host.Frame();
        }
        Do("up Mouse0");
    }

    // Brings a slug onto the player whenever it can be hit and the last shockwave is over, until
    // the run is over.
    protected static void Die()
    {
        for (int i = 0; i < 6000 && Runtime.gameStatus == Runtime.GameStatus.GAME; i++)
        {
            if (Runtime.levelling_up)
                Do("click card0");
            EnemySlug slug = Host.Active<EnemySlug>().FirstOrDefault();
            if (slug && PlayerControls.vulnerable && !PlayerControls.shockWaveing)
                slug.transform.position = Player;
            Host.Frame();
        }
    }

    // One run of 15 orbs, then the game-over tally: permanent level 2.
    protected static void PermanentLevelUp()
    {
        Do("click start");
        Feed(15);
        Die();
        Do("wait 2");
        Assert.Equal(2, Runtime.perma_lvl);
    }

    // The saved upgrade counts, in the order of Runtime.UpgradeType.
    protected static readonly string[] Upgrades = { "up_hp", "up_accuracy", "up_rof", "up_split", "up_explode", "up_dmg", "up_mag_rad", "up_player_speed" };

    protected static int Saved(string key)
    {
        return SecurePlayerPrefs.GetInt(key, 0);
    }
}
