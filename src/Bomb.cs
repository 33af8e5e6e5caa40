/*
 * A pooled explosion grows from nothing toward Runtime.explosionRadius while fading to transparent
 * white, hurts slugs it touches while still mostly opaque, and returns itself to Runtime.bombPool
 * 1.4 seconds after its first frame; Init must run on every reuse to reset scale, color and the
 * recycle flag.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {

    public SpriteRenderer sr;
    public SpriteRenderer sw;
    private bool invokedDestroyer;

    public void Init( Vector2 position ) {

        // Vector3.forward is (0,0,1), so x and y start at zero and the bomb swells from a point.
        transform.localScale = Vector3.forward;
        transform.position = position;
        sw.color = sr.color = Tools.color_explosion;
        invokedDestroyer = false;
    }//* INIT

    void Update( ) {

        // Lerping by deltaTime eases the growth, fast at first and slowing as the scale nears the
        // radius.
        transform.localScale = Vector3.Lerp( transform.localScale, Runtime.explosionRadius, Time.deltaTime );
        sw.color = sr.color = Color.Lerp( sr.color, Tools.color_transparent_white, 1.4f * Time.deltaTime );

        if ( !invokedDestroyer ) {

            // The flag allows one Invoke per life, so the recycle is scheduled once, not every
            // frame.
            invokedDestroyer = true;
            Invoke( "RecycleBomb", 1.4f );
        }
    }//* UPDATE

    void RecycleBomb( ) {

        Runtime.bombPool.Recycle( this.gameObject );
    }//* RECYCLE

    void OnTriggerEnter2D( Collider2D other ) {

        if ( other.gameObject.tag == "slug" ) {

            // Contact only hurts while alpha is above 0.2, so the faded tail of the blast does
            // nothing.
            if ( sr.color.a > 0.2f )
            other.gameObject.GetComponent<EnemySlug>( ).BombHit( );
            
        }
    }//* ON TRIGGER ENTER
}
