/*
 * Checks the single rules beneath the jobs by setting state directly: upgrade counts saved at or
 * past their caps, slugs initialised by hand, private fields read by reflection, and the saving,
 * hashing, arithmetic, seeding and camera-shake types called on their own. Each test starts from
 * Play's fresh launch and temporary save file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests : Play
{
    /// <summary>
    /// Reads a private instance field and unboxes it as float, so it throws if the name is wrong or
    /// the field is not a float.
    /// </summary>
    static float Field(object o, string name)
    {
        return (float)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    [Fact]
    public void OppositeKeysCancelAndDiagonalsAreScaledBySin45()
    {
        Do("click start", "down A", "down D");
        float x = Player.x;
        Do("wait 1");
        Assert.Equal(x, Player.x);
        // W with D moves 5·sin45, about 3.54, along each axis in one second, keeping the diagonal
        // speed at 5.
        Do("up A", "down W");
        Vector3 from = Player;
        Do("wait 1");
        Assert.Equal(5f * Tools.sin45, Player.x - from.x, 2);
        Assert.Equal(5f * Tools.sin45, Player.y - from.y, 2);
    }

    [Fact]
    public void UpgradesStopAtTheirCapsAndOnlyUncappedOnesAreOffered()
    {
        // Every upgrade but damage is at or past its cap: up_rof 99 still gives a rate of 0.1, the
        // magnet radius stops at 5, speed at 10 and split at 30.
        Launch(("up_hp", 3), ("up_accuracy", 18), ("up_rof", 99), ("up_split", 30), ("up_explode", 30), ("up_mag_rad", 24),
            ("up_player_speed", 25), ("plvl", 2));
        Assert.Equal(6, Runtime.player_hp_max);
        Assert.Equal(0.1f, Runtime.rate_of_fire, 4);
        Assert.Equal(5f, Runtime.magnetRadius);
        Assert.Equal(10f, Runtime.playerSpeed);
        Assert.Equal(30f, Runtime.GetProbability(Runtime.UpgradeType.SPLIT));
        Assert.Equal(20, Runtime.skillString.Split('\n')[3].Length);
        // Damage is the only uncapped upgrade, so every offered card is Heavier Bullets.
        Assert.All(Game.cards, c => Assert.Equal("Heavier Bullets", c.title.text));
        // The pick raises bullet_dmg to 1.5, and the save then holds up_rof clamped to 20.
        Do("click start", "click card2");
        Assert.Equal(1.5f, Runtime.bullet_dmg);
        Assert.Equal(20, Saved("up_rof"));
    }

    [Fact]
    public void SlugLevelsAreClampedForExtraHp()
    {
        EnemySlug slug = Runtime.ene_slugPool.Get().GetComponent<EnemySlug>();
        slug.Init(0);
        Assert.Equal(3f, Field(slug, "hp"));
        Assert.Equal(1f, Field(slug, "movement_interval"));
        // Level 1000 is clamped to an interval of 0.6, inaccuracy 0.3 and speed 4.
        slug.Init(1000);
        Assert.Equal(0.6f, Field(slug, "movement_interval"));
        Assert.Equal(0.3f, Field(slug, "inaccuracy"));
        Assert.Equal(4f, Field(slug, "speed"));
    }

    [Fact]
    public void SplitterFansBulletsFiveDegreesApart()
    {
        Launch(("up_split", 30), ("up_accuracy", 18));
        Do("click start", "mouse 700 300", "down Mouse0");
        int most = 0;
        for (int i = 0; i < 60 * 15 && most < 2; i++)
        {
            Host.Frame();
            // Bullets still at the player's position were fired this frame; their z angles must
            // differ by multiples of 5 degrees, as 10 % 5 is 0.
            Bullet[] fired = Host.Active<Bullet>().Where(b => b.transform.position.x == Player.x && b.transform.position.y == Player.y).ToArray();
            most = Math.Max(most, fired.Length);
            if (fired.Length > 1)
                Assert.All(fired, b => Assert.Equal(0f, Math.Abs(b.transform.localEulerAngles.z - fired[0].transform.localEulerAngles.z) % 5f, 2));
        }
        Assert.InRange(most, 2, 6);
    }

    [Fact]
    public void ExplosiveHitSetsOffAGrowingBombThatHitsSlugsAndGoesBack()
    {
        Launch(("up_explode", 30), ("up_accuracy", 18));
        Do("click start");
        // Kills repeat, up to 6, until an explosive hit leaves a bomb.
        for (int i = 0; i < 6 && !Host.Active<Bomb>().Any(); i++)
            KillOne();
        Bomb bomb = One<Bomb>();
        EnemySlug near = Target();
        // A slug 0.6 units away is caught as the bomb grows, losing a sixth of bullet_dmg, 0.25 at
        // 1.5, with no hit sound.
        near.transform.position = bomb.transform.position + new Vector3(0f, 0.6f);
        float scale = bomb.transform.localScale.x;
        int hits = Game.as_hit.plays;
        Do("wait 0.4");
        Assert.True(bomb.transform.localScale.x > scale);
        Assert.Equal(3f - Runtime.bullet_dmg / 6f, Field(near, "hp"), 3);
        Assert.Equal(hits, Game.as_hit.plays);
        Do("wait 1.5");
        Assert.False(bomb.gameObject.activeSelf);
    }

    [Fact]
    public void SaveDataRefusesUnregisteredKeysAndValuesChangedBehindItsBack()
    {
        // An unregistered key reads as null or -1, ignoring the default 5, and cannot be set.
        Assert.Null(SecurePlayerPrefs.GetString("nokey"));
        Assert.Equal(-1, SecurePlayerPrefs.GetInt("nokey", 5));
        Assert.False(SecurePlayerPrefs.SetInt("nokey", 5));
        Assert.True(SecurePlayerPrefs.SetInt("orbs", 4));
        Assert.Equal(4, Saved("orbs"));
        Assert.False(Corrupted.indeed);
        // A raw PlayerPrefs write bypasses the save data: the next read gives -1 and marks
        // corruption, after which writes are refused.
        PlayerPrefs.SetString("orbs", "400");
        Assert.Equal(-1, Saved("orbs"));
        Assert.True(Corrupted.indeed);
        Assert.False(SecurePlayerPrefs.SetInt("orbs", 4));
    }

    [Fact]
    public void Md5SumGivesLowercaseHex()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TocToc.Md5Sum("abc"));
        Assert.True(TocToc.CompareHashes(TocToc.Md5Sum("abc"), "900150983cd24fb0d6963f7d28e17f72"));
    }

    [Fact]
    public void SafeIntAndSafeFloatDoArithmetic()
    {
        // Integer division and remainder truncate: 17 / 5 is 3 and 17 % 5 is 2.
        SafeInt a = 17, b = 5;
        Assert.Equal(22, (int)(a + b));
        Assert.Equal(12, (int)(a - b));
        Assert.Equal(85, (int)(a * b));
        Assert.Equal(3, (int)(a / b));
        Assert.Equal(2, (int)(a % b));
        a++;
        Assert.Equal("18", a.ToString());
        SafeFloat x = new SafeFloat(2.5f), y = new SafeFloat(0.5f);
        Assert.Equal(3f, (float)(x + y));
        Assert.Equal(2f, (float)(x - y));
        Assert.Equal(1.25f, (float)(x * y));
        Assert.Equal(5f, (float)(x / y));
        Assert.Equal(0f, (float)(x % y));
        x--;
        Assert.Equal(1.5f, x.GetValue());
    }

    [Fact]
    public void ProceduralRepeatsASequenceFromASeed()
    {
        // The same seed replays the same 8 integers and then the same float, so the float draw
        // continues the one sequence.
        Procedural.SetSeed(42);
        int[] first = Enumerable.Range(0, 8).Select(i => Procedural.Range(0, 100)).ToArray();
        float f = Procedural.Range(2f, 3f);
        Procedural.SetSeed(42);
        Assert.Equal(first, Enumerable.Range(0, 8).Select(i => Procedural.Range(0, 100)).ToArray());
        Assert.Equal(f, Procedural.Range(2f, 3f));
        Assert.InRange(f, 2f, 3f);
    }

    [Fact]
    public void CameraShakesWhileItHasDurationThenSnapsBack()
    {
        GameObject cam = new GameObject("shaker");
        cam.transform.localPosition = new Vector3(1f, 2f, -10f);
        cam.AddComponent<CameraShake>();
        // One frame runs with the component in place before the shake is set.
        Host.Frame();
        CameraShake.shakeDuration = 0.5f;
        Host.Frame();
        Vector3 shaken = cam.transform.localPosition;
        Assert.NotEqual(1f, shaken.x);
        Assert.True(Math.Abs(shaken.x - 1f) <= 0.7f && Math.Abs(shaken.y - 2f) <= 0.7f);
        // After 0.6 seconds the 0.5-second shake is over, shakeDuration is 0 and the position is
        // back at (1, 2, -10).
        Do("wait 0.6");
        Assert.Equal(0f, CameraShake.shakeDuration);
        Assert.Equal(new Vector3(1f, 2f, -10f), cam.transform.localPosition);
    }
}
