/*
 * Runs the player during GameStatus.GAME: WASD movement, facing the mouse, and firing pooled
 * bullets at Runtime.rate_of_fire, sometimes split into a fan. It writes Runtime.playerPosition,
 * which bullets, slugs and orbs read. A slug touching a vulnerable player costs one hp and slows
 * time to 0.1. With hp left, it also starts the absorb shockwave and a 2-second invulnerability;
 * on the last hp only the shockwave grows. Shield and shockwave animate on unscaled time, so they
 * keep pace during slow motion.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerControls : MonoBehaviour {

    public Controls controls;
    public float speed;

    public Direction direction_vertical;
    public Direction direction_horizontal;

    private Vector2 next_position;
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Static, so it is shared by every instance, and reset in Start.
    /// </summary>
    public static bool vulnerable;

    public Transform shockWave;
    private AudioSource audioSource;

    private int numberOfShootingBullets;
    private Vector3 mousePos;
    private GameObject tmpBullet;
    private float firingTimer;

    public SpriteRenderer shield;

    private bool isColliding;

    private float counter;
    public static bool shockWaveing;

    private GameObject[] absorbSlugs;
    private GameObject[] absorbOrbs;

    public Text hp_text;

    private float height = 1f;
    private float width = 0.5f;
    private float interval = 2f;
    private Vector3 swExploded = new Vector3(0.6f, 0.6f, 0f); 
    private Vector3 swinvuln = new Vector3( 0.1f, 0.1f, 0f ); 
    private Vector3 swDefault = new Vector3(0f, 0f, 1f); 

    void Start( ) {

        // Starts from an empty struct, then binds WASD.
        controls = default( Controls );
        controls.up = KeyCode.W;
        controls.left = KeyCode.A;
        controls.down = KeyCode.S;
        controls.right = KeyCode.D;

        spriteRenderer = GetComponent<SpriteRenderer>( );

        ApplyControls( controls );

        vulnerable = true;
        shockWaveing = false;

        audioSource = GetComponent<AudioSource>();
    }//* START

    public void ApplyControls( Controls c ) {

        controls = c;

    }//* APPLY CONTROLS

    void Die( ) {
        
        Runtime.gameStatus = Runtime.GameStatus.GAME_OVER;

        GetComponent<SpriteRenderer>().color = Tools.color_transparent;

    }//* DIE

    void Update( ) {

        if ( Runtime.gameStatus == Runtime.GameStatus.GAME ) {

            if ( Runtime.player_hp < 1 ) {

                // Die only changes the status, so the GAME branch is skipped from the next frame
                // on and Die runs once.
                Die( );
            }

            direction_vertical = Tools.GetMovementVertical( Input.GetKey( controls.up ), Input.GetKey( controls.down ) );
            direction_horizontal = Tools.GetMovementHorizontal( Input.GetKey( controls.left ), Input.GetKey( controls.right ) );

            speed = Runtime.playerSpeed;

            transform.position = Tools.GetNextPosition( direction_vertical, direction_horizontal, transform.position, speed );

            mousePos = Camera.main.ScreenToWorldPoint( new Vector3( Input.mousePosition.x, Input.mousePosition.y, 0f ) );

            // Points the sprite's up axis at the cursor.
            transform.up = new Vector2( mousePos.x - transform.position.x, mousePos.y - transform.position.y );


            firingTimer += Time.deltaTime;

            // firingTimer keeps counting while the button is up, so the first click after a pause
            // fires at once.
            if ( Input.GetMouseButton( 0 ) && firingTimer > Runtime.rate_of_fire ) {

                numberOfShootingBullets = 1;

                if (Runtime.GetProbability(Runtime.UpgradeType.SPLIT) > 0f && UnityEngine.Random.Range(0f, 100f) <= Runtime.GetProbability(Runtime.UpgradeType.SPLIT)) {
                    // The int Range excludes its max, so a split fires 2 to 6 bullets.
                    numberOfShootingBullets = ( UnityEngine.Random.Range(2, 7) );
                }

                for (int i = 0; i < numberOfShootingBullets; i ++) {

                    // Alternating fan offsets widening by 5 degrees: i = 0, 1, 2, 3, 4, 5 gives 0,
                    // −5, 10, −15, 20, −25.
                    float z = i % 2 == 0 ? 5f * i : -5f * i;

                    tmpBullet = Runtime.bulletPool.Get();
                    tmpBullet.transform.position = transform.position;
                    // The +90 turns the sprite's up-facing rotation into Bullet's angle, where 0
                    // points along +x.
                    tmpBullet.GetComponent<Bullet>().Init(10f, transform.eulerAngles.z + 90f + z);
                }
                
                firingTimer = 0f;

                if(Runtime.sound_effects)
                audioSource.Play();

            }// END FIRE

            // Written only during GAME, so other objects keep the last position after that.
            Runtime.playerPosition = new Vector2( transform.position.x, transform.position.y );
        }// END GAME STATUS

        if (shockWaveing) {
            shockWave.localScale = Vector3.Lerp(shockWave.localScale, swExploded, 0.4f * Time.unscaledDeltaTime); 
        }

        if ( vulnerable ) {
        shield.color = Color.Lerp( shield.color, Tools.color_transparent_white, 4f * Time.unscaledDeltaTime );
        } else {
            shield.color = Color.Lerp( shield.color, Tools.color_explosion, 4f * Time.unscaledDeltaTime );
        }

    }//* UPDATE

    void LateUpdate( ) {

    }//* LATE UPDATE

    void OnTriggerEnter2D( Collider2D other ) {

        // Slug contact is ignored while levelling up.
        if ( !Runtime.levelling_up ) {

            if ( vulnerable && other.gameObject.tag == "slug" ) {

                Runtime.player_hp --;

                // The time scale stays at 0.1 until Revulnerate restores it. On the last hp no
                // coroutine starts, so it stays slowed.
                Time.timeScale = 0.1f;

                vulnerable = false;

                if ( Runtime.player_hp > 0 ) {
                    StartCoroutine( Absorb( ) );
                    StartCoroutine( Revulnerate( ) );
                } else {
                    shockWaveing = true;

                }
                if ( Runtime.sound_effects )
                Runtime.runtime.as_shockwave.Play();


            } else {

                if ( isColliding ) {
                    return;
                }

                isColliding = true;

            }
        }
    }//* ON COLLISION BEHAVIOUR

    IEnumerator Revulnerate( ) {

        UpdateHp( );

        Time.timeScale = 0.1f;
        // Real time is used because at timeScale 0.1 a scaled 2 seconds would last 20.
        yield return new WaitForSecondsRealtime( 2f );

        vulnerable = true;

        // Restores Runtime.increasingTimeScale rather than 1.
        Time.timeScale = Runtime.increasingTimeScale;

    }// END REVULNERATE

    IEnumerator Absorb( ) {

        shockWaveing = true;

        yield return new WaitForSecondsRealtime( 1f );


        // After one real second, every active slug is killed through Die, counting as kills, and
        // every active orb is collected; inactive pooled ones are not found by tag.
        absorbSlugs = GameObject.FindGameObjectsWithTag("slug");
        foreach (GameObject slug in absorbSlugs)
            slug.GetComponent<EnemySlug>( ).Die();


        absorbOrbs = GameObject.FindGameObjectsWithTag("orb");
        foreach (GameObject orb in absorbOrbs) {
            Runtime.OrbTaken( );
            Runtime.orbPool.Recycle( orb );
        }


        yield return new WaitForSecondsRealtime( 1f );

        shockWaveing = false;
                
        // Shrinks the wave back to zero for the next hit.
        shockWave.localScale = swDefault;
    }// END ABSORB

    public void UpdateHp( ) {

        // Rebuilds the hp line from scratch: 2 hp of max 5 gives two hp_full marks, then three
        // hp_empty.
        hp_text.text = string.Empty;

        for ( int i = Runtime.player_hp; i > 0; i -- ) {

            hp_text.text += Runtime.hp_full;
        }

        for ( int i = Runtime.player_hp_max - Runtime.player_hp; i > 0; i -- ) {

            hp_text.text += Runtime.hp_empty;

        }

    }// END UPDATE HP
}//* CLASS
