// Stand-in for the Unity engine: the UI components and the scene manager, keeping what the scripts
// set; a button's listeners run when the host presses it.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class RawImage : Component
    {
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            List<Events.UnityAction> listeners = new List<Events.UnityAction>();

            public void AddListener(Events.UnityAction call)
            {
                listeners.Add(call);
            }

            public void Invoke()
            {
                foreach (Events.UnityAction call in listeners)
                    call();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The scene goes at the end of the frame and the one registered under the name is built.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Host.LoadScene(sceneName);
        }
    }
}
