/*
 * Registers its game object as one or more mission tasks with the camera controller at Start,
 * chosen by which components it or its parent carries. Completed marks it done once and asks the
 * game manager to recheck objectives. PlayCamPointIfLast can play a short camera shot when this is
 * the last objective. Because it also runs in the editor, every action is guarded by
 * Application.isPlaying.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Objectif : MonoBehaviour
{
   public bool completed;
   internal Task.TaskType myTask = Task.TaskType.Friend;

   public bool OverrideMissionCompletion;
   public int ObjectifOrderOverride;

   public void Start()
   {
      if (Application.isPlaying)
      {
         // Each check is independent, so an object with several matching components registers
         // several tasks.
         if (GetComponent<Flag>())
         {
            AnarCam.instance.AddTask(Task.TaskType.FreeFlag, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
         }
         if (GetComponent<RadioAntenna>())
         {
            AnarCam.instance.AddTask(Task.TaskType.Antenna, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
         }
         if (GetComponent<AssaultStatue>())
         {
            AnarCam.instance.AddTask(Task.TaskType.Statue, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
         }
         if (GetComponent<CuteRioter>())
         {
            AnarCam.instance.AddTask(Task.TaskType.Friend, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
         }
         if (GetComponent<ProtectPoint>())
         {
            // A protect point with a rocket assigned counts as rocket sabotage; otherwise it
            // counts as a protect task.
            if (GetComponent<ProtectPoint>().RocketToFire != null)
            {
               AnarCam.instance.AddTask(Task.TaskType.RocketSabotage, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
            }
            else
            {
               AnarCam.instance.AddTask(Task.TaskType.ProtectPoint, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
            }
         }
         if (transform.parent != null && transform.parent.GetComponent<BuildingCop>())
         {
            AnarCam.instance.AddTask(Task.TaskType.CopBuilding, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
         }
         // Only landmarks that can be knocked over register, and they pass their name as the task
         // label.
         if (GetComponent<LandMark>() && GetComponent<LandMark>().CanBeKnockedOver)
         {
            AnarCam.instance.AddTask(Task.TaskType.LandMark, 1, GetComponent<LandMark>().LandMarkName, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
         }
         // A bomb slot registers only when it has a landmark and that landmark cannot be knocked
         // over.
         if (GetComponent<BombSlot>() && GetComponent<BombSlot>().landmarkDestroy != null && !GetComponent<BombSlot>().landmarkDestroy.CanBeKnockedOver)
         {
            AnarCam.instance.AddTask(Task.TaskType.ExplosiveSpot, 1, string.Empty, gameObject, OverrideMissionCompletion, ObjectifOrderOverride);
         }
      }
   }

   public void Completed()
   {
      if (Application.isPlaying)
      {
         // The flag makes the objective check and the HUD hide happen once, however often
         // Completed is called.
         if (!completed)
         {
            completed = true;
            ManagerGame.instance.CheckObjectives();
            AnarCam.instance.HideObjectif(gameObject);
         }
      }
   }

   public bool CreatePoint = false;

   bool ObjectifCheckedForLast = false;
   public bool PlayCamPointIfLast()
   {
      if (Application.isPlaying && ObjectifCheckedForLast == false)
      {
         // The flag is set before the test, so the check runs only once; every later call returns
         // false even if the first found nothing.
         ObjectifCheckedForLast = true;
         if (CamPointForLast != null && AnarCam.instance.IsObjectifTheLastOne(gameObject) && Application.loadedLevelName != "LevelAnarland06Ring")
         {
            // The camera point's duration is forced to 2 before the unskippable mini cutscene
            // plays. The named ring level never plays it.
            CamPointForLast.GetComponent<CameraIntroPoint>().Duration = 2;
            AnarCam.instance.PlayMiniCutscene(new Transform[] { CamPointForLast }, CutSceneTrigger.CutsceneSkippableMode.NoSkip, true, false);
            return true;
         }
      }
      return false;
   }

   public Transform CamPointForLast;
}
