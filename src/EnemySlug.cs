/*
 * Drives a pooled slug enemy. Every movement_interval seconds it picks a point one speed-length
 * away, roughly toward the player with random angular error, and eases toward it each frame. After
 * more than 24 steps it may dash sideways three times as far instead. Init rolls its level-scaled
 * stats. Hit and BombHit subtract hp, and Update calls Die once hp falls below zero, which reports
 * the kill and recycles the slug. It is also recycled if it strays past Runtime.slugWarpDistance.
 */
using UnityEngine;

public class EnemySlug : MonoBehaviour {

    private int lvl;
    private float inaccuracy;

    private float hp;
    private float speed;
    private float angle;
    private float movement_interval;
    private float timer;
    private Vector2 next_position;

    public TrailRenderer tr;

    private int steps;
    private int stepping_limit = 24;
    private bool dashing;

    private static float inc_movement_interval = 0.02f;
    private static float inc_inaccuracy = 0.5f; 
    private static float inc_speed = 0.01f;
    private static float inc_hp = 0.8f;

    private static float dashing_multiplier = 3f;

    private bool posset;
    private bool hasSpawnedABomb;

    void Start( ) {

    }//* START

    void Update( ) {

        // The test is strictly below zero, so a slug at exactly 0 hp lives until it takes more
        // damage.
        if ( hp < 0f ) {

            Die( );
        }

        timer += Time.deltaTime;

        if ( timer > movement_interval ) {
            steps ++;

            // Past the step limit, a slug farther than undashableZoneRadius on either axis dashes.
            if ( steps > stepping_limit && ( Mathf.Abs( transform.position.x - Runtime.playerPosition.x ) > Runtime.undashableZoneRadius
            || Mathf.Abs( transform.position.y - Runtime.playerPosition.y ) > Runtime.undashableZoneRadius ) ) {


                // Atan2 of slug minus player gives the direction from the player out to the slug.
                angle = Mathf.Atan2( transform.position.y - Runtime.playerPosition.y, transform.position.x - Runtime.playerPosition.x );
                angle *= Mathf.Rad2Deg;

                if (Random.Range( 0, 2 ) == 0) {
                    
                    // Turning the outward direction by 90–150 degrees either way gives a heading
                    // anywhere from perpendicular to within 30 degrees of straight at the player.
                    angle += Random.Range( -150f, -90f ); 
                    
                } else {

                    angle += Random.Range( 90f, 150f );
                }

                angle *= Mathf.Deg2Rad;

                // The dash covers three times a step, e.g. speed 2.5 gives 7.5 units.
                next_position = new Vector2( transform.position.x + dashing_multiplier * speed * Mathf.Cos( angle ), transform.position.y + dashing_multiplier * speed * Mathf.Sin( angle ) );
                dashing = true;
                steps = 0;
            } else {
                // GET ANGLE
                angle = Mathf.Atan2( transform.position.y - Runtime.playerPosition.y, transform.position.x - Runtime.playerPosition.x );
                angle *= Mathf.Rad2Deg;
                // Adding 180 flips the outward direction so the step heads toward the player.
                angle += 180f;
                angle += Random.Range( -inaccuracy, inaccuracy );
                angle *= Mathf.Deg2Rad;

                next_position = new Vector2( transform.position.x + speed * Mathf.Cos( angle ), transform.position.y + speed * Mathf.Sin( angle ) );
            }
            // Until the first target is chosen, posset stays false and the slug stays put.
            posset = true;
            timer = 0f;
            // Restores the trail that Die shortened to zero.
            tr.time = 0.4f;

        }

        if ( posset ) {
            // A Lerp fraction of speed·deltaTime gives an easing approach that slows near the
            // target, so the slug may not arrive before the next step picks a new point.
            transform.position = Vector2.Lerp( transform.position, next_position, speed * Time.deltaTime );

            if ( Mathf.Abs( transform.position.x - Runtime.playerPosition.x ) > Runtime.slugWarpDistance
            || Mathf.Abs( transform.position.y - Runtime.playerPosition.y ) > Runtime.slugWarpDistance ) {

                Runtime.ene_slugPool.Recycle( this.gameObject );
            }
        }


    }//* UPDATE

    public void Init(int l) {

        lvl = l;
        hp = 3f;
        speed = 2.5f;
        movement_interval = 1f;
        inaccuracy = 20f;

        // Overrides the 1f above by level: level 3 starts at 0.7 before the rolls.
        movement_interval = 1f - 0.1f * lvl;
        hasSpawnedABomb = false;

        // Each level adds one pass, and each pass applies two stat gains chosen by coin flips. The
        // interval and inaccuracy cuts scale with lvl, so at level 4 each interval cut is 0.08.
        for (int i = lvl; i > 0; i--) {

            if ( Random.Range( 0, 2 ) == 0 ) {

                if ( Random.Range( 0, 2 ) == 0 ) {

                    hp += inc_hp;
                } else {

                    inaccuracy -= inc_inaccuracy * lvl;
                }

                if (Random.Range( 0, 2 ) == 0 ) {

                    movement_interval -= inc_movement_interval * lvl;

                } else {

                    speed += inc_speed;
                }
            } else {

                if ( Random.Range( 0, 2 ) == 0 ) {

                    hp += inc_hp;

                } else {

                    movement_interval -= inc_movement_interval * lvl;
                }

                if ( Random.Range( 0, 2 ) == 0 ) {

                    inaccuracy -= inc_inaccuracy * lvl;

                } else {

                    speed += inc_speed;
                }
            }
        }

        // Each stat rolled past its bound is clamped, and the excess becomes +0.4 hp instead.
        if ( movement_interval < 0.6f ) {
            movement_interval = 0.6f;
            hp += 0.4f;
        }

        if ( inaccuracy < 0f ) {
            // Any negative inaccuracy is set to 0.3 rather than 0.
            inaccuracy = 0.3f;
            hp += 0.4f;
        }

        if ( speed > 4f ) {
            speed = 4f;
            hp += 0.4f;
        }


        if ( tr == null ) {
            tr = GetComponent<TrailRenderer>( );
        }

    }//* INIT


    public void Hit( ) {

        if ( Runtime.sound_effects )
        		    Runtime.runtime.as_hit.Play();

        hp -= Runtime.bullet_dmg;

        // Limited to one bomb per slug life. GetProbability reads as a percentage, since it is
        // compared with a roll from 0 to 100.
        if (!hasSpawnedABomb && Runtime.GetProbability(Runtime.UpgradeType.EXPLODE) > 0f && Random.Range(0f, 100f) <= Runtime.GetProbability(Runtime.UpgradeType.EXPLODE)) {
            hasSpawnedABomb = true;
            Runtime.bombPool.Get().GetComponent<Bomb>().Init(transform.position);
        }

    }//* HIT

    public void BombHit( ) {

        // A bomb contact deals a sixth of bullet damage.
        hp -= Runtime.bullet_dmg / 6f;
    }//* BOMB-HIT

    public void Die( ) {

        posset = false;

        // A zero trail time clears the trail, so a reused slug does not streak from where it died.
        tr.time = 0f;

        Runtime.EnemyKilled( Runtime.Enemy.slug );
		
        Runtime.ene_slugPool.Recycle( this.gameObject );

    }//* DIE
}//* CLASS
