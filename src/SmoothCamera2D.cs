using UnityEngine;

/// This script creates a smooth movement of the camera
/// Attach this script to the public camera of the scene and place a game object in the editor target variable to follow it around the scene
public class SmoothCamera2D : MonoBehaviour
{
   //Public Variables
   public Transform target;
   public float dampTime = 0.15f;

   //Private Variables
   private Vector3 velocity = Vector3.zero;
   private Camera cam;

   void Start()
   {
      cam = this.GetComponent<Camera>();
   }

   // Update is called once per frame
   void Update()
   {
      if (target && Runtime.gameStatus == Runtime.GameStatus.GAME)
      {
         // Only z is used from this point: it gives the depth at which the viewport centre is
         // projected back to world space.
         Vector3 point = cam.WorldToViewportPoint(target.position);
         // Offset from the world point at screen centre to the target; adding it to the camera
         // position centres the target.
         Vector3 delta = target.position - cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));
         Vector3 destination = transform.position + delta;
         // dampTime is roughly the seconds to close the gap; velocity must persist between frames
         // for SmoothDamp to ease.
         transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
      }
   }
}
