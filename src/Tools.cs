/*
 * Turns pairs of opposing bool flags into Direction values and steps a 2D position along the
 * combined direction, at a given speed per second. Diagonal steps are scaled so their length
 * matches straight moves. The class also holds shared static colors and screen values.
 */
using UnityEngine;

/// <summary>
/// GetNextPosition adds a vertical and a horizontal value, so this order must stay: UP(3) + LEFT(1)
/// = UP_LEFT(4), and DOWN(6) + RIGHT(2) = DOWN_RIGHT(8).
/// </summary>
public enum Direction
{
   NONE,
   LEFT,
   RIGHT,
   UP,
   UP_LEFT,
   UP_RIGHT,
   DOWN,
   DOWN_LEFT,
   DOWN_RIGHT,
}


public static class Tools
{
   public static float sin45 = 0.70710677f;
   public static float camera_size;
   public static float camera_ratio;

   public static Color color_transparent = new Color(0f, 0f, 0f, 0f);
   public static Color color_transparent_white = new Color(1f, 1f, 1f, 0.00f);
   public static Color color_explosion = new Color(1f, 1f, 1f, 0.6f);
   public static Vector2 positionWarper = new Vector2(-1f, -1f);

   public static float screen_limit_w, screen_limit_h;

   /// <summary>
   /// Both flags set cancel out to NONE, as do neither.
   /// </summary>
   public static Direction GetMovementVertical(bool up, bool down)
   {
      if (up)
      {
         return down ? Direction.NONE : Direction.UP;
      }
      else if (down)
      {
         return Direction.DOWN;
      }

      return Direction.NONE;
   }

   public static Direction GetMovementHorizontal(bool left, bool right)
   {
      if (left)
      {
         return right ? Direction.NONE : Direction.LEFT;
      }
      else if (right)
      {
         return Direction.RIGHT;
      }

      return Direction.NONE;
   }

   public static Vector2 GetNextPosition(Direction direction_vertical, Direction direction_horizontal, Vector2 position, float speed)
   {
      // NONE is 0, so a single axis passes through unchanged: NONE + LEFT = LEFT.
      switch (direction_horizontal + (int)direction_vertical)
      {
         case Direction.LEFT : return new Vector2(position.x - Time.deltaTime * speed, position.y);
         case Direction.RIGHT: return new Vector2(position.x + Time.deltaTime * speed, position.y);
         case Direction.UP   : return new Vector2(position.x, position.y + Time.deltaTime * speed);
         case Direction.DOWN : return new Vector2(position.x, position.y - Time.deltaTime * speed);
         // Each axis gets speed × sin45 ≈ 0.707, so the diagonal step has length speed ×
         // deltaTime, like a straight one.
         case Direction.UP_LEFT  : return new Vector2(position.x - Time.deltaTime * (speed * sin45), position.y + Time.deltaTime * (speed * sin45));
         case Direction.UP_RIGHT : return new Vector2(position.x + Time.deltaTime * (speed * sin45), position.y + Time.deltaTime * (speed * sin45));
         case Direction.DOWN_LEFT : return new Vector2(position.x - Time.deltaTime * (speed * sin45), position.y - Time.deltaTime * (speed * sin45));
         case Direction.DOWN_RIGHT : return new Vector2(position.x + Time.deltaTime * (speed * sin45), position.y - Time.deltaTime * (speed * sin45));
      }

      return position;
   }
}
