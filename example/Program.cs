// The host's part of the Unity engine's stand-in: registers the scenes and prefabs that src/ builds,
// loads "game", runs the frames and takes typed commands, one a line, printing what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Prefabs must be registered before any scene is built, because Scenes.Game fetches the
    /// bullet, orb and slug prefabs through Resources.Load, which only finds paths already in
    /// Host.prefabs.
    /// </summary>
    public static void Register()
    {
        Host.RegisterPrefab("Prefabs/Bullet", Scenes.BulletPrefab());
        Host.RegisterPrefab("Prefabs/Orb", Scenes.OrbPrefab());
        Host.RegisterPrefab("Prefabs/enemy_slug", Scenes.SlugPrefab());
        Host.RegisterPrefab("Prefabs/Bomb", Scenes.BombPrefab());
        Host.RegisterPrefab("Prefabs/MelodyInstruments", Scenes.MelodyInstrumentsPrefab());
        Host.RegisterScene("game", Scenes.Game);
        Host.RegisterScene("corrupted", Scenes.Corrupted);
    }

    // click NAME, down KEY, up KEY and mouse X Y run one frame after them; wait S runs S seconds.
    public static void Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        if (w[0] == "wait")
        {
            // Run turns seconds into whole frames by rounding seconds / Step. For example, "wait
            // 1" runs 60 frames, "wait 0.5" runs 30, and "wait 0.005" rounds to 0 and runs none.
            Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
            return;
        }
        if (w[0] == "click")
        {
            // Buttons are found by object name, so only names without spaces can be clicked. A
            // missing object gives null through ?. and takes the else branch.
            Button button = GameObject.Find(w[1])?.GetComponent<Button>();
            if (button)
                button.onClick.Invoke();
            else
                Console.WriteLine("no button " + w[1]);
        }
        else if (w[0] == "down" || w[0] == "up")
            Host.SetKey(Enum.Parse<KeyCode>(w[1]), w[0] == "down");
        else if (w[0] == "mouse")
            Host.SetMouse(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
        else
        {
            // Unknown commands return before Host.Frame, so no game time passes.
            Console.WriteLine("commands: click NAME, down KEY, up KEY, mouse X Y, wait S");
            return;
        }
        Host.Frame();
    }

    public static void Main(string[] args)
    {
        PlayerPrefs.file = args.Length > 0 ? args[0] : "playerprefs.txt";
        Register();
        SceneManager.LoadScene("game");
        // Frame applies a requested scene load only at its end and calls Start at the beginning of
        // the next frame, so two frames pass before the first screen is printed.
        Host.Frame();
        Host.Frame();
        Console.WriteLine(Screen());
        string line;
        // The loop ends on Application.Quit, which sets Host.quit, or when ReadLine gives null at
        // the end of input; after a quit no screen is printed.
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
            if (!Host.quit)
                Console.WriteLine(Screen());
        }
    }

    // A panel is on screen when its centre, measured from the middle of the screen, lies inside the
    // 800 x 600 pixels.
    public static bool OnScreen(RectTransform panel)
    {
        // For example, the title at (0, -30) counts as shown, while the settings panel at x -1600
        // does not. The bounds are strict, so a centre at x = 400 is off screen.
        return Math.Abs(panel.localPosition.x) < 400 && Math.Abs(panel.localPosition.y) < 300;
    }

    static string Screen()
    {
        List<string> s = new List<string> { "t=" + Time.unscaledTime.ToString("F2"), "scene=" + Host.scene };
        // Game fields are printed only while a Runtime is active.
        Runtime runtime = Host.Active<Runtime>().FirstOrDefault();
        if (runtime)
        {
            UIManager ui = Host.Active<UIManager>().First();
            RectTransform[] panels = { ui.titlescreenPanel, ui.settingsPanel, ui.cardsPanel, ui.expPanel, ui.gameoverPanel };
            PlayerControls player = Host.Active<PlayerControls>().First();
            s.Add("status=" + Runtime.gameStatus);
            s.Add("panels=" + string.Join(",", panels.Where(OnScreen).Select(p => p.gameObject.name)));
            s.Add("lvl=" + runtime.txt_lvl.text + " next=" + runtime.txt_nextLvl.text + " hp=" + runtime.hp_text.text);
            s.Add("exp=" + Runtime.exp.ToString("F1") + "/" + Runtime.exp_cap.ToString("F1") + " player=" + player.transform.position);
            s.Add("slugs=" + Host.Active<EnemySlug>().Count() + " orbs=" + Host.Active<Orb>().Count() + " bullets=" + Host.Active<Bullet>().Count() + " bombs=" + Host.Active<Bomb>().Count());
            s.Add("kills=" + Runtime.eneKilled + " taken=" + Runtime.orbsTaken + " timeScale=" + Time.timeScale.ToString("F2") + " levelling_up=" + Runtime.levelling_up);
            s.Add("cards=\"" + string.Join("|", runtime.cards.Select(c => c.title.text)) + "\"");
            s.Add("gameover=\"" + runtime.gover_lvl.text + "|" + runtime.gover_nextlvl.text + "|" + runtime.gover_stats.text.Replace("\n", "/") + "\"");
            s.Add("sound=\"" + runtime.btn_sound.text + "\" music=\"" + runtime.btn_music.text + "\"");
            if (ui.skillsPanel.activeSelf)
                s.Add("skills=\"" + ui.skills.text.Replace("\n", "/") + "\"");
            // Each figure is AudioSource.plays, the count of Play calls; shot is the player's own
            // source.
            AudioSource[] sfx = { runtime.as_pickup, runtime.as_hit, runtime.as_upgrade, runtime.as_lvlup, runtime.as_shockwave, player.GetComponent<AudioSource>() };
            s.Add("sfx(pickup,hit,upgrade,lvlup,shockwave,shot)=" + string.Join(",", sfx.Select(a => a.plays)));
            MelodyInstruments[] m = Host.Active<MelodyInstruments>().ToArray();
            // Notes and kicks are summed over every active MelodyInstruments object, each with its
            // own three sources.
            s.Add("notes=" + m.Sum(i => i.nota.plays) + " kicks=" + m.Sum(i => i.low_kick.plays + i.high_kick.plays) + " tempo=" + SoundTrack.tempo_unscaled.ToString("F4"));
            s.Add("background=" + Camera.main.backgroundColor);
        }
        return string.Join(" ", s);
    }
}
