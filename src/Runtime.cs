/*
 * Runs the game scene from one controller whose state is mostly static. Start builds the upgrade
 * catalogue, the object pools and the spawner coroutines, loads saved progress, applies every
 * upgrade to the static combat values and deals the first three cards. Update acts on the static
 * gameStatus, which UI handlers such as StartGame, OpenSettingsPanel and BackToMain set. In GAME,
 * Update holds play until permanent skill points are spent, then starts the spawners. EnemyKilled
 * and OrbTaken add run experience and call LevelUp, which slows time until SelectCard has answered
 * each level gained. On GAME_OVER the run's orbs and kills turn into permanent experience one step
 * per frame, then Save runs once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Runtime : MonoBehaviour {
    public enum Enemy
    {
        slug
    }

    /// <summary>
    /// Start sets this to the scene's instance before Load and the UI writes that reach fields
    /// through it. The static methods depend on it.
    /// </summary>
    public static Runtime runtime;

    /// <summary>
    /// When true, Start picks plain ASCII markers instead of diamond glyphs for the health and
    /// skill bars.
    /// </summary>
    public static bool webgl;

    public enum GameStatus
    {
        MAIN_MENU,
        POWERS_SELECTION,
        GAME,
        GAME_OVER,
        SETTINGS
    }

    /// <summary>
    /// The game-time speed restored after each level-up. It grows by timeScaleIncrementer per
    /// level, capped at timeScaleMax: starting at 1.0 and rising 0.02 per level, it reaches 1.2
    /// after ten levels.
    /// </summary>
    public static float increasingTimeScale;

    public enum UpgradeType
    {
        LIFE,
        ACCURACY,
        ROF,
        SPLIT,
        EXPLODE,
        DMG,
        MAG_RAD,
        PLAYER_SPEED
    }

    public struct Upgrade
    {
        public UpgradeType type;
        public string name;
        public string desc;
    }

    public SoundTrack soundTrack;

    public RectTransform gameover_bar;
    public Text gover_lvl;
    public Text gover_nextlvl;
    public Text gover_stats;
    public Text btn_sound;
    public Text btn_music;

    /// <summary>
    /// WriteSkillString rebuilds this multi-line text: the combined level, then one bar per capped
    /// upgrade, with damage shown as a number.
    /// </summary>
    public static string skillString;

    public static Pool bulletPool;
    public static Pool orbPool;
    public static Pool bombPool;
    public static Pool ene_slugPool;

    public Text txt_lvl;
    public Text txt_nextLvl;

    public Card[] cards;

    private float timeScaleIncrementer, timeScaleMax;
    /// <summary>
    /// Created once in Start and kept, so StopCoroutine in GAME_OVER stops the same enumerators
    /// that StartCoroutine began.
    /// </summary>
    private IEnumerator orbSpawner, slugsSpawner;

    public static Vector2 playerPosition;

    public static float playerSpeed;
    public Text hp_text;
    public static Vector3 explosionRadius;

    public static float exp,      exp_cap,     pgRadius = 0.4f;
    /// <summary>
    /// Permanent experience toward perma_lvl. Only the GAME_OVER tally adds to it, and it is stored
    /// under pexp.
    /// </summary>
    public static float perma_exp, perma_exp_cap;
    private float perma_exp_incrementer;
    private Vector2  gameover_bar_reset;

    /// <summary>
    /// lvl counts level-ups earned this run. orbsTaken and eneKilled count this run only, and the
    /// stat_ totals receive them once at game over.
    /// </summary>
    public static int lvl, perma_lvl,
        player_hp, player_hp_max,
        orbsTaken, stat_orbsCollected,
        eneKilled, stat_eneKilled, lvl_points;

    public static float magnetRadius,
        bullet_dmg, rate_of_fire, bullet_accuracy,
        bullet_prob_explosion, bullet_prob_split;

    private bool upfound;
    private int tmp_randomerUP;
    /// <summary>
    /// Upgrade levels. Each is the saved permanent level plus any levels taken this run; the run
    /// part is also counted in the matching tmp_up_ field.
    /// </summary>
    private int up_hp, up_accuracy, up_rof, up_split, up_explode,
        up_dmg, up_mag_rad, up_player_speed;

    public static GameStatus gameStatus;

    private float gameover_bar_height;
    private float gameover_bar_width_max;
    public static float undashableZoneRadius;

    /// <summary>
    /// One-shot flags: the spawners start once in GAME, stop once in GAME_OVER, and the run is
    /// saved once after the tally.
    /// </summary>
    private bool coroutineStarter;
    private bool coroutineStopper;
    private bool saved;
    /// <summary>
    /// Permanent level-ups already spent on cards. While this is below perma_lvl, cards grant saved
    /// upgrades instead of run upgrades.
    /// </summary>
    private int skillPoints;
    private int counter_gover_orbs;
    private int counter_gover_ene;

    public static float orbWarpDistance, slugWarpDistance;

    GameObject tmp_slug;
    /// <summary>
    /// real_lvl counts level-ups already answered with a card; while lvl stays ahead of it, the
    /// slowdown continues. Save subtracts each tmp_up_ count so run-only upgrades are not
    /// persisted.
    /// </summary>
    private int real_lvl, tmp_up_hp, tmp_up_accuracy, tmp_up_rof, tmp_up_split,
        tmp_up_explode, tmp_up_dmg, tmp_up_mag_rad, tmp_up_player_speed;

    /// <summary>
    /// While true, both spawners skip their turn.
    /// </summary>
    public static bool levelling_up;

    public AudioSource as_pickup, as_hit, as_upgrade, as_lvlup, as_shockwave, as_note;

    Upgrade upgrade_life, upgrade_accuracy, upgrade_rof, upgrade_split, upgrade_explode,
        upgrade_dmg, upgrade_mag_rad, upgrade_player_speed;

    public static char hp_full, hp_empty;
    public static bool first_call = true;

    /// <summary>
    /// Spawn half-extent: orbs appear within ±12 of the player, slugs 12 to 24 units away.
    /// </summary>
    private float spl = 12;

    void Start () {
        if (webgl)
        {
            hp_empty = '0';
            hp_full = '*';
        }
        else { 
            hp_empty = '◇';
            hp_full = '◆';
        }
        // Time.timeScale and the statics persist across scene reloads, so a previous run may have
        // left time at 0.1 or at the level-up speed.
        Time.timeScale = 1;

        increasingTimeScale = 1;
        timeScaleIncrementer = 0.02f;
        timeScaleMax = 1.2f;

        upgrade_life = new Upgrade();
        upgrade_life.type = UpgradeType.LIFE;
        upgrade_life.name = "Extra Life";
        upgrade_life.desc = "Get one more extra life";
        upgrade_accuracy = new Upgrade();
        upgrade_accuracy.type = UpgradeType.ACCURACY;
        upgrade_accuracy.name = "Accuracy";
        upgrade_accuracy.desc = "Improve the precision of your shooting";
        upgrade_rof = new Upgrade();
        upgrade_rof.type = UpgradeType.ROF;
        upgrade_rof.name = "Rate of Fire";
        upgrade_rof.desc = "Increments the rate of fire of your weapon";
        upgrade_split = new Upgrade();
        upgrade_split.type = UpgradeType.SPLIT;
        upgrade_split.name = "Bullet Splitter";
        upgrade_split.desc = "+1% chance of shooting more than one bullet at once (max 6 bullets)";
        upgrade_explode = new Upgrade();
        upgrade_explode.type = UpgradeType.EXPLODE;
        upgrade_explode.name = "Explosive Bullets";
        upgrade_explode.desc = "+1% chance of a bullet exploding when an enemy is hit";
        upgrade_dmg = new Upgrade();
        upgrade_dmg.type = UpgradeType.DMG;
        upgrade_dmg.name = "Heavier Bullets";
        upgrade_dmg.desc = "Your bullets will do more damage";
        upgrade_mag_rad = new Upgrade();
        upgrade_mag_rad.type = UpgradeType.MAG_RAD;
        upgrade_mag_rad.name = "Orb Magnet";
        upgrade_mag_rad.desc = "Increase the radius of your orb magnet";
        upgrade_player_speed = new Upgrade();
        upgrade_player_speed.type = UpgradeType.PLAYER_SPEED;
        upgrade_player_speed.name = "Faster Boots";
        upgrade_player_speed.desc = "Increase your movement speed";

        // Pool capacities are fixed here. The slug spawner only draws while more than 20 slugs
        // remain in its pool.
        bulletPool = new Pool();
        bulletPool.Init("Bullet", 10);
        orbPool = new Pool();
        orbPool.Init("Orb", 40);
        ene_slugPool = new Pool();
        ene_slugPool.Init("enemy_slug", 60);
        bombPool = new Pool();
        bombPool.Init("Bomb", 40);

        orbSpawner = orbSpawnerCoroutine();
        slugsSpawner = slugsSpawnerCoroutine();

        runtime = this;

        orbWarpDistance = 20;
        slugWarpDistance = 30;

        undashableZoneRadius = 5f;

        // Both run level counters start at 1, so lvl > real_lvl means a level-up is still waiting
        // for a card.
        real_lvl = lvl = 1;
        exp = 0;
        exp_cap = CalculateExpCap(lvl);
        runtime.txt_lvl.text = lvl.ToString();
        runtime.txt_nextLvl.text = (lvl + 1).ToString();
        orbsTaken = 0;
        eneKilled = 0;

        perma_exp_incrementer = 2f;

        gameStatus = GameStatus.MAIN_MENU;

        gameover_bar_height = gameover_bar.sizeDelta.y;
        gameover_bar_width_max = 470;

        // first_call is static, so the keys are registered once per process even though ReloadGame
        // runs Start again.
        if (first_call)
        {
            SecurePlayerPrefs.Create(new string[] { "pexp", "plvl", "orbs", "enes",
            "up_hp", "up_accuracy","up_rof","up_split","up_explode",
            "up_dmg","up_mag_rad","up_player_speed",
            "sp",
            "sound", "music"});

            first_call = false;
        }

        // Load needs runtime already set because it writes button labels through it. CheckUpPoints
        // then clamps the loaded levels to their caps before any power is applied.
        Load();
        if (Corrupted.indeed)
            UnityEngine.SceneManagement.SceneManager.LoadScene("corrupted");
        CheckUpPoints();

        perma_exp_cap = CalculateExpCap(perma_lvl);
        
        // LIFE is applied first so that player_hp_max is known. The next line then fills health to
        // that maximum, whatever ApplyPower(LIFE) added.
        ApplyPower(UpgradeType.LIFE);
        player_hp = player_hp_max;
        UpdateHp();
        ApplyPower(UpgradeType.ACCURACY);
        ApplyPower(UpgradeType.ROF);
        ApplyPower(UpgradeType.SPLIT);
        ApplyPower(UpgradeType.EXPLODE);
        ApplyPower(UpgradeType.DMG);
        ApplyPower(UpgradeType.MAG_RAD);
        ApplyPower(UpgradeType.PLAYER_SPEED);

        runtime.GenerateCards();

        WriteSkillString();

        soundTrack.Init();

        explosionRadius = new Vector3(1.8f, 1.8f, 1);
        gameover_bar_reset = new Vector2(0, gameover_bar_height);
    }

    /// <summary>
    /// Fills the three cards with independent draws, so two cards can show the same upgrade.
    /// </summary>
    private void GenerateCards()
    {
        for (int a = 2; a >= 0; a--)
        {
            cards[a].Generate(GetAvaiableUpgrade());
        }
    }

    /// <summary>
    /// Draws until it finds an upgrade below its cap. Life has a 1 in 20 chance per pass and is
    /// redrawn once up_hp is 3. Otherwise a roll of 1 to 10 picks accuracy, rate of fire, split,
    /// explode, magnet or speed on 1, 2, 3, 4, 6 or 7; a capped pick breaks and loops again. Rolls
    /// of 5, 8, 9 and 10 give damage, which has no cap, so any pass that reaches the roll can
    /// return.
    /// </summary>
    private Upgrade GetAvaiableUpgrade()
    {
        while (true)
        {

            tmp_randomerUP = Random.Range(0, 20);
            if (tmp_randomerUP == 0)
            {
                if (up_hp < 3)
                    return upgrade_life;
                continue;
            }
            switch (Random.Range(1, 11))
            {
                case 1:
                    if (up_accuracy < 18)
                        return upgrade_accuracy;
                    break;
                case 2:
                    if (up_rof < 20)
                        return upgrade_rof;
                    break;
                case 3:
                    if (up_split < 30)
                        return upgrade_split;
                    break;
                case 4:
                    if (up_explode < 30)
                        return upgrade_explode;
                    break;
                case 6:
                    if (up_mag_rad < 24)
                        return upgrade_mag_rad;
                    break;
                case 7:
                    if (up_player_speed < 25)
                        return upgrade_player_speed;
                    break;
                default:
                    return upgrade_dmg;
            }
        } 
    }

    /// <summary>
    /// Returns the raw split or explode upgrade level, matching the +1% per level the card texts
    /// state. Any other type gives 0.
    /// </summary>
    public static float GetProbability(UpgradeType u)
    {
        switch (u)
        {
            case UpgradeType.SPLIT:
                return runtime.up_split;
            case UpgradeType.EXPLODE:
                return runtime.up_explode;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Turns an upgrade level into the static value the rest of the game reads, clamped to its
    /// range.
    /// </summary>
    private void ApplyPower(UpgradeType type)
    {
        switch (type)
        {
            case UpgradeType.LIFE:
                // 3 base lives plus up_hp, capped at 6. During a run the upgrade also heals one
                // point.
                player_hp_max = 3 + up_hp;
                if (player_hp_max > 6) player_hp_max = 6;
                if (player_hp < player_hp_max)
                    player_hp += 1;
                UpdateHp();
                break;
            case UpgradeType.ACCURACY:                
                bullet_accuracy = up_accuracy;
                if (bullet_accuracy > 18) bullet_accuracy = 18;
                break;
            case UpgradeType.ROF:
                //from 0.35 to 0.1f,
                rate_of_fire = 0.35f - 0.025f * up_rof;
                // The 0.1 floor is reached at up_rof 10 (0.35 - 0.25).
                if (rate_of_fire < 0.1f) rate_of_fire = 0.1f;
                break;
            case UpgradeType.SPLIT:                
                bullet_prob_split = up_split;
                if (bullet_prob_split > 30) bullet_prob_split = 30;
                break;
            case UpgradeType.EXPLODE:
                bullet_prob_explosion = up_explode;
                if (bullet_prob_explosion > 30) bullet_prob_explosion = 30;
                break;
            case UpgradeType.DMG:
                // No cap here: up_dmg 4 gives 1 + 2 = 3.
                bullet_dmg = 1f + 0.5f * up_dmg;
                break;
            case UpgradeType.MAG_RAD:
                //from 2 to 5
                magnetRadius = 2f + 0.125f * up_mag_rad;
                // up_mag_rad 24, its cap, gives exactly 5.
                if (magnetRadius > 5) magnetRadius = 5;
                break;
            case UpgradeType.PLAYER_SPEED:
                //from 5 to 10
                playerSpeed = 5f + 0.2f * up_player_speed;
                // up_player_speed 25, its cap, gives exactly 10.
                if (playerSpeed > 10) playerSpeed = 10;
                break;

        }
    }

    /// <summary>
    /// Reads saved progress with defaults for a fresh profile: level 1 and one skill point, so
    /// skillPoints equals perma_lvl and no points are pending. Sound and music default to on, and
    /// their button labels are set to match.
    /// </summary>
    private void Load()
    {
        perma_exp = SecurePlayerPrefs.GetFloat("pexp", 0f);
        perma_lvl = SecurePlayerPrefs.GetInt("plvl", 1);
        skillPoints = SecurePlayerPrefs.GetInt("sp", 1);

        stat_orbsCollected = SecurePlayerPrefs.GetInt("orbs", 0);
        stat_eneKilled = SecurePlayerPrefs.GetInt("enes", 0);

        up_hp = SecurePlayerPrefs.GetInt("up_hp", 0);
        up_accuracy = SecurePlayerPrefs.GetInt("up_accuracy", 0);
        up_rof = SecurePlayerPrefs.GetInt("up_rof", 0);
        up_split = SecurePlayerPrefs.GetInt("up_split", 0);
        up_explode = SecurePlayerPrefs.GetInt("up_explode", 0);
        up_dmg = SecurePlayerPrefs.GetInt("up_dmg", 0);
        up_mag_rad = SecurePlayerPrefs.GetInt("up_mag_rad", 0);
        up_player_speed = SecurePlayerPrefs.GetInt("up_player_speed", 0);

        if (SecurePlayerPrefs.GetInt("sound", 1) == 1)
        {
            sound_effects = true;
        }
        else
        {
            sound_effects = false;
        }

        if (SecurePlayerPrefs.GetInt("music", 1) == 1)
        {
            music = true;
        }
        else
        {
            music = false;
        }

        if (sound_effects) runtime.btn_sound.text = "Sound Effects: ON";
        else
            runtime.btn_sound.text = "Sound Effects: OFF";
        if (music) runtime.btn_music.text = "Music: ON";
        else
            runtime.btn_music.text = "Music: OFF";
    }

    /// <summary>
    /// Upgrade levels are written minus the tmp_up_ run counts, so only picks made with skill
    /// points outlast the run. The toggles and LevelUpUpgrade also call this, so it runs during
    /// play too.
    /// </summary>
    private void Save()
    {
        SecurePlayerPrefs.SetFloat("pexp", perma_exp);
        SecurePlayerPrefs.SetInt("plvl", perma_lvl);
        SecurePlayerPrefs.SetInt("sp", skillPoints);
        SecurePlayerPrefs.SetInt("orbs", stat_orbsCollected);
        SecurePlayerPrefs.SetInt("enes", stat_eneKilled);

        SecurePlayerPrefs.SetInt("up_hp", up_hp - tmp_up_hp);
        SecurePlayerPrefs.SetInt("up_accuracy", up_accuracy - tmp_up_accuracy);
        SecurePlayerPrefs.SetInt("up_rof", up_rof - tmp_up_rof);
        SecurePlayerPrefs.SetInt("up_split", up_split - tmp_up_split);
        SecurePlayerPrefs.SetInt("up_explode", up_explode - tmp_up_explode);
        SecurePlayerPrefs.SetInt("up_dmg", up_dmg - tmp_up_dmg);
        SecurePlayerPrefs.SetInt("up_mag_rad", up_mag_rad - tmp_up_mag_rad);
        SecurePlayerPrefs.SetInt("up_player_speed", up_player_speed - tmp_up_player_speed);

        if (sound_effects) { SecurePlayerPrefs.SetInt("sound", 1); }
        else { SecurePlayerPrefs.SetInt("sound", 0); }

        if (music) { SecurePlayerPrefs.SetInt("music", 1); }
        else { SecurePlayerPrefs.SetInt("music", 0); }
    }

    public void ResetSkills()
    {
        // Clears the saved upgrade levels but keeps permanent experience, level and stats. The
        // reload runs Start, which loads the cleared values.
        SecurePlayerPrefs.SetInt("up_hp", 0);
        SecurePlayerPrefs.SetInt("up_accuracy", 0);
        SecurePlayerPrefs.SetInt("up_rof", 0);
        SecurePlayerPrefs.SetInt("up_split", 0);
        SecurePlayerPrefs.SetInt("up_explode", 0);
        SecurePlayerPrefs.SetInt("up_dmg", 0);
        SecurePlayerPrefs.SetInt("up_mag_rad", 0);
        SecurePlayerPrefs.SetInt("up_player_speed", 0);
        // Back to the starting point, so every earned point is pending again and the GAME branch of
        // Update asks for it before the run starts.
        skillPoints = 1;
        SecurePlayerPrefs.SetInt("sp", skillPoints);
        ReloadGame();
    }

    /// <summary>
    /// Clears every saved progress key except the sound and music settings, then reloads the scene.
    /// </summary>
    public void ResetEverything()
    {        
        SecurePlayerPrefs.SetFloat("pexp", 0f);
        SecurePlayerPrefs.SetInt("plvl", 1);
        SecurePlayerPrefs.SetInt("sp", 1);
        SecurePlayerPrefs.SetInt("orbs", 0);
        SecurePlayerPrefs.SetInt("enes", 0);

        SecurePlayerPrefs.SetInt("up_hp", 0);
        SecurePlayerPrefs.SetInt("up_accuracy", 0);
        SecurePlayerPrefs.SetInt("up_rof", 0);
        SecurePlayerPrefs.SetInt("up_split", 0);
        SecurePlayerPrefs.SetInt("up_explode", 0);
        SecurePlayerPrefs.SetInt("up_dmg", 0);
        SecurePlayerPrefs.SetInt("up_mag_rad", 0);
        SecurePlayerPrefs.SetInt("up_player_speed", 0);

        skillPoints = 1;
        SecurePlayerPrefs.SetInt("sp", skillPoints);
        ReloadGame();
    }

    public static bool sound_effects;
    public static bool music;
    /// <summary>
    /// Flips the setting, updates its button label and saves at once.
    /// </summary>
    public void ToggleSoundEffects()
    {
        sound_effects = !sound_effects;
        if (sound_effects) runtime.btn_sound.text = "Sound Effects: ON";
        else
            runtime.btn_sound.text = "Sound Effects: OFF";
        Save();
    }
    public void ToggleMusic()
    {
        music = !music;
        if (music) runtime.btn_music.text = "Music: ON";
        else
            runtime.btn_music.text = "Music: OFF";
        Save();
    }

    // Update is called once per frame
    void Update() {

        // Escape or Backspace quits from the main menu and returns to the menu from settings.
        if (gameStatus == GameStatus.MAIN_MENU)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace))
            {                
                Application.Quit();
            }
        }
        else {
            if (gameStatus == GameStatus.POWERS_SELECTION)
            {

            }
            else {
                if (gameStatus == GameStatus.SETTINGS)
                {
                    if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace))
                    {
                        gameStatus = GameStatus.MAIN_MENU;
                    }
                }
                else {
                    if (gameStatus == GameStatus.GAME)
                    {
                        // Runs every frame until the spawners start. While permanent level-ups
                        // remain unspent, levelling_up keeps the card screen up; once skillPoints
                        // catches up, the spawners and music start once.
                        if (!coroutineStarter)
                        {
                            if (skillPoints < perma_lvl) { levelling_up = true;  }
                            else {
                                levelling_up = false;
                                coroutineStarter = true;
                                StartCoroutine(orbSpawner);
                                StartCoroutine(slugsSpawner);
                                if (music)
                                soundTrack.Play();
                            }
                        }
                    } else
                    {
                        if (gameStatus == GameStatus.GAME_OVER)
                        {
                            if (!coroutineStopper)
                            {
                                // The first GAME_OVER frame stops the spawners and music and
                                // restores the last level-up speed, replacing any 0.1 slowdown
                                // LevelUp left.
                                StopCoroutine(orbSpawner);
                                StopCoroutine(slugsSpawner);
                                if (music)
                                    soundTrack.Stop();
                                coroutineStopper = true;
                                Time.timeScale = increasingTimeScale;
                            }

                            // Tallies at most one orb and one kill per frame, each worth
                            // perma_exp_incrementer (2). At permanent level 1 the cap is 28, so
                            // the 15th item lifts perma_exp from 28 to 30. That passes the cap and
                            // leaves 2 toward level 2's cap of about 39.1.
                            if (counter_gover_orbs < orbsTaken || counter_gover_ene < eneKilled)
                            {
                                if (counter_gover_orbs < orbsTaken)
                                {
                                    counter_gover_orbs++;
                                    perma_exp += perma_exp_incrementer;
                                    if (perma_exp > perma_exp_cap)
                                    {
                                        perma_lvl++;
                                        perma_exp -= perma_exp_cap;
                                        perma_exp_cap = CalculateExpCap(perma_lvl);
                                        // Snaps the bar back to zero width before the Lerp below
                                        // grows it again for the new level.
                                        gameover_bar.sizeDelta = gameover_bar_reset;
                                    }
                                }

                                if (counter_gover_ene < eneKilled)
                                {
                                    counter_gover_ene++;
                                    perma_exp += perma_exp_incrementer;
                                    if (perma_exp > perma_exp_cap)
                                    {
                                        perma_lvl++;
                                        perma_exp -= perma_exp_cap;
                                        perma_exp_cap = CalculateExpCap(perma_lvl);
                                        gameover_bar.sizeDelta = gameover_bar_reset;
                                    }
                                }

                                gover_stats.text = counter_gover_orbs + " orbs collected\n" + counter_gover_ene + " enemies defeated";

                                gover_lvl.text = perma_lvl.ToString();
                                gover_nextlvl.text = (perma_lvl + 1).ToString();

                                // The target width is perma_exp / perma_exp_cap of the 470
                                // maximum, eased toward at a rate of 12 per second.
                                gameover_bar.sizeDelta = Vector2.Lerp(gameover_bar.sizeDelta, new Vector2(perma_exp * gameover_bar_width_max / perma_exp_cap
                                    , gameover_bar_height), Time.deltaTime * 12f);                              

                            }
                            else
                            {
                                // Once both counters catch up, the run totals are added to the
                                // lifetime stats and saved a single time.
                                if (!saved)
                                {
                                    saved = true;
                                    stat_eneKilled += eneKilled;
                                    stat_orbsCollected += orbsTaken;
                                    Save();
                                }

                            }
                        }
                    }
                }
            }
            
                            
        }

    }

    /// <summary>
    /// Every 0.2 s of scaled time, places one pooled orb at a random point in a 24-by-24 square
    /// centred on the player. It skips while levelling up or when the pool is empty. At timeScale
    /// 0.1 that interval is 2 real seconds.
    /// </summary>
    IEnumerator orbSpawnerCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            if (!levelling_up && orbPool.objects.Count > 0)
                orbPool.Get().transform.position = new Vector2(Random.Range(-spl, spl), Random.Range(-spl, spl))
                    + playerPosition;
        }
    }

    /// <summary>
    /// Every 0.2 s of scaled time, while more than 20 slugs remain pooled, places one on a random
    /// side of the player. One axis is 12 to 24 units out and the other is within ±12. The slug is
    /// initialised at level real_lvl + perma_lvl - 2, which is 0 on a fresh profile's first level.
    /// </summary>
    IEnumerator slugsSpawnerCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            if (!levelling_up && ene_slugPool.objects.Count > 20)
            {
                tmp_slug = ene_slugPool.Get();
                if (Random.Range(0, 2) == 0)
                {
                    if (Random.Range(0, 2) == 0)
                        tmp_slug.transform.position = new Vector2(
                            spl + Random.Range(0, spl), Random.Range(-spl, spl)) +
                            playerPosition;
                    else
                        tmp_slug.transform.position = new Vector2(
                            -spl - Random.Range(0, spl), Random.Range(-spl, spl)) +
                            playerPosition;
                }
                else
                {
                    if (Random.Range(0, 2) == 0)
                        tmp_slug.transform.position = new Vector2(
                            Random.Range(-spl, spl), +spl + Random.Range(0f, spl)) +
                            playerPosition;
                    else
                    tmp_slug.transform.position = new Vector2(
                        Random.Range(-spl, spl), -spl - Random.Range(0f, spl)) +
                        playerPosition;
                }

                tmp_slug.GetComponent<EnemySlug>().Init(
                    real_lvl + perma_lvl - 2
                    );
            }
        }
    }

    /// <summary>
    /// Kills during a player shockwave are not counted and give half experience (1.5 instead of 3).
    /// Experience is added only in GAME, and a total above exp_cap triggers LevelUp.
    /// </summary>
    public static void EnemyKilled(Enemy e)
    {
        if (!PlayerControls.shockWaveing)
            eneKilled++;
        switch (e) {
            case Enemy.slug:
                if (gameStatus == GameStatus.GAME)
                { if (!PlayerControls.shockWaveing) exp += 3; else exp += 1.5f; }

                break;
        }
        
        if (exp > exp_cap)
        {
            LevelUp();
        }
    }

    /// <summary>
    /// Orbs follow the same pattern: 1 experience, or 0.5 during a shockwave, and they count toward
    /// orbsTaken only outside a shockwave.
    /// </summary>
    public static void OrbTaken()
    {
        if (sound_effects)
            runtime.as_pickup.Play();

        if (gameStatus == GameStatus.GAME)
        { if (!PlayerControls.shockWaveing) exp += 1; else exp += 0.5f; }

        if (exp > exp_cap)
        {
            LevelUp();
        }

        if (!PlayerControls.shockWaveing)
            orbsTaken++;
    }

    /// <summary>
    /// In GAME, this makes the player invulnerable, pauses spawning, carries excess experience into
    /// the next level and raises the saved time scale. Time is slowed to 0.1 in any state;
    /// SelectCard or the GAME_OVER step restores it.
    /// </summary>
    private static void LevelUp()
    {        
        
        if (gameStatus == GameStatus.GAME)
        {
            if (sound_effects)
            runtime.as_lvlup.Play();

            PlayerControls.vulnerable = false;
            levelling_up = true;
            exp -= exp_cap;
            lvl++;
            runtime.txt_lvl.text = lvl.ToString();
            runtime.txt_nextLvl.text = (lvl + 1).ToString();
            exp_cap = CalculateExpCap(lvl);
            increasingTimeScale += runtime.timeScaleIncrementer;
            if (increasingTimeScale > runtime.timeScaleMax) increasingTimeScale = runtime.timeScaleMax;
            runtime.soundTrack.Faster();
        }
        Time.timeScale = 0.1f;
    }

    /// <summary>
    /// 28 + 16·ln(level): level 1 needs 28, level 2 about 39.1, level 3 about 45.6, so each step
    /// grows less than the last.
    /// </summary>
    private static float CalculateExpCap(float l)
    {
        return (28 + 16 * Mathf.Log(l));
    }
        

    /// <summary>
    /// Cards serve two modes. While skillPoints &lt; perma_lvl, the pick is a permanent upgrade and
    /// is saved. Otherwise it answers one run level-up: real_lvl advances, and time resumes only
    /// when real_lvl reaches lvl, with vulnerability returning two real seconds later. Several
    /// queued level-ups therefore need several picks.
    /// </summary>
    public void SelectCard(int c)
    {
        if (sound_effects)
            runtime.as_upgrade.Play();

        if (skillPoints < perma_lvl)
        {
            skillPoints++;
            LevelUpUpgrade(cards[c].upgrade.type);
            ApplyPower(cards[c].upgrade.type);
            CheckUpPoints();
            WriteSkillString();
        }
        else
        {
            real_lvl++;
            if (lvl > real_lvl) { }
            else {
                Time.timeScale = increasingTimeScale;
                levelling_up = false;
                StartCoroutine(Revulnerate());
            }

            LevelUpUpgradeIngame(cards[c].upgrade.type);
            ApplyPower(cards[c].upgrade.type);
            CheckUpPoints();
            WriteSkillString();
        }

        GenerateCards();
    }

    /// <summary>
    /// Raises an upgrade permanently and saves at once. The tmp_up_ counts are left alone, so Save
    /// keeps the new level.
    /// </summary>
    private void LevelUpUpgrade(UpgradeType t)
    {
        switch (t)
        {
            case UpgradeType.LIFE:
                up_hp++;
                break;
            case UpgradeType.ACCURACY:
                up_accuracy++;
                break;
            case UpgradeType.ROF:
                up_rof++;
                break;
            case UpgradeType.SPLIT:
                up_split++;
                break;
            case UpgradeType.EXPLODE:
                up_explode++;
                break;
            case UpgradeType.DMG:
                up_dmg++;
                break;
            case UpgradeType.MAG_RAD:
                up_mag_rad++;
                break;
            case UpgradeType.PLAYER_SPEED:
                up_player_speed++;
                break;
        }
        Save();
    }

    /// <summary>
    /// Raises an upgrade for this run only. The matching tmp_up_ count grows too, so Save subtracts
    /// it back out.
    /// </summary>
    private void LevelUpUpgradeIngame(UpgradeType t)
    {
        switch (t)
        {
            case UpgradeType.LIFE:
                up_hp++;
                tmp_up_hp++;
                break;
            case UpgradeType.ACCURACY:
                up_accuracy++;
                tmp_up_accuracy++;
                break;
            case UpgradeType.ROF:
                up_rof++;
                tmp_up_rof++;
                break;
            case UpgradeType.SPLIT:
                up_split++;
                tmp_up_split++;
                break;
            case UpgradeType.EXPLODE:
                up_explode++;
                tmp_up_explode++;
                break;
            case UpgradeType.DMG:
                up_dmg++;
                tmp_up_dmg++;
                break;
            case UpgradeType.MAG_RAD:
                up_mag_rad++;
                tmp_up_mag_rad++;
                break;
            case UpgradeType.PLAYER_SPEED:
                up_player_speed++;
                tmp_up_player_speed++;
                break;
        }
        
    }   

    /// <summary>
    /// Waits in real time because timeScale may still be low, then restores vulnerability.
    /// </summary>
    public static IEnumerator Revulnerate()
    {
        yield return new WaitForSecondsRealtime(2f);
        PlayerControls.vulnerable = true;
    }

    /// <summary>
    /// Rebuilds the health text with one full marker per point and one empty marker per missing
    /// point; hp 2 of max 4 gives two full, then two empty.
    /// </summary>
    public void UpdateHp()
    {
        hp_text.text = string.Empty;
        for (int a = player_hp; a > 0; a--)
        {
            hp_text.text += hp_full;
        }
        for (int a = player_hp_max - player_hp; a > 0; a--)
        {
            hp_text.text += hp_empty;
        }
    }    
    /// <summary>
    /// Only switches state; Update's GAME branch starts the run.
    /// </summary>
    public void StartGame()
    {
        gameStatus = GameStatus.GAME;
    }

    /// <summary>
    /// Reloading the scene runs Start again, which rebuilds the pools and state from storage.
    /// </summary>
    public void ReloadGame()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("game");
    }

    public void openGameManual()
    {
        Application.OpenURL("http://manual.example/games/ludumdare40/game_manual/");
    }

    /// <summary>
    /// Clamps upgrade levels to the caps GetAvaiableUpgrade checks; up_dmg is left uncapped.
    /// </summary>
    private void CheckUpPoints()
    {
        if (up_hp > 3) up_hp = 3;
        if (up_accuracy > 18) up_accuracy = 18;
        if (up_rof > 20) up_rof = 20;
        if (up_split > 30) up_split = 30;
        if (up_explode > 30) up_explode = 30;        
        if (up_mag_rad > 24) up_mag_rad = 24;
        if (up_player_speed > 25) up_player_speed = 25;
    }

    /// <summary>
    /// The first line is the combined level real_lvl + perma_lvl - 2. Each later line is a bar:
    /// full markers for the level, then empty markers for the rest of its cap (life 3, accuracy 18,
    /// rate of fire 20, split 30, explode 30, magnet 24, speed 25). Damage is written as a number
    /// instead.
    /// </summary>
    private void WriteSkillString()
    {
        skillString = string.Empty;
        skillString += (real_lvl + perma_lvl - 2);
        skillString += "\n";
        for (int a = up_hp; a > 0; a--)
        {
            skillString += hp_full;
        }
        for (int a = 3-up_hp; a > 0; a--)
        {
            skillString += hp_empty;
        }
        skillString += "\n";
        for (int a = up_accuracy; a > 0; a--)
        {
            skillString += hp_full;
        }
        for (int a = 18 - up_accuracy; a > 0; a--)
        {
            skillString += hp_empty;
        }
        skillString += "\n";
        for (int a = up_rof; a > 0; a--)
        {
            skillString += hp_full;
        }
        for (int a = 20 - up_rof; a > 0; a--)
        {
            skillString += hp_empty;
        }
        skillString += "\n";
        for (int a = up_split; a > 0; a--)
        {
            skillString += hp_full;
        }
        for (int a = 30 - up_split; a > 0; a--)
        {
            skillString += hp_empty;
        }
        skillString += "\n";
        for (int a = up_explode; a > 0; a--)
        {
            skillString += hp_full;
        }
        for (int a = 30 - up_explode; a > 0; a--)
        {
            skillString += hp_empty;
        }
        skillString += "\n";
        skillString += up_dmg;        
        skillString += "\n";
        for (int a = up_mag_rad; a > 0; a--)
        {
            skillString += hp_full;
        }
        for (int a = 24 - up_mag_rad; a > 0; a--)
        {
            skillString += hp_empty;
        }
        skillString += "\n";
        for (int a = up_player_speed; a > 0; a--)
        {
            skillString += hp_full;
        }
        for (int a = 25 - up_player_speed; a > 0; a--)
        {
            skillString += hp_empty;
        }
    }

    public void OpenSettingsPanel()
    {
        gameStatus = GameStatus.SETTINGS;
    }

    public void BackToMain()
    {
        gameStatus = GameStatus.MAIN_MENU;
    }

}
