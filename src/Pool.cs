/*
 * Keeps inactive instances of a Resources/Prefabs prefab in a FIFO queue. Init pre-creates them,
 * Get hands one out active, and Recycle deactivates it and queues it again. Init must run first,
 * because it creates the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pool : MonoBehaviour {

    public Queue<GameObject> objects;
    private GameObject tmpObject;

    string prefabName;

    public void Init( string prefabName, int initialSize ) {

        this.prefabName = prefabName;

        objects = new Queue<GameObject>( );

        for ( int i = 0; i < initialSize; i ++ ) {

            tmpObject = ( GameObject ) Instantiate( Resources.Load( "Prefabs/" + prefabName ), new Vector3( 0f, 0f, 0f ), Quaternion.identity );
            tmpObject.SetActive( false );
            objects.Enqueue( tmpObject );

        }
    
    }//* INIT

    public GameObject Get( ) {

        // When the queue is empty, a fresh instance is made in the prefab's own active state and
        // joins the queue only once recycled.
        if ( objects.Count == 0 ) {

            tmpObject = ( GameObject ) Instantiate( Resources.Load( "Prefabs/" + prefabName ), new Vector3( 0f, 0f, 0f ), Quaternion.identity );

        } else {

            tmpObject = objects.Dequeue( );
            tmpObject.SetActive( true );
        }

        return tmpObject;
    }//* GET

    public void Recycle( GameObject o ) {

        o.SetActive(false);
        // Objects are not checked before queuing, so one recycled twice sits in the queue twice.
        objects.Enqueue( o );
    }//* RECYCLE
}//* CLASS
