/*
 * Eases a UI bar's width toward width_max scaled by Runtime.exp over Runtime.exp_cap, keeping its
 * starting height: exp 30 of cap 120 with width_max 400 aims at 100.
 */
using UnityEngine;

public class ExpBar : MonoBehaviour {

    public float width_max;
    private float height;

    private RectTransform rt;

    private float update_speed = 6f;

    void Start( ) {

        rt = GetComponent<RectTransform>( );

        height = rt.sizeDelta.y;
    }//* START

    void Update( ) {

        rt.sizeDelta = Vector2.Lerp( rt.sizeDelta, new Vector2( Runtime.exp * width_max / Runtime.exp_cap, height ), update_speed * Time.deltaTime );
    }//* UPDATE

}//* CLASS
