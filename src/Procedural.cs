/*
 * Wraps one seeded System.Random so a given seed replays the same int and float draws; SetSeed
 * must run before Range.
 */
using UnityEngine;

public static class Procedural {

    public static int seed;
    static System.Random rnd;

    public static void SetSeed( int s ) {

        seed = s;
        rnd = new System.Random( seed );
    }//* SET SEED

    public static int Range( int min, int max ) {        

        // max is exclusive.
        return ( rnd.Next( min, max ) );
        
    }

    public static float Range( float min, float max ) {

        // NextDouble's [0,1) maps onto [min,max).
        return ( ( float )rnd.NextDouble() * (max - min) + min );
    }
}//* CLASS
