/*
 * Plays a procedural looping beat: SongerCoroutine builds a 42-step semitone pitch table and plays
 * one intro bar of kicks. It then loops bars in which each kick is paired with a note from the
 * current six-pitch chord. Init must run before Play to fill a pool of 60 MelodyInstruments whose
 * sources are handed out in rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundTrack : MonoBehaviour
{
   /// <summary>
   /// Created once in Start, so Start must run before Play. Play and Stop drive this same
   /// enumerator, so Play after Stop resumes from the last wait rather than restarting.
   /// </summary>
   IEnumerator songer;

   private float tempo = 0.13f;   
   private int num_of_notes = 42;

   private MelodyInstruments[] melodyInstruments;
   private int[] instrumentJuggler;
   private enum Instrument
   {
      LOW_KICK = 0,
      HIGH_KICK = 1,
      NOTA = 2
   }

   /// <summary>
   /// Seconds per beat unit, plus its double and quadruple. Every wait rereads them, so Faster
   /// takes effect on the next step, and realtime waits ignore Time.timeScale.
   /// </summary>
   public static float tempo_unscaled;
   public static float tempo_unscaled_2;
   public static float tempo_unscaled_4;
   private int shift_range;

   private float[] pitches;
   private float[] chord;
   private int[] seq;
   private int tmp_unrepeater, tmp_unrepeater_prec;
   private int chordJuggler;
   private int noteJuggler;
   private int chordCycle;
   private AudioSource tmp_as;

   // Use this for initialization
   void Start()
   {
      tempo_unscaled = 0.09f;
      tempo_unscaled_2 = 2f * tempo_unscaled;
      tempo_unscaled_4 = 4f * tempo_unscaled;
      songer = SongerCoroutine();
   }

   // Update is called once per frame
   void Update()
   {

   }

   public void Play()
   {
      StartCoroutine(songer);
   }

   public void Stop()
   {
      StopCoroutine(songer);
   }

   public void Faster()
   {
      // Each call trims 0.0025 s, down to a floor of 0.04, so from the starting 0.09 it takes
      // about 20 calls to reach the floor. The multiples are recomputed to match.
      tempo_unscaled -= 0.0025f;

      if (tempo_unscaled < 0.04f)
      {
         tempo_unscaled = 0.04f;
      }

      tempo_unscaled_2 = 2f * tempo_unscaled;
      tempo_unscaled_4 = 4f * tempo_unscaled;
   }

   public void Init()
   {
      melodyInstruments = new MelodyInstruments[60];

      for(int i = 0; i < 60; i++)
      {
         melodyInstruments[i] = (Instantiate(Resources.Load("Prefabs/MelodyInstruments"), new Vector3(0, 0, -100), Quaternion.identity) as GameObject).GetComponent<MelodyInstruments>();
      }

      instrumentJuggler = new int[3];

      if (tmp_as == null)
      {
         // One NOTA source plays every melody note, so each new note restarts it and cuts off the
         // previous one.
         tmp_as = GetInstrument(Instrument.NOTA);
      }

      chord = new float[6];
      seq = new int[8];
      tmp_unrepeater_prec = -1;
      GenerateSequence();
   }

   private AudioSource GetInstrument(Instrument i)
   {
      // The counter is bumped before use and reset at 59, so each instrument walks entries 1 to 58
      // and then 0. Rotating lets a new hit sound while earlier ones on other sources ring out.
      instrumentJuggler[(int)i]++;

      if (instrumentJuggler[(int)i] >= 59)
      {
         instrumentJuggler[(int)i] = 0;
      }

      switch(i)
      {
         case Instrument.HIGH_KICK:
            return melodyInstruments[instrumentJuggler[(int)i]].high_kick;
         case Instrument.LOW_KICK:
            return melodyInstruments[instrumentJuggler[(int)i]].low_kick;
         case Instrument.NOTA:
            return melodyInstruments[instrumentJuggler[(int)i]].nota;
      }
      return null;
   }

   IEnumerator SongerCoroutine()
   {
      pitches = new float[num_of_notes];
      
      float twelfthRootOfTwo = Mathf.Pow(2, 1f / 12f);

      for(int i = 0; i < num_of_notes; i++)
      {
         // shift_range is ceil(20.9) = 21, so pitches[i] = 2^((i - 20)/12). Index 20 plays at
         // pitch 1, index 0 at about 0.31 and index 41 at about 3.36, one semitone per step.
         shift_range = Mathf.CeilToInt(num_of_notes * 0.5f - 0.1f);
         pitches[i] = Mathf.Pow(twelfthRootOfTwo, i - shift_range + 1);
      }

      // Intro bar: eight kicks alternate low and high, the first seven followed by four-unit waits
      // and the eighth by two, then two low kicks one unit apart. That is 32 units, or 2.88 s at
      // the starting tempo.
      GetInstrument(Instrument.LOW_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_4);
      GetInstrument(Instrument.HIGH_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_4);
      GetInstrument(Instrument.LOW_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_4);
      GetInstrument(Instrument.HIGH_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_4);
      GetInstrument(Instrument.LOW_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_4);
      GetInstrument(Instrument.HIGH_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_4);
      GetInstrument(Instrument.LOW_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_4);
      GetInstrument(Instrument.HIGH_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled_2);
      GetInstrument(Instrument.LOW_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled);
      GetInstrument(Instrument.LOW_KICK).Play();
      yield return new WaitForSecondsRealtime(tempo_unscaled);

      // Each pass picks the next chord and plays the same kick pattern, with seq[0..7] as notes on
      // the eight alternating kicks. It then draws the sequence for the next bar.
      while (true)
      {
         GetNextChord();

         GetInstrument(Instrument.LOW_KICK).Play();
         PlayRepitchedNota(seq[0]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_4);
         GetInstrument(Instrument.HIGH_KICK).Play();
         PlayRepitchedNota(seq[1]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_4);
         GetInstrument(Instrument.LOW_KICK).Play();
         PlayRepitchedNota(seq[2]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_4);
         GetInstrument(Instrument.HIGH_KICK).Play();
         PlayRepitchedNota(seq[3]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_4);         
         GetInstrument(Instrument.LOW_KICK).Play();
         PlayRepitchedNota(seq[4]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_4);
         GetInstrument(Instrument.HIGH_KICK).Play();
         PlayRepitchedNota(seq[5]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_4);
         GetInstrument(Instrument.LOW_KICK).Play();
         PlayRepitchedNota(seq[6]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_4);
         GetInstrument(Instrument.HIGH_KICK).Play();
         PlayRepitchedNota(seq[7]);
         yield return new WaitForSecondsRealtime(tempo_unscaled_2);         
         GetInstrument(Instrument.LOW_KICK).Play();
         yield return new WaitForSecondsRealtime(tempo_unscaled);
         GetInstrument(Instrument.LOW_KICK).Play();
         yield return new WaitForSecondsRealtime(tempo_unscaled);
         GenerateSequence();
      }
   }

   private void GenerateSequence()
   {
      for(int i=0; i<8; i++)
      {
         // Random.Range with ints excludes its upper bound, giving chord indices 0 to 5. Redrawing
         // on a repeat means no two consecutive notes share an index, across bars too, since the
         // previous pick carries over.
         tmp_unrepeater = Random.Range(0, chord.Length);

         while(tmp_unrepeater == tmp_unrepeater_prec)
         {
            tmp_unrepeater = Random.Range(0, chord.Length);
         }

         seq[i] = tmp_unrepeater;
         tmp_unrepeater_prec = seq[i];
      }
   }

   private void ApplyChords(int n0, int n1, int n2, int n3, int n4, int n5)
   {
      chord[0] = pitches[n0];
      chord[1] = pitches[n1];
      chord[2] = pitches[n2];
      chord[3] = pitches[n3];
      chord[4] = pitches[n4];
      chord[5] = pitches[n5];
   }

   private void GetNextChord()
   {
      switch (chordJuggler)
      {
         case 0:
            ApplyChords(7, 10, 14, 19, 22, 26);
            break;
         case 1:
            // chordCycle counts finished four-chord rounds, so this slot alternates between two
            // voicings from one round to the next.
            if (chordCycle % 2 == 0)
            {
               ApplyChords(14, 17, 21, 26, 29, 33);
            }
            else
            {
               ApplyChords(10, 14, 17, 22, 26, 29);
            }            
            break;
         case 2:
            ApplyChords(5, 9, 12, 17, 21, 24);
            break;
         case 3:
            ApplyChords(0, 4, 7, 12, 16, 19);
            break;
      }

      chordJuggler++;

      if(chordJuggler > 3)
      {
         chordJuggler = 0;
         chordCycle++;
      }
   }

   private void PlayRepitchedNota(int n)
   {
      tmp_as.pitch = chord[n];
      tmp_as.Play();
   }
}
