using UnityEngine;

/// <summary>
/// Auto aim spec.
/// Add to the object that can be shot
/// </summary>
public class AutoAimSpec : MonoBehaviour {


	/// <summary>
	/// Different kinds of auto aimable.
	/// Filled in inspector
	/// </summary>
	public enum KindsOfAutoAimable{
		DoorDevice = 0,
		CrashDoor,
		BombSlot,
		BossParis,
		Character,
		BossMegaCop
	};


	public KindsOfAutoAimable myKind;
	public float autoAimDistanceMin;
	DoorDevice myDoorDevice;
	CrashDoor myCrashDoor;
	internal float timeBeforeCanAim;
	DramaticDoor dramaticdoor;

	internal float LifeLeft = 1f;

	void Start()
	{
		dramaticdoor = GetComponent<DramaticDoor>();

		switch (myKind)
		{
		case KindsOfAutoAimable.DoorDevice : 
			// Only the DoorDevice kind fetches this, so other kinds leave it null.
			myDoorDevice = GetComponent<DoorDevice>();
			break;
		}

		if (myKind == KindsOfAutoAimable.CrashDoor) {
			myCrashDoor = GetComponent<CrashDoor>();
		}

	}


	/// <summary>
	/// Determines whether this AutoAim can be fired at.
	/// </summary>
	/// <returns><c>true</c> if this instance can be fired at; otherwise, <c>false</c>.</returns>
	public bool CanBeFiredAt(ref bool ExplosiveBoolean, int ExplosivePropsNumber)
	{

		// Result defaults to true, so Character and any kind without a case can always be
		// targeted.
		bool b = true;

		switch (myKind)
		{
			//Door Device
		case KindsOfAutoAimable.DoorDevice : 

			// A door that also has a DramaticDoor is never a target, whatever its power state or
			// the explosives held.
			if(dramaticdoor != null)
			{
				return false;
			}

			// Powered door devices need at least one explosive prop; ExplosiveBoolean is only ever
			// set to true here, so the caller must reset it.
			if (!myDoorDevice.TurnedOn || ExplosivePropsNumber <= 0)
			{
				b = false;
			}
			else
			{
				ExplosiveBoolean = true;
			}
			break;
			
		case KindsOfAutoAimable.CrashDoor:
			
			if (myCrashDoor.collapsed || ExplosivePropsNumber <= 0) 
			{
				b = false;
			}
			else
			{
				ExplosiveBoolean = true;
			}
			break;
			
		case KindsOfAutoAimable.BombSlot:
			
			// Bomb slots check bombs the player carries, not ExplosivePropsNumber.
			if (PlayerController.instance.bombsCarried <= 0)
				b = false;
			else
				ExplosiveBoolean = true;
			
			break;
			
		case KindsOfAutoAimable.BossParis:
			
			if(ExplosivePropsNumber <= 0)
			{
				b= false;
			}
			else
			{
				ExplosiveBoolean = true;
			}
			
			break;

		case KindsOfAutoAimable.BossMegaCop:
			
			if(ExplosivePropsNumber <= 0)
			{
				b= false;
			}
			else
			{
				ExplosiveBoolean = true;
			}
			
			break;


		case KindsOfAutoAimable.Character:
			//can aim
			break;
		}

		return b;
	}





}
