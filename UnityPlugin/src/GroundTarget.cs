using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class GroundTarget : MonoBehaviour
{
  //Put this to false if you don't want the feature to work
  public static bool UseThisFeature = false;

  /// <summary>
  /// True if the object is still active
  /// </summary>
  public bool Active;

  /// <summary>
  /// This holds the state from the last frame, so show and hide only happen when the state changes.
  /// </summary>
  private bool WasActive;

  private float RingAppear;

  /// <summary>
  /// Different parts of the copy device target
  /// </summary>
  public SpriteRenderer Cadran;  
  public SpriteRenderer Ring;
  
  private Material MatRingInstance;

  void Start()
  {
    //This intantiates the material to use to move the ring

    MatRingInstance = Instantiate(Ring.material);
    Ring.material = MatRingInstance;

    Ring.enabled = false;
    Cadran.enabled = false;

    //added "this" to the list so the playerController manipulates it where it has to

    PlayerController.instance.groundTargets.Add(this);
  }


  /// <summary>
  /// The object to track (only one of them can be active)
  /// </summary>
  internal Copter myCopter;
  internal CharacterDrone myDrone;
  internal WallClimber myClimber;

  /// <summary>
  /// The objects uses this to calculate its position
  /// </summary>
  internal Transform myElement;

  void Update()
  {
    // Outside device loading the marker is always hidden, whatever the tracked unit's state.
    if (PlayerController.instance.LoadingCopDevice)  //Big fat condition
    {
      //Allows to test with only 1 copter

      if (myCopter != null)
      {
        Active = myCopter.Alive;
      }
      else if (myDrone != null)
      {
        Active = myDrone.alive;
      }
      else if (myClimber != null)
      {
        Active = myClimber.alive;
      }
    }
    else
    {
      //Defaultly inactive

      Active = false;
    }

    //The valid element (displays the target)
    if (Active)
    {
      //Move the target to the selected element

      transform.position = new Vector3(myElement.position.x, 0.05F, myElement.position.z);

      if (!WasActive)
      {
        RingAppear = 0;
        WasActive = true;

        Cadran.enabled = true;
        Ring.enabled = true;
      }

      //The animation for moving the ring logically is applied only when the object has been activated

      if (RingAppear<1)
      {
        // The value grows by three times the frame time, so the fade-in takes about a third of a
        // second, then stops at 1.
        RingAppear = Mathf.Min(1, RingAppear + Time.deltaTime*3);

        //cadran always stays at 50% when animating the ring

        Cadran.color = new Color(1, 1, 1, (RingAppear * 0.5f));


        //Brings back the ring to its idling spot

        MatRingInstance.SetFloat("_Weight", Mathf.Lerp(0, 0.035f, RingAppear));
        MatRingInstance.SetFloat("_Size", Mathf.Lerp(0.25f, 0.125f, RingAppear));

      }


    }
    else  //Invalid
    {
      //Resets the flag

      if (WasActive)
      {
        WasActive = false;

        Cadran.enabled = false;
        Ring.enabled = false;        
      }
      
    }
  }

  /// <summary>
  /// Deletes itself
  /// </summary>
  public void Delete()
  {
    // The marker is removed from the player list before being destroyed, so the list never keeps a
    // destroyed entry.
    PlayerController.instance.groundTargets.Remove(this);

    Destroy(gameObject);
  }


  /// <summary>
  /// Gets the target for the ground
  /// </summary>
  /// <returns></returns>
  public float GetTargetY()
  {
    // Tracked objects are checked in the same order as in Update. If nothing is set, the method
    // returns 0.
    if (myCopter!=null)
    {
      return myCopter.transform.position.y;
    }
    else if (myDrone != null)
    {
      return myDrone.transform.position.y;
    }
    else if (myClimber != null)
    {
      return myClimber.transform.position.y;
    }
    else if (myElement!=null)
    {
      return myElement.transform.position.y;
    }

    return 0F;
  }


}
