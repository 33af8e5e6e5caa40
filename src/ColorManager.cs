/*
 * Builds a random two-tone theme from 11 base colors and paints the camera background, sprites,
 * texts, raw images, images and a slug trail with it. Each front color is a base color or its
 * inverse, and each back color is the inverse of its front, so the two always contrast. Colors are
 * assigned only when RandomTheme is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorManager : MonoBehaviour {

    public Camera cam;

    public Text[ ] text_front;
    public Text[ ] text_back;

    public SpriteRenderer[ ] sr_front;
    public SpriteRenderer[ ] sr_back;

    public RawImage[ ] raw_front;
    public RawImage[ ] raw_back;

    public Image[ ] img_front;
    public Image[ ] img_back;

    private Color[ ] color_front;
    private Color[ ] color_back;

    private Color[ ] color;

    public TrailRenderer codaSlug;

    /// <summary>
    /// Both the number of base colors filled in below and the number of front/back slots; it must
    /// match the entries written into color.
    /// </summary>
    private int colorSets = 11;

    public void RandomTheme( ) {

        // Solid clearing makes the camera draw backgroundColor, which carries the back color.
        cam.clearFlags = CameraClearFlags.SolidColor;

        color_front = new Color[ colorSets ];
        color_back = new Color[ colorSets ];

        color = new Color[ colorSets ];

        float c = 0.09f;
        color[ 0 ] = new Color( c,  c, c );
        color[ 1 ] = new Color( 0.7f,  0.7f, 0.7f );
        color[ 2 ] = new Color( 0.4f,  0.176f, 0.447f );
        color[ 3 ] = new Color( 0.62f,  0.792f, 0.851f );
        color[ 4 ] = new Color( 0.09f,  0.204f, 0.204f );
        color[ 5 ] = new Color( 0.102f,  0.404f, 0.522f );
        color[ 6 ] = new Color( 0.984f,  0.945f, 0.561f );
        color[ 7 ] = new Color( 0.286f,  0.698f, 0.541f );
        color[ 8 ] = new Color( 0.757f,  1f, 1f );
        color[ 9 ] = new Color( 0.98f,  0.855f, 0.867f );
        color[ 10 ] = new Color( 0.592f,  0.282f, 0.459f );


        for ( int i = 0; i < colorSets; i ++ ) {

            if (Random.Range( 0, 2 ) == 0 ) {

                color_front[ i ] = color[ Random.Range( 0, colorSets ) ];

            } else {

                // Subtracting from white inverts RGB, so (0.7,0.7,0.7) becomes (0.3,0.3,0.3), but
                // alpha also becomes 1−1=0, so it is restored on the next line.
                color_front[ i ] = Color.white - color[ Random.Range( 0, colorSets ) ];
                color_front[ i ].a = 1f;
            }

            // Back inverts front, e.g. front (0.4,0.176,0.447) gives back (0.6,0.824,0.553).
            color_back[ i ] = Color.white - color_front[ i ];
            color_back[ i ].a = 1f;
        }

        // The int overload of Random.Range excludes its max, so k is always 1 and only slot 1 of
        // the generated sets reaches the scene.
        int k = Random.Range( 1, 2 );
        cam.backgroundColor = color_back[ k ];

        // Sprites tagged "orb" lose 0.5 alpha and draw half-transparent; other sprites get the
        // opaque front color.
        foreach ( SpriteRenderer s in sr_front ) { if ( s.gameObject.tag == "orb" ) {s.color = color_front[ k ] - new Color( 0f, 0f, 0f, 0.5f );} else { s.color = color_front[ k ]; } }

        foreach ( SpriteRenderer s in sr_back )
            s.color = color_back[ k ];

        foreach ( Text t in text_front )
            if ( t.gameObject.tag == "skill" ) {t.color = color_front[ k ] - new Color( 0f, 0f, 0f, 0.4f );
        } else {
        t.color = color_front[ k ];
        }

        foreach ( Text t in text_back )
            t.color = color_back[ k ];

        foreach ( RawImage i in raw_front )
            i.color = color_front[ k ];

        foreach ( RawImage i in raw_back )
            i.color = color_back[ k ];

        foreach ( Image i in img_front )
            i.color = color_front[ k ];

        foreach ( Image i in img_back )
            i.color = color_back[ k ];

        codaSlug.startColor = ( color_front[ k ] );
        // The end color has alpha 0, so the trail fades out along its length.
        codaSlug.endColor = ( color_front[ k ] - new Color( 0f, 0f, 0f, 1f ) );

    }// END RANDOM THEME
}// END CLASS COLOR MANAGER
