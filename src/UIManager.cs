/*
 * Slides the title, settings, cards, game-over and experience panels between shown and hidden
 * local positions according to Runtime.gameStatus, and toggles the skills overlay during play.
 * Start fills in the target positions. Each Update moves every panel a fraction of the way toward
 * its target, so switching status smoothly reverses any slide in progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
   public RectTransform cardsPanel, gameoverPanel, titlescreenPanel, expPanel, settingsPanel;
   public GameObject skillsPanel;

   public Text skills;

   /// <summary>
   /// Each panel has a shown and a hidden position. The hidden ones are offset down to -600, up to
   /// 460 for the experience panel, or left to -1600 for settings.
   /// </summary>
   private Vector2 cardsPanelPosition, inactive_cardsPanelPosition;
   private Vector2 gameoverPanelPosition, inactive_gameoverPanelPosition;
   private Vector2 titlescreenPanelPosition, inactive_titlescreenPanelPosition;
   private Vector2 expPanelPosition, inactive_expPanelPosition;
   private Vector2 settingsPanelPosition, inactive_settingsPanelPosition;

   /// <summary>
   /// Lerp moves transition_speed × unscaledDeltaTime of the remaining gap each frame. At 60 fps
   /// that is 12 × 0.0167 ≈ 0.2, so a panel 600 units away moves 120, then 96, and so on, easing
   /// out without quite arriving. Vector3.Lerp clamps the factor to 1, so a frame longer than 1/12
   /// s snaps straight to the target. Unscaled time keeps the slides running when Time.timeScale is
   /// 0.
   /// </summary>
   private float transition_speed = 12f; 

   /// <summary>
   /// Panels start wherever the scene placed them and glide to these targets from the first Update.
   /// </summary>
   void Start()
   {
      cardsPanelPosition = new Vector2(0f, 0f);
      inactive_cardsPanelPosition = new Vector2(0f, -600f);

      gameoverPanelPosition = new Vector2(0f, -30f);
      inactive_gameoverPanelPosition = new Vector2(0f, -600f);

      titlescreenPanelPosition = new Vector2(0f, -30f);
      inactive_titlescreenPanelPosition = new Vector2(0f, -600f);

      expPanelPosition = new Vector2(0f, 280f);
      inactive_expPanelPosition = new Vector2(0f, 460f);

      settingsPanelPosition = new Vector2(0f, -30f);
      inactive_settingsPanelPosition = new Vector2(-1600f, -30f);
   }

   void Update()
   {
      // Each branch drives every panel to its shown or hidden position, and a status not listed
      // here leaves all panels where they are. The Vector2 targets convert with z = 0.
      if(Runtime.gameStatus == Runtime.GameStatus.MAIN_MENU)
      {
         titlescreenPanel.localPosition = Vector3.Lerp(titlescreenPanel.localPosition, titlescreenPanelPosition, transition_speed * Time.unscaledDeltaTime);
         expPanel.localPosition = Vector3.Lerp(expPanel.localPosition, inactive_expPanelPosition, transition_speed * Time.unscaledDeltaTime);
         gameoverPanel.localPosition = Vector3.Lerp(gameoverPanel.localPosition, inactive_gameoverPanelPosition, transition_speed * Time.unscaledDeltaTime);
         cardsPanel.localPosition = Vector3.Lerp(cardsPanel.localPosition, inactive_cardsPanelPosition, transition_speed * Time.unscaledDeltaTime);
         settingsPanel.localPosition = Vector3.Lerp(settingsPanel.localPosition, inactive_settingsPanelPosition, transition_speed * Time.unscaledDeltaTime);
      }
      else if (Runtime.gameStatus == Runtime.GameStatus.SETTINGS)
      {
         settingsPanel.localPosition = Vector3.Lerp(settingsPanel.localPosition, settingsPanelPosition, transition_speed * Time.unscaledDeltaTime);
         titlescreenPanel.localPosition = Vector3.Lerp(titlescreenPanel.localPosition, inactive_titlescreenPanelPosition, transition_speed * Time.unscaledDeltaTime);
         expPanel.localPosition = Vector3.Lerp(expPanel.localPosition, inactive_expPanelPosition, transition_speed * Time.unscaledDeltaTime);
         gameoverPanel.localPosition = Vector3.Lerp(gameoverPanel.localPosition, inactive_gameoverPanelPosition, transition_speed * Time.unscaledDeltaTime);
         cardsPanel.localPosition = Vector3.Lerp(cardsPanel.localPosition, inactive_cardsPanelPosition, transition_speed * Time.unscaledDeltaTime);
      }
      else if (Runtime.gameStatus == Runtime.GameStatus.POWERS_SELECTION)
      {
         cardsPanel.localPosition = Vector3.Lerp(cardsPanel.localPosition, cardsPanelPosition, transition_speed * Time.unscaledDeltaTime);
         expPanel.localPosition = Vector3.Lerp(expPanel.localPosition, inactive_expPanelPosition, transition_speed * Time.unscaledDeltaTime);
         gameoverPanel.localPosition = Vector3.Lerp(gameoverPanel.localPosition, inactive_gameoverPanelPosition, transition_speed * Time.unscaledDeltaTime);
         titlescreenPanel.localPosition = Vector3.Lerp(titlescreenPanel.localPosition, inactive_titlescreenPanelPosition, transition_speed * Time.unscaledDeltaTime);
         settingsPanel.localPosition = Vector3.Lerp(settingsPanel.localPosition, inactive_settingsPanelPosition, transition_speed * Time.unscaledDeltaTime);
      }
      else if (Runtime.gameStatus == Runtime.GameStatus.GAME)
      {
         expPanel.localPosition = Vector3.Lerp(expPanel.localPosition, expPanelPosition, transition_speed * Time.unscaledDeltaTime);

         // During play the cards panel also shows while Runtime.levelling_up is set, reusing its
         // powers-selection position.
         if (Runtime.levelling_up)
         {
            cardsPanel.localPosition = Vector3.Lerp(cardsPanel.localPosition, cardsPanelPosition, transition_speed * Time.unscaledDeltaTime);
         }
         else
         {
            cardsPanel.localPosition = Vector3.Lerp(cardsPanel.localPosition, inactive_cardsPanelPosition, transition_speed * Time.unscaledDeltaTime);
         }

         gameoverPanel.localPosition = Vector3.Lerp(gameoverPanel.localPosition, inactive_gameoverPanelPosition, transition_speed * Time.unscaledDeltaTime);
         titlescreenPanel.localPosition = Vector3.Lerp(titlescreenPanel.localPosition, inactive_titlescreenPanelPosition, transition_speed * Time.unscaledDeltaTime);
         settingsPanel.localPosition = Vector3.Lerp(settingsPanel.localPosition, inactive_settingsPanelPosition, transition_speed * Time.unscaledDeltaTime);

         // The skills panel shows only while Tab or keypad plus is held, and its text is refreshed
         // from Runtime.skillString on every such frame.
         if((Input.GetKey(KeyCode.Tab)) || 
            (Input.GetKey(KeyCode.KeypadPlus)))
         {
            skillsPanel.SetActive(true);
            skills.text = Runtime.skillString; 
         }
         else
         {
            skillsPanel.SetActive(false);
         }
      }
      else if(Runtime.gameStatus == Runtime.GameStatus.GAME_OVER)
      {
         gameoverPanel.localPosition = Vector3.Lerp(gameoverPanel.localPosition, gameoverPanelPosition, transition_speed * Time.unscaledDeltaTime);
         // Only this branch and the released-key case in play hide the skills panel. The menu,
         // settings and powers branches leave it as it was.
         skillsPanel.SetActive(false);         
         expPanel.localPosition = Vector3.Lerp(expPanel.localPosition, inactive_expPanelPosition, transition_speed * Time.unscaledDeltaTime);
         titlescreenPanel.localPosition = Vector3.Lerp(titlescreenPanel.localPosition, inactive_titlescreenPanelPosition, transition_speed * Time.unscaledDeltaTime);
         cardsPanel.localPosition = Vector3.Lerp(cardsPanel.localPosition, inactive_cardsPanelPosition, transition_speed * Time.unscaledDeltaTime);
         settingsPanel.localPosition = Vector3.Lerp(settingsPanel.localPosition, inactive_settingsPanelPosition, transition_speed * Time.unscaledDeltaTime);
      }
   }
}
