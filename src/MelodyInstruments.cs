/*
 * Holds three audio source references set in the inspector and has no behavior of its own.
 */
using UnityEngine;

public class MelodyInstruments : MonoBehaviour {

    public AudioSource low_kick;
    public AudioSource high_kick;
    public AudioSource nota;

}//* CLASS
