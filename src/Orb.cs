/*
 * A pickup is pulled toward the player while inside a square of half-width Runtime.magnetRadius.
 * Within Runtime.pgRadius it is collected through Runtime.OrbTaken and recycled. It is also
 * recycled when it lies beyond Runtime.orbWarpDistance on either axis.
 */
using UnityEngine;

public class Orb : MonoBehaviour {

    float speed = 0.4f;
	
	void Update () {

        // The pull scales with player speed so orbs keep up with a faster player.
        speed = Runtime.playerSpeed / 10f;

        if (Mathf.Abs(transform.position.x - Runtime.playerPosition.x) < Runtime.magnetRadius ) {
            if (Mathf.Abs(transform.position.y - Runtime.playerPosition.y) < Runtime.magnetRadius ) {

                // The pull uses Manhattan distance. Inside the square it stays below twice
                // magnetRadius, so the log argument stays positive and grows near the player: with
                // radius 3, dist 4 gives ln 2 ≈ 0.69, and dist 0.5 gives ln 5.5 ≈ 1.70.
                var dist = Mathf.Abs(transform.position.x - Runtime.playerPosition.x) + Mathf.Abs(transform.position.y - Runtime.playerPosition.y);

                transform.position = Vector3.Lerp(transform.position, Runtime.playerPosition, 2f * Mathf.Log(Runtime.magnetRadius + Runtime.magnetRadius - dist ) * speed * Time.deltaTime);
                    
                        if ( Mathf.Abs( transform.position.x - Runtime.playerPosition.x ) < Runtime.pgRadius ) {
                            if ( Mathf.Abs( transform.position.y - Runtime.playerPosition.y ) < Runtime.pgRadius ) {

                                Runtime.OrbTaken( );
                                Runtime.orbPool.Recycle( this.gameObject );
                            }
                        }

            } else if ( Mathf.Abs(transform.position.x - Runtime.playerPosition.x) > Runtime.orbWarpDistance
        || Mathf.Abs(transform.position.y - Runtime.playerPosition.y) > Runtime.orbWarpDistance ) {

                // This branch is reached when x is inside the magnet square but y is not.
                Runtime.orbPool.Recycle( this.gameObject );
            }
        } else if ( Mathf.Abs(transform.position.x - Runtime.playerPosition.x) > Runtime.orbWarpDistance
        || Mathf.Abs(transform.position.y - Runtime.playerPosition.y) > Runtime.orbWarpDistance ) {

            Runtime.orbPool.Recycle( this.gameObject );
        }
	}
}
