/*
 * Runs the main menu camera, an idle trailer and level selection. After 90 seconds in the normal
 * view, the camera eases toward the TV and plays a movie. Input or the end of the movie closes it
 * with a shutdown effect, and the camera returns. Left and right stick flicks move focus between
 * the Tokyo poster, the Paris poster and the head selector. Attack loads the focused poster's
 * level through a fade transition prefab.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
   public GameObject tokyoPoster;
   public GameObject parisPoster;
   /// <summary>
   /// Holds last frame's stick value, so a selection fires only on the frame the stick leaves
   /// center, not every frame it is held.
   /// </summary>
   float horizontalLeftJoystick = 0;
   /// <summary>
   /// Launch requires this to be non-empty, so Attack does nothing before a poster has been
   /// focused.
   /// </summary>
   string levelSelected = string.Empty;

   public enum MenuTarget
   {
      PosterTokyo,
      PosterParis,
      HeadSelector,
      Null
   }

   public MenuTarget menutarget = MenuTarget.Null;

   public Script_HeadCollector HeadSelector;

   public static MenuController Instance;

   void Start()
   {
      Instance = this;
      TVTex.Stop();
      // The TV starts hidden and the shutdown effect starts collapsed, because the curves are
      // evaluated at 0.
      TV.GetComponent<Renderer>().enabled = false;
      TVTex.loop = false;
      ShutDownScale = 0;
      ShutDown.transform.localScale = new Vector3(2.45f * ShutdownX.Evaluate(ShutDownScale), 1.88f * ShutDownY.Evaluate(ShutDownScale), 2.45f);
   }

   /// <summary>
   /// ModeTrailer 0 is the normal view and 1 the TV view; ModeTV goes 0 idle, 1 playing, 2 shutting
   /// down, then back to 0. TimerTrailer is reused as each phase's clock.
   /// </summary>
   public int ModeTrailer;
   public int ModeTV;
   public float TimerTrailer;

   public Vector3 CamPosNormal;
   public Vector3 CamPosTV;
   public Vector3 CamAngNormal;
   public Vector3 CamAngTV;
   public MovieTexture TVTex;
   public Transform TV;

   public Transform ShutDown;
   public float ShutDownScale;
   public AnimationCurve ShutdownX;
   public AnimationCurve ShutDownY;

   void Update()
   {
      // Decays at 2 per second, so after being set to 1 the shutdown effect runs for 0.5 seconds
      // before settling at 0.
      ShutDownScale = Mathf.Max(0, ShutDownScale - Time.deltaTime * 2);
      ShutDown.transform.localScale = new Vector3(2.45f * ShutdownX.Evaluate(ShutDownScale), 1.88f * ShutDownY.Evaluate(ShutDownScale), 2.45f);
      if (ModeTrailer == 0)
      {
         TimerTrailer += Time.deltaTime;
      }
      // The timer counts all time in the normal view; nothing in this method resets it on menu
      // input.
      if (TimerTrailer >= 90 && ModeTrailer == 0)
      {
         ModeTrailer = 1;
         TimerTrailer = 0;
      }

      if (ModeTrailer == 0)
      {
         // Lerping by a deltaTime fraction eases in but never lands exactly, which is why arrival
         // is tested with the 0.01 and 0.1 distance thresholds.
         transform.position = Vector3.Lerp(transform.position, CamPosNormal, Time.deltaTime * 3);
         transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(CamAngNormal), Time.deltaTime * 3);
      }
      else
      {
         transform.position = Vector3.Lerp(transform.position, CamPosTV, Time.deltaTime * 2f);
         transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(CamAngTV), Time.deltaTime * 2f);
         // The movie starts once, when the camera is within 0.01 of the TV position and the TV is
         // idle.
         if (Vector3.Distance(transform.position, CamPosTV) < 0.01f && ModeTV == 0)
         {
            ModeTV = 1;
            TVTex.Play();
            TimerTrailer = 0;
            TV.GetComponent<AudioSource>().Play();
         }
      }
      if (ModeTV == 1)
      {
         TimerTrailer += Time.deltaTime;
         // The picture appears 0.5 seconds after playback starts.
         if (TimerTrailer >= 0.5 && !TV.GetComponent<Renderer>().enabled)
         {
            TV.GetComponent<Renderer>().enabled = true;
         }
      }
      if (ModeTV == 1)
      {
         // Attack, any stick movement, the movie ending, or X when the keyboard is not frozen ends
         // the trailer.
         if (Input.GetButtonDown("Attack") || Input.GetAxis("Horizontal Left Joystick") != 0 || Input.GetAxis("Horizontal Left Joystick") != 0 || !TVTex.isPlaying || (Input.GetKeyDown(KeyCode.X) && !ManagerGame.keyboardFrozen))
         {
            ModeTV = 2;
            TVTex.Stop();
            TV.GetComponent<Renderer>().enabled = false;
            TV.GetComponent<AudioSource>().Stop();
            TimerTrailer = 0;
            ShutDownScale = 1;
         }
      }
      if (ModeTV == 2)
      {
         TimerTrailer += Time.deltaTime;
         // After 0.6 seconds everything returns to the normal view, and the 90-second count starts
         // over from 0.
         if (TimerTrailer >= 0.6f)
         {
            ModeTrailer = 0;
            ModeTV = 0;
            TVTex.loop = false;
            TimerTrailer = 0;
         }
      }
      if (Input.GetAxis("Horizontal Left Joystick") < 0 && horizontalLeftJoystick == 0)
      {
         // A left flick focuses Tokyo only from no focus or from Paris. Paris is dimmed and shrunk
         // by playing its scale-up animation backward.
         if (menutarget == MenuTarget.Null || menutarget == MenuTarget.PosterParis)
         {
            if (tokyoPoster)
            {
               menutarget = MenuTarget.PosterTokyo;
               tokyoPoster.GetComponent<Animation>()["newAnimScaleUp"].speed = 1.0f;
               tokyoPoster.GetComponent<Animation>().Play();
               tokyoPoster.GetComponent<Renderer>().material.color = Color.white;
               levelSelected = "CutsceneTokyo";
               // The second assignment is the value kept, so Tokyo launches "NiveauTokyoTest".
               levelSelected = "NiveauTokyoTest";

               parisPoster.GetComponent<Animation>()["newAnimScaleUp"].speed = -2.0f;
               // With a negative speed, the time is set to the clip length so the clip plays
               // backward from its end at double speed.
               parisPoster.GetComponent<Animation>()["newAnimScaleUp"].time = parisPoster.GetComponent<Animation>()["newAnimScaleUp"].length;
               parisPoster.GetComponent<Animation>().Play();
               parisPoster.GetComponent<Renderer>().material.color = new Color(0.4f, 0.4f, 0.4f);
            }
         }
      }
      else if (Input.GetAxis("Horizontal Left Joystick") > 0 && horizontalLeftJoystick == 0)
      {
         // A right flick from no focus or from Tokyo focuses Paris.
         if (menutarget == MenuTarget.Null || menutarget == MenuTarget.PosterTokyo)
         {
            if (parisPoster)
            {
               menutarget = MenuTarget.PosterParis;
               parisPoster.GetComponent<Animation>()["newAnimScaleUp"].speed = 1.0f;
               parisPoster.GetComponent<Animation>().Play();
               parisPoster.GetComponent<Renderer>().material.color = Color.white;
               levelSelected = "CutsceneParis";

               tokyoPoster.GetComponent<Animation>()["newAnimScaleUp"].speed = -2.0f;
               tokyoPoster.GetComponent<Animation>()["newAnimScaleUp"].time = tokyoPoster.GetComponent<Animation>()["newAnimScaleUp"].length;
               tokyoPoster.GetComponent<Animation>().Play();
               tokyoPoster.GetComponent<Renderer>().material.color = new Color(0.4f, 0.4f, 0.4f);
            }
         }
         else if (menutarget == MenuTarget.PosterParis)
         {
            // A second right flick while Paris is focused hands control to the head selector.
            // levelSelected stays set, but launch is blocked because the target is no longer a
            // poster.
            menutarget = MenuTarget.HeadSelector;
            HeadSelector.Active = true;
            parisPoster.GetComponent<Animation>()["newAnimScaleUp"].speed = -2.0f;
            parisPoster.GetComponent<Animation>()["newAnimScaleUp"].time = parisPoster.GetComponent<Animation>()["newAnimScaleUp"].length;
            parisPoster.GetComponent<Animation>().Play();
            parisPoster.GetComponent<Renderer>().material.color = new Color(0.4f, 0.4f, 0.4f);
         }
      }
      // This is stored after both branches so the next frame compares against this frame's value.
      horizontalLeftJoystick = Input.GetAxis("Horizontal Left Joystick");

      // Launching only works with the camera settled on the normal view and a poster focused. The
      // fade prefab plays the transition to the level.
      if (Input.GetButtonDown("Attack") && ModeTrailer == 0 && Vector3.Distance(transform.position, CamPosNormal) < 0.1f && levelSelected != string.Empty)
      {
         if (menutarget == MenuTarget.PosterTokyo || menutarget == MenuTarget.PosterParis)
         {
            // If a fade transition already exists, no second one is created, so repeated presses
            // do not stack transitions.
            if (FadeTransitionScript.Instance == null)
            {
               GameObject fadeTransition = Instantiate(Resources.Load("Prefabs/Divers/FadeTransition", typeof(GameObject))) as GameObject;
               fadeTransition.GetComponent<FadeTransitionScript>().PlayTransition(levelSelected);
            }
         }
      }
   }

   public void BackOnLevelSelection()
   {
      // Restores Paris as the focused poster and selected level. It does not change the head
      // selector's Active flag.
      menutarget = MenuTarget.PosterParis;
      parisPoster.GetComponent<Animation>()["newAnimScaleUp"].speed = 1.0f;
      parisPoster.GetComponent<Animation>().Play();
      parisPoster.GetComponent<Renderer>().material.color = Color.white;
      levelSelected = "CutsceneParis";
   }
}
