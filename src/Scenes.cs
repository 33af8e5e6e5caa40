/*
 * Builds the two scenes and five prefabs in code. Game creates the camera, player, Runtime,
 * UIManager, experience bar and ColorManager, and wires their fields, buttons and labels;
 * Corrupted holds one script and its two buttons. The Label, Press and Panel helpers make named UI
 * objects. Each Label made during Game joins the shared texts list, which Game resets first and
 * hands to ColorManager at the end. Game reads prefabs through Resources.Load, so they must be
 * registered before it runs, and several of its arrays point at the prefab objects themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the editor would hold: the "game" and "corrupted" scenes and the prefabs under
/// Resources/Prefabs, built with the Unity API. Art is a blank placeholder: sprites have no image.
/// </summary>
public static class Scenes {

    /// <summary>
    /// Set afresh at the start of each Game build, so a reloaded scene gives ColorManager only its
    /// own labels; Label must not run before Game has set it.
    /// </summary>
    private static List<Text> texts;

    public static void Game( ) {

        texts = new List<Text>( );

        Camera cam = new GameObject( "Main Camera", typeof( Camera ) ).GetComponent<Camera>( );
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3( 0f, 0f, -10f );

        GameObject player = new GameObject( "player", typeof( SpriteRenderer ), typeof( AudioSource ), typeof( CircleCollider2D ) );
        player.GetComponent<CircleCollider2D>( ).radius = 0.4f;
        PlayerControls controls = player.AddComponent<PlayerControls>( );
        controls.shockWave = new GameObject( "shockwave", typeof( SpriteRenderer ) ).transform;
        controls.shockWave.localScale = new Vector3( 0f, 0f, 1f );
        controls.shield = new GameObject( "shield" ).AddComponent<SpriteRenderer>( );
        controls.hp_text = Label( "hp" );
        cam.gameObject.AddComponent<SmoothCamera2D>( ).target = player.transform;

        Runtime runtime = new GameObject( "runtime" ).AddComponent<Runtime>( );
        runtime.soundTrack = new GameObject( "soundtrack" ).AddComponent<SoundTrack>( );
        runtime.as_pickup = runtime.gameObject.AddComponent<AudioSource>( );
        runtime.as_hit = runtime.gameObject.AddComponent<AudioSource>( );
        runtime.as_upgrade = runtime.gameObject.AddComponent<AudioSource>( );
        runtime.as_lvlup = runtime.gameObject.AddComponent<AudioSource>( );
        runtime.as_shockwave = runtime.gameObject.AddComponent<AudioSource>( );
        runtime.as_note = runtime.gameObject.AddComponent<AudioSource>( );
        runtime.hp_text = controls.hp_text;
        runtime.txt_lvl = Label( "lvl" );
        runtime.txt_nextLvl = Label( "nextlvl" );
        runtime.gover_lvl = Label( "gover_lvl" );
        runtime.gover_nextlvl = Label( "gover_nextlvl" );
        runtime.gover_stats = Label( "gover_stats" );
        runtime.gameover_bar = Panel( "gameover_bar", 0f, 0f );
        runtime.gameover_bar.sizeDelta = new Vector2( 0f, 30f );

        runtime.cards = new Card[ 3 ];
        for ( int i = 0; i < 3; i ++ ) {

            // c copies i on each pass, so each card's lambda keeps its own index: card0 calls
            // SelectCard(0) and card2 calls SelectCard(2). Capturing i itself would give every
            // card the value 3 left after the loop.
            int c = i;
            // The Card component sits on the button object, so clicking card0 to card2 selects the
            // matching entry of runtime.cards; the title and desc labels are separate objects.
            runtime.cards[ i ] = Press( "card" + i, ( ) => runtime.SelectCard( c ) ).AddComponent<Card>( );
            runtime.cards[ i ].title = Label( "card" + i + " title" );
            runtime.cards[ i ].desc = Label( "card" + i + " desc" );
        }

        runtime.btn_sound = Label( "sound label" );
        Press( "sound", runtime.ToggleSoundEffects );
        runtime.btn_music = Label( "music label" );
        Press( "music", runtime.ToggleMusic );
        Press( "start", runtime.StartGame );
        Press( "settings", runtime.OpenSettingsPanel );
        Press( "back", runtime.BackToMain );
        Press( "resetskills", runtime.ResetSkills );
        Press( "reseteverything", runtime.ResetEverything );
        Press( "manual", runtime.openGameManual );
        Press( "restart", runtime.ReloadGame );

        // Every panel starts where UIManager parks it, but the title, which the game opens on.
        UIManager ui = new GameObject( "ui" ).AddComponent<UIManager>( );
        // By Program.OnScreen, only the title is inside the 800 x 600 screen here: cards and
        // gameover sit at y -600, exp at y 460 and settings at x -1600.
        ui.titlescreenPanel = Panel( "title", 0f, -30f );
        ui.cardsPanel = Panel( "cards", 0f, -600f );
        ui.gameoverPanel = Panel( "gameover", 0f, -600f );
        ui.expPanel = Panel( "exp", 0f, 460f );
        ui.settingsPanel = Panel( "settings", -1600f, -30f );
        ui.skills = Label( "skills", "skill" );
        ui.skillsPanel = ui.skills.gameObject;
        ui.skillsPanel.SetActive( false );

        RectTransform expBar = Panel( "expbar", 0f, 280f );
        expBar.sizeDelta = new Vector2( 0f, 10f );
        // The bar starts at width 0 and height 10, inside the screen at y 280, and ExpBar is given
        // 470 as its greatest width.
        expBar.gameObject.AddComponent<ExpBar>( ).width_max = 470f;

        ColorManager colors = new GameObject( "colors" ).AddComponent<ColorManager>( );
        colors.cam = cam;
        // Three of these renderers belong to the registered prefabs themselves, not to copies.
        // Because Host.Clone copies every field, a colour set on a prefab carries into each
        // bullet, orb or slug cloned from it afterwards.
        colors.sr_front = new SpriteRenderer[ ] { player.GetComponent<SpriteRenderer>( ), Prefab( "Bullet" ).GetComponent<SpriteRenderer>( ),
            Prefab( "Orb" ).GetComponent<SpriteRenderer>( ), Prefab( "enemy_slug" ).GetComponent<SpriteRenderer>( ) };
        colors.sr_back = new SpriteRenderer[ 0 ];
        colors.text_front = texts.ToArray( );
        colors.text_back = new Text[ 0 ];
        colors.raw_front = colors.raw_back = new RawImage[ 0 ];
        colors.img_front = new Image[ ] { expBar.GetComponent<Image>( ), runtime.gameover_bar.GetComponent<Image>( ) };
        colors.img_back = new Image[ ] { ui.titlescreenPanel.GetComponent<Image>( ), ui.cardsPanel.GetComponent<Image>( ),
            ui.gameoverPanel.GetComponent<Image>( ), ui.expPanel.GetComponent<Image>( ), ui.settingsPanel.GetComponent<Image>( ) };
        colors.codaSlug = Prefab( "enemy_slug" ).GetComponent<TrailRenderer>( );
        Press( "theme", colors.RandomTheme );
    }//* GAME

    public static void Corrupted( ) {

        // This scene has no Runtime, so Program prints only the time and the scene name here.
        Corrupted corrupted = new GameObject( "corrupted" ).AddComponent<Corrupted>( );
        Press( "quit", corrupted.Quit );
        Press( "download", corrupted.DownloadGame );
    }//* CORRUPTED

    public static GameObject BulletPrefab( ) {

        GameObject bullet = new GameObject( "Bullet", typeof( Bullet ), typeof( SpriteRenderer ), typeof( CircleCollider2D ) );
        // The radius is 0.1, against 0.4 for the player and the slug. At scale 1, a bullet
        // therefore touches a slug only when their centres are under 0.1 + 0.4 = 0.5 apart.
        bullet.GetComponent<CircleCollider2D>( ).radius = 0.1f;
        return bullet;
    }//* BULLET

    public static GameObject OrbPrefab( ) {

        GameObject orb = new GameObject( "Orb", typeof( Orb ), typeof( SpriteRenderer ) );
        // Orbs have no CircleCollider2D, so Host's trigger pass never sends them OnTriggerEnter2D.
        orb.tag = "orb";
        return orb;
    }//* ORB

    public static GameObject SlugPrefab( ) {

        GameObject slug = new GameObject( "enemy_slug", typeof( SpriteRenderer ), typeof( TrailRenderer ), typeof( CircleCollider2D ) );
        slug.tag = "slug";
        slug.GetComponent<CircleCollider2D>( ).radius = 0.4f;
        // tr points at the slug's own trail; Host.Clone maps this reference to the copy's trail
        // rather than to the prefab's.
        slug.AddComponent<EnemySlug>( ).tr = slug.GetComponent<TrailRenderer>( );
        return slug;
    }//* SLUG

    public static GameObject BombPrefab( ) {

        GameObject bomb = new GameObject( "Bomb", typeof( CircleCollider2D ) );
        Bomb b = bomb.AddComponent<Bomb>( );
        // sr and sw are two separate SpriteRenderers on one object; Host.Clone maps each by
        // identity, so every copy keeps them apart.
        b.sr = bomb.AddComponent<SpriteRenderer>( );
        b.sw = bomb.AddComponent<SpriteRenderer>( );
        return bomb;
    }//* BOMB

    public static GameObject MelodyInstrumentsPrefab( ) {

        GameObject instruments = new GameObject( "MelodyInstruments" );
        MelodyInstruments m = instruments.AddComponent<MelodyInstruments>( );
        m.low_kick = instruments.AddComponent<AudioSource>( );
        m.high_kick = instruments.AddComponent<AudioSource>( );
        m.nota = instruments.AddComponent<AudioSource>( );
        return instruments;
    }//* MELODY INSTRUMENTS

    private static GameObject Prefab( string name ) {

        return ( GameObject ) Resources.Load( "Prefabs/" + name );
    }//* PREFAB

    private static Text Label( string name, string tag = "Untagged" ) {

        Text text = new GameObject( name, typeof( RectTransform ), typeof( Text ) ).GetComponent<Text>( );
        text.tag = tag;
        texts.Add( text );
        return text;
    }//* LABEL

    private static GameObject Press( string name, UnityAction call ) {

        GameObject button = new GameObject( name, typeof( RectTransform ), typeof( Button ) );
        button.GetComponent<Button>( ).onClick.AddListener( call );
        return button;
    }//* PRESS

    private static RectTransform Panel( string name, float x, float y ) {

        RectTransform panel = ( RectTransform ) new GameObject( name, typeof( RectTransform ), typeof( Image ) ).transform;
        panel.localPosition = new Vector2( x, y );
        return panel;
    }//* PANEL
}//* CLASS
