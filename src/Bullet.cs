/*
 * A pooled bullet flies straight along a heading jittered by Runtime.bullet_accuracy. It returns
 * to Runtime.bulletPool once it is more than 12 units from the player on either axis, or when it
 * touches a slug, which it hits.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

    private Vector3 advancer;
    private float inaccuracy;
    private bool isColliding;

    private float distanceOfLife = 12f;

    public void Init( float speed, float angle ) {

        // Half-width of the random spread in degrees: accuracy 10 gives ±8 degrees, and accuracy
        // 18 gives none.
        inaccuracy = 18f - Runtime.bullet_accuracy;
        angle += Random.Range( -inaccuracy, inaccuracy );

        transform.localEulerAngles = new Vector3( 0f, 0f, angle );
        // Velocity in units per second from the final angle; Update scales it by deltaTime.
        advancer = new Vector3( speed * Mathf.Cos( angle * Mathf.Deg2Rad ), speed * Mathf.Sin( angle * Mathf.Deg2Rad ), 0f );
    }

    void Update( ) {

        // Each axis is checked on its own, so the live area is a square around the player, not a
        // circle.
        if ( Mathf.Abs( transform.position.x - Runtime.playerPosition.x ) > distanceOfLife
            || Mathf.Abs( transform.position.y - Runtime.playerPosition.y ) > distanceOfLife ) {

            Runtime.bulletPool.Recycle( this.gameObject );
        }

        transform.position += advancer * Time.deltaTime;
    }//* UPDATE

    void OnTriggerEnter2D( Collider2D other ) {

        if ( other.gameObject.tag == "slug" ) {

            other.gameObject.GetComponent<EnemySlug>( ).Hit( );
            Runtime.bulletPool.Recycle( this.gameObject );

        }
    }//* ON TRIGGER ENTER

}//* CLASS
