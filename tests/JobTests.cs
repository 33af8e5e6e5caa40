/*
 * Plays each job the way a player would, through Play's text commands for clicks, keys, mouse
 * moves and waits. It then checks what would be seen and what is kept: panels on screen, the
 * static state on Runtime and PlayerControls, sounds counted through the plays of AudioSource
 * components, and values read back through SecurePlayerPrefs. Each test starts from the fresh
 * launch and temporary save file that Play's constructor gives it, so no test depends on another's
 * order. Helpers such as Feed, KillOne, Die and PermanentLevelUp drive longer stretches frame by
 * frame, moving slugs and orbs by hand to force pickups, kills and deaths.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program;

// One test a job of shared/JOBS.md, played as a player would.
public class JobTests : Play
{
    [Fact]
    public void TitleScreenThenStartSlidesTheExperienceBarIn()
    {
        UIManager ui = One<UIManager>();
        Do("wait 1");
        Assert.True(OnScreen(ui.titlescreenPanel));
        Assert.False(OnScreen(ui.expPanel));
        // The second's wait lets the panels slide, so the title panel is out of view and the
        // experience bar in when they are checked.
        Do("click start", "wait 1");
        Assert.Equal(Runtime.GameStatus.GAME, Runtime.gameStatus);
        Assert.False(OnScreen(ui.titlescreenPanel));
        Assert.True(OnScreen(ui.expPanel));
    }

    [Fact]
    public void SettingsPanelGoesBackWithItsButtonOrEscape()
    {
        UIManager ui = One<UIManager>();
        Do("click settings", "wait 1");
        Assert.True(OnScreen(ui.settingsPanel));
        Assert.False(OnScreen(ui.titlescreenPanel));
        Do("click back", "wait 1");
        Assert.True(OnScreen(ui.titlescreenPanel));
        Assert.False(OnScreen(ui.settingsPanel));
        // Escape with the settings panel open goes back to the main menu instead of quitting,
        // unlike Escape on the title screen.
        Do("click settings", "down Escape");
        Assert.Equal(Runtime.GameStatus.MAIN_MENU, Runtime.gameStatus);
        Assert.False(Host.quit);
    }

    [Fact]
    public void SoundAndMusicOffAreSavedAndSilenceTheRun()
    {
        // Both toggles are written to the save data, so the fresh Launch must show them OFF; the
        // shots then prove that neither the shot sound nor any soundtrack instrument plays.
        Do("click sound", "click music");
        Launch();
        Assert.Equal("Sound Effects: OFF", Game.btn_sound.text);
        Assert.Equal("Music: OFF", Game.btn_music.text);
        Do("click start", "mouse 700 300", "down Mouse0", "wait 3");
        Assert.True(Host.Active<Bullet>().Any());
        Assert.Equal(0, One<PlayerControls>().GetComponent<AudioSource>().plays);
        Assert.Equal(0, MusicPlays());
        // Turning sound on again must also survive a launch.
        Do("click sound");
        Launch();
        Assert.Equal("Sound Effects: ON", Game.btn_sound.text);
    }

    [Fact]
    public void ResetSkillsHandsEveryPointBackForTheNextRun()
    {
        // PermanentLevelUp leaves permanent level 2, so the next run has skill points to spend
        // before it starts.
        PermanentLevelUp();
        Do("click restart", "wait 0.1", "click start", "click card0");
        Assert.Equal(2, Saved("sp"));
        Do("click resetskills", "wait 0.1");
        Assert.Equal(1, Saved("sp"));
        Assert.All(Upgrades, key => Assert.Equal(0, Saved(key)));
        // With a point to spend, starting goes to the pre-run card pick: levelling_up is set, the
        // cards show and no slug has spawned yet.
        Do("click start", "wait 1");
        Assert.True(Runtime.levelling_up);
        Assert.True(OnScreen(One<UIManager>().cardsPanel));
        Assert.Empty(Host.Active<EnemySlug>());
    }

    [Fact]
    public void ResetEverythingGoesBackToTheStart()
    {
        PermanentLevelUp();
        Do("click reseteverything", "wait 0.1");
        Assert.Equal(1, Runtime.perma_lvl);
        Assert.Equal(0f, Runtime.perma_exp);
        Assert.Equal(0, Runtime.stat_orbsCollected);
        Assert.All(new[] { "pexp", "orbs", "enes", "up_hp", "up_dmg", "up_rof" }, key => Assert.Equal(0, Saved(key)));
        Assert.Equal(1, Saved("sp"));
    }

    [Fact]
    public void ManualOpensItsAddress()
    {
        // An opened link shows up as a printed line beginning with open, which Printed captures
        // from the console.
        Assert.Contains("open http://manual.example/games/ludumdare40/game_manual/", Printed(() => Do("click manual")));
    }

    [Fact]
    public void EscapeOnTheTitleQuits()
    {
        Do("down Escape");
        Assert.True(Host.quit);
    }

    [Fact]
    public void PreRunPickSpendsAPointRaisesTheUpgradeForGoodThenTheRunStarts()
    {
        PermanentLevelUp();
        Do("click restart", "wait 0.1", "click start", "wait 1");
        Assert.True(Runtime.levelling_up);
        Assert.Empty(Host.Active<EnemySlug>());
        // The type is read before the click because it indexes Upgrades to find the saved count
        // the pick must raise to 1.
        Runtime.UpgradeType type = Game.cards[0].upgrade.type;
        Do("click card0", "wait 1");
        Assert.Equal(2, Saved("sp"));
        Assert.Equal(1, Saved(Upgrades[(int)type]));
        Assert.False(Runtime.levelling_up);
        Assert.NotEmpty(Host.Active<EnemySlug>());
    }

    [Fact]
    public void WasdMovesThePlayerWhoFacesTheCursorAndTheCameraFollows()
    {
        // Holding D for one second moves the player about 5 units right with y unchanged, a
        // walking speed near 5 units a second.
        Do("click start", "down D", "wait 1", "up D");
        Assert.InRange(Player.x, 4.8f, 5.2f);
        Assert.Equal(0f, Player.y);
        // The camera trails the player and has caught up after a further second.
        Do("wait 1");
        Assert.InRange(Camera.main.transform.position.x, 4.5f, 5.2f);
        Do("mouse 400 600");
        // A z angle near 0 means the player's up axis points straight at the cursor at 400, 600.
        Assert.InRange(One<PlayerControls>().transform.eulerAngles.z, -1f, 1f);
        // After rebinding to the arrow keys, holding W and UpArrow for a second still moves the
        // player only about 5 units up.
        One<PlayerControls>().ApplyControls(new Controls { up = KeyCode.UpArrow, down = KeyCode.DownArrow, left = KeyCode.LeftArrow, right = KeyCode.RightArrow });
        Do("down W", "down UpArrow", "wait 1");
        Assert.InRange(Player.y, 4.8f, 5.2f);
    }

    [Fact]
    public void HeldButtonFiresTowardTheCursorAtTheRateOfFire()
    {
        Do("click start", "mouse 700 300", "down Mouse0", "wait 2");
        // Shots are counted by the plays of the player's AudioSource; 5 to 6 in two seconds bounds
        // the rate of fire.
        Assert.InRange(One<PlayerControls>().GetComponent<AudioSource>().plays, 5, 6);
        // Each bullet must lie in an 18-degree cone around the positive x axis: at x = 5 the bound
        // on |y| is 5·tan 18° + 0.01, about 1.63.
        Assert.All(Host.Active<Bullet>(), b =>
        {
            Assert.True(b.transform.position.x > 0f);
            Assert.True(Math.Abs(b.transform.position.y) <= b.transform.position.x * Math.Tan(18 * Math.PI / 180) + 0.01);
        });
        // After release no new shot is fired and every old bullet is gone within 1.5 seconds.
        Do("up Mouse0", "wait 1.5");
        Assert.Empty(Host.Active<Bullet>());
    }

    [Fact]
    public void SlugsSpawnOutsideTheViewChaseAndAreRecycledFarAway()
    {
        Do("click start", "wait 0.25");
        EnemySlug first = One<EnemySlug>();
        Vector3 spawned = first.transform.position;
        // The larger of |x| and |y| is at least 12, so the spawn is outside a square of half-width
        // 12 around the player's starting point.
        Assert.True(Math.Max(Math.Abs(spawned.x), Math.Abs(spawned.y)) >= 12f);
        Do("wait 3");
        // The distance must shrink over three seconds, so the slug walks toward the player, who
        // has not moved.
        float distance = Math.Abs(first.transform.position.x) + Math.Abs(first.transform.position.y);
        Assert.True(distance < Math.Abs(spawned.x) + Math.Abs(spawned.y));
        Assert.InRange(Host.Active<EnemySlug>().Count(), 10, 40);
        // Placed 31 units away, the slug is recycled within 1.2 seconds, seen as its object going
        // inactive.
        first.transform.position = new Vector3(31f, 0f);
        Do("wait 1.2");
        Assert.False(first.gameObject.activeSelf);
    }

    [Fact]
    public void SlugFarOnOneAxisWalksItsStepsThenDashes()
    {
        EnemySlug slug = Runtime.ene_slugPool.Get().GetComponent<EnemySlug>();
        slug.Init(0);
        // No run is started: the slug is set 10 units straight above the player, far on the y axis
        // only.
        Vector3 start = (Vector3)Runtime.playerPosition + new Vector3(0f, 10f);
        int frame = 0;
        // Each frame puts it back at the start, so only a move that changes x ends the loop, which
        // gives up after 30 seconds of 60 frames.
        while (frame < 60 * 30 && Math.Abs(slug.transform.position.x - start.x) < 0.1f)
        {
            slug.transform.position = start;
            Host.Frame();
            frame++;
        }
        // That move must come after 24 to 26 seconds, that is 1440 to 1560 frames.
        Assert.InRange(frame, 60 * 24, 60 * 26);
    }

    [Fact]
    public void BulletHitsAndKillsASlugForThreeExperience()
    {
        // Accuracy is saved at 18, the count the tests use wherever shots must reach a slug held 3
        // units ahead.
        Launch(("up_accuracy", 18));
        Do("click start");
        KillOne();
        Assert.Equal(1, Runtime.eneKilled);
        // A kill gives 3 experience on top of 1 for each orb taken meanwhile: with 2 orbs taken
        // the experience is 5.
        Assert.Equal(3f + Runtime.orbsTaken, Runtime.exp);
        Assert.True(Game.as_hit.plays >= 4);
    }

    [Fact]
    public void MagnetPullsNearOrbsInForOneExperience()
    {
        Do("click start", "wait 1");
        Assert.InRange(Host.Active<Orb>().Count(), 1, 40);
        Orb[] orbs = Host.Active<Orb>().Take(2).ToArray();
        // The near orb must be taken within two seconds while the far one stays, so the starting
        // magnet radius lies between 1.5 and 3.
        orbs[0].transform.position = Player + new Vector3(1.5f, 0f);
        orbs[1].transform.position = Player + new Vector3(3f, 0f);
        Do("wait 2");
        Assert.False(orbs[0].gameObject.activeSelf);
        Assert.True(orbs[1].gameObject.activeSelf);
        Assert.True(Runtime.orbsTaken >= 1);
        Assert.Equal(Runtime.orbsTaken, Runtime.exp);
        Assert.Equal(Runtime.orbsTaken, Game.as_pickup.plays);
    }

    [Fact]
    public void LevelUpSlowsTimeOffersCardsAndAPickResumesFaster()
    {
        Do("click start");
        // Feed takes 29 orbs, one more than the first cap of 28: level 2 is reached with 1
        // experience carried over and time slowed to a tenth.
        Feed(29);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal("2", Game.txt_lvl.text);
        Assert.Equal("3", Game.txt_nextLvl.text);
        // The next cap is 28 + 16·ln 2, about 39.09.
        Assert.Equal(28f + 16f * (float)Math.Log(2), Runtime.exp_cap, 3);
        Assert.Equal(1f, Runtime.exp);
        Do("wait 1");
        Assert.True(OnScreen(One<UIManager>().cardsPanel));
        string skills = Runtime.skillString;
        // A pick changes the skills text, resumes time at 1.02 and sets the music tempo to 0.0875.
        Do("click card1");
        Assert.NotEqual(skills, Runtime.skillString);
        Assert.Equal(1.02f, Time.timeScale);
        Assert.Equal(0.0875f, SoundTrack.tempo_unscaled, 4);
        // The player stays invulnerable after the pick until about 2.1 seconds have passed with
        // slugs kept away.
        Assert.False(PlayerControls.vulnerable);
        Calm(2.1f);
        Assert.True(PlayerControls.vulnerable);
        RectTransform bar = One<ExpBar>().GetComponent<RectTransform>();
        // The bar eases toward exp·470/exp_cap over up to 180 frames; with 1 experience and a cap
        // near 39.09 the width is about 12.0.
        for (int i = 0; i < 180 && Math.Abs(Runtime.exp * 470f / Runtime.exp_cap - bar.sizeDelta.x) > 0.5f; i++)
            Host.Frame();
        Assert.Equal(Runtime.exp * 470f / Runtime.exp_cap, bar.sizeDelta.x, 0.5f);
        // Picks made during a run are not saved, unlike the pre-run pick.
        Assert.All(Upgrades, key => Assert.Equal(0, Saved(key)));
    }

    [Fact]
    public void AHitTakesAHeartThenTheShockwaveClearsTheField()
    {
        Do("click start", "wait 2");
        int orbs = Host.Active<Orb>().Count(), slugs = Host.Active<EnemySlug>().Count(), taken = Runtime.orbsTaken;
        float exp = Runtime.exp;
        Assert.True(orbs > 0);
        // A slug on the player costs a heart, leaving two filled and one empty, slows time to 0.1
        // and starts the shockwave.
        One<EnemySlug>().transform.position = Player;
        Do("wait 0.1");
        Assert.Equal(2, Runtime.player_hp);
        Assert.Equal("◆◆◇", Game.hp_text.text);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(One<PlayerControls>().shockWave.localScale.x > 0f);
        // The wave clears every slug and orb without counting orbs taken or kills, yet pays at
        // least 0.5 experience per orb and 1.5 per slug: 4 orbs and 10 slugs give 17 or more.
        Do("wait 1");
        Assert.Empty(Host.Active<EnemySlug>());
        Assert.Empty(Host.Active<Orb>());
        Assert.Equal(taken, Runtime.orbsTaken);
        Assert.Equal(0, Runtime.eneKilled);
        Assert.True(Runtime.exp >= exp + orbs * 0.5f + slugs * 1.5f);
        Assert.True(One<PlayerControls>().shield.color.a > 0.3f);
        Do("wait 1");
        Assert.True(PlayerControls.vulnerable);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void GameOverTalliesTheRunIntoPermanentProgressOnce()
    {
        Launch(("up_accuracy", 18));
        Do("click start");
        KillOne();
        Die();
        // The run's tallies are read right after death, before the game-over screen.
        int orbs = Runtime.orbsTaken, kills = Runtime.eneKilled, slugs = Host.Active<EnemySlug>().Count();
        int notes = MusicPlays();
        Assert.Equal(1, kills);
        Assert.InRange(orbs, 0, 12);
        Do("wait 3");
        Assert.True(OnScreen(One<UIManager>().gameoverPanel));
        Assert.Equal(orbs + " orbs collected\n1 enemies defeated", Game.gover_stats.text);
        // Permanent experience is 2 for each orb and each kill: 5 orbs and 1 kill give 12, both in
        // Runtime and in the save data.
        Assert.Equal(2f * (orbs + 1), Runtime.perma_exp);
        Assert.Equal(2f * (orbs + 1), SecurePlayerPrefs.GetFloat("pexp", 0f));
        Assert.Equal(orbs, Saved("orbs"));
        Assert.Equal(1, Saved("enes"));
        // After death no music plays and the slug count is frozen.
        Assert.Equal(notes, MusicPlays());
        Assert.Equal(slugs, Host.Active<EnemySlug>().Count());
        Assert.InRange(Game.gameover_bar.sizeDelta.x, 1f, 2f * (orbs + 1) * 470f / 28f);
        // The saved kills after a second run are 1 plus that run's own, so the first run is not
        // added twice.
        Do("click restart", "wait 0.1");
        Assert.Equal(0, Runtime.eneKilled);
        Do("click start");
        Die();
        Do("wait 2");
        Assert.Equal(1 + Runtime.eneKilled, Saved("enes"));
    }

    [Fact]
    public void TabShowsTheSkillsOverlayInARun()
    {
        UIManager ui = One<UIManager>();
        // The skills overlay shows only while Tab is held.
        Do("click start", "down Tab");
        Assert.True(ui.skillsPanel.activeSelf);
        Assert.StartsWith("0\n◇◇◇\n", ui.skills.text);
        Do("up Tab");
        Assert.False(ui.skillsPanel.activeSelf);
    }

    [Fact]
    public void ThemePaintsCameraSpritesTextsImagesAndTheSlugTrail()
    {
        // The camera clears to the inverse of the player's sprite colour: a front of (0.2, 0.3,
        // 0.4) gives (0.8, 0.7, 0.6).
        Do("click theme");
        Camera cam = Camera.main;
        Color front = One<PlayerControls>().GetComponent<SpriteRenderer>().color;
        Assert.Equal(CameraClearFlags.SolidColor, cam.clearFlags);
        Assert.Equal(new Color(1f - front.r, 1f - front.g, 1f - front.b), cam.backgroundColor);
        Assert.Equal(front, Game.txt_lvl.color);
        Assert.Equal(front.a - 0.4f, One<UIManager>().skills.color.a, 3);
        Assert.Equal(front, Game.gameover_bar.GetComponent<Image>().color);
        // The prefabs themselves are painted, so objects made from them later take the theme.
        TrailRenderer trail = ((GameObject)Resources.Load("Prefabs/enemy_slug")).GetComponent<TrailRenderer>();
        Assert.Equal(front, trail.startColor);
        Assert.Equal(0f, trail.endColor.a);
        Assert.Equal(0.5f, ((GameObject)Resources.Load("Prefabs/Orb")).GetComponent<SpriteRenderer>().color.a, 3);
    }

    [Fact]
    public void MusicCountsInThenPlaysBarsAndQuickens()
    {
        // After 2.6 seconds only the count-in has played: 8 kicks and no note.
        Do("click start", "wait 2.6");
        MelodyInstruments[] m = Host.Active<MelodyInstruments>().ToArray();
        Assert.Equal(0, m.Sum(i => i.nota.plays));
        Assert.Equal(8, m.Sum(i => i.low_kick.plays + i.high_kick.plays));
        Do("wait 3");
        Assert.InRange(m.Sum(i => i.nota.plays), 8, 9);
        Assert.Contains(m, i => i.nota.plays > 0 && i.nota.pitch != 1f);
        // Thirty calls to Faster leave tempo_unscaled at 0.04, below the 0.0875 set after one
        // level-up.
        for (int i = 0; i < 30; i++)
            Game.soundTrack.Faster();
        Assert.Equal(0.04f, SoundTrack.tempo_unscaled);
    }

    [Fact]
    public void EditedSaveIsRefusedAndTheCorruptedSceneStartsTheGameClean()
    {
        // EditLevel rewrites the plvl line of the save file directly, bypassing SecurePlayerPrefs.
        void EditLevel() => File.WriteAllLines(PlayerPrefs.file, File.ReadAllLines(PlayerPrefs.file).Select(l => l.StartsWith("plvl=") ? "plvl=7" : l));
        PermanentLevelUp();
        EditLevel();
        // The edited save is refused: the run ends back in the game scene at the main menu with
        // the flag cleared and the save reset to level 1 and no orbs.
        string printed = Printed(() => Do("click restart", "wait 1"));
        Assert.Contains("save-data corrupted!", printed);
        Assert.Equal("game", Host.scene);
        Assert.Equal(Runtime.GameStatus.MAIN_MENU, Runtime.gameStatus);
        Assert.False(Corrupted.indeed);
        Assert.Equal(1, Runtime.perma_lvl);
        Assert.Equal(1, Saved("plvl"));
        Assert.Equal(0, Saved("orbs"));
        Assert.False(Corrupted.indeed);
        // Relaunch registers the save keys again as a new process would; a clean save passes.
        Relaunch();
        Assert.Equal("game", Host.scene);
        Assert.False(Corrupted.indeed);
        // A second edit is caught on that fresh start too, and the level is again reset to 1.
        EditLevel();
        Assert.Contains("save-data corrupted!", Printed(() => { Relaunch(); Do("wait 1"); }));
        Assert.Equal(1, Saved("plvl"));
    }

    [Fact]
    public void CorruptedSceneDownloadsAndQuits()
    {
        // The corrupted scene is loaded directly; its download button prints an open line and its
        // quit button sets Host.quit.
        UnityEngine.SceneManagement.SceneManager.LoadScene("corrupted");
        Do("wait 0.1");
        Assert.Contains("open http://manual.example/games/ludumdare40/", Printed(() => Do("click download")));
        Do("click quit");
        Assert.True(Host.quit);
    }
}
