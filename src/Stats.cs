/*
 * Holds one static counter, orbs_collected, shared across the program.
 */
using UnityEngine;

public static class Stats
{
   public static int orbs_collected;
}
