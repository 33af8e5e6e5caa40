/*
 * Groups four KeyCode fields, one per direction: up, left, down and right.
 */
using UnityEngine;

public struct Controls
{
   public KeyCode up;
   public KeyCode left;
   public KeyCode down;
   public KeyCode right;
}
