/*
 * Each frame, this picks the placement entry for the current Glossary.Language and shows only the
 * input graphic of the skill selected by SkillRead, at that entry's stored position and scale.
 * ControllerInterface's controller type decides whether the skill's InputPad_ or Input_ transform
 * is placed. Its partner, and both transforms of every other skill, are pushed to local z -5. With
 * EditPosition on, held keys change the chosen entry's position and scale in place, so the tuning
 * stays in Placements for the session.
 */
using UnityEngine;

public class DescInputPlacer : MonoBehaviour
{
	/// <summary>
	/// Compared against DispenserSkillMarkerInfo values cast to int; a value matching none of the
	/// four hides every input transform.
	/// </summary>
	public int			SkillRead;

	/// <summary>
	/// Placed when the controller type is not Keyboard.
	/// </summary>
	public Transform	Input_Dash;
	public Transform	Input_Stomp;
	public Transform	Input_Building;
	public Transform	Input_LTrigger;

	/// <summary>
	/// Placed, with an extra 1.25 scale, when the controller type is Keyboard.
	/// </summary>
	public Transform	InputPad_Dash;
	public Transform	InputPad_Stomp;
	public Transform	InputPad_Building;
	public Transform	InputPad_LTrigger;

	/// <summary>
	/// Needs at least one entry, since Placements[0] is the fallback when no entry's Language
	/// matches.
	/// </summary>
	public DispenserDescInputPlace[]		Placements;

	/// <summary>
	/// When true, the o/l/k/m/u/j keys edit the active entry every frame.
	/// </summary>
	public bool			EditPosition = true;

	void Start ()
	{
		
	}

	/// <summary>
	/// Runs after Update, and reapplies the placement every frame from the current language, skill
	/// and controller type.
	/// </summary>
	void LateUpdate () 
	{
		// Find the correct input setup
		DispenserDescInputPlace		inputPlace = Placements[0];
		// The first matching entry wins; later entries with the same Language are ignored.
		for (int i = 0; i < Placements.Length; ++i)
		{
			if(Placements[i].Language == Glossary.Language)
			{
				inputPlace = Placements[i];
				break;
			}
		}

		// Position it
		if(SkillRead == (int)DispenserSkillMarkerInfo.BUILD)
		{
			// inputPlace refers to the array element because DispenserDescInputPlace is a class,
			// so these edits change Placements itself.
			if(EditPosition)
			{
				// Display description various positions
				if(Input.GetKey("o"))
				{
					// At 0.5 units per second, holding o for one second at 60 fps adds about 60 ×
					// 0.0167 × 0.5 ≈ 0.5 to y. o/l move along y, k/m along x.
					inputPlace.Pos_Building += Vector2.up * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("l"))
				{
					inputPlace.Pos_Building -= Vector2.up * Time.deltaTime * 0.5f;
				}

				if(Input.GetKey("k"))
				{
					inputPlace.Pos_Building -= Vector2.right * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("m"))
				{
					inputPlace.Pos_Building += Vector2.right * Time.deltaTime * 0.5f;
				}

				// u/j change the scale by 0.3 per second with no lower bound, so holding j long
				// enough takes it to zero and below.
				if(Input.GetKey("u"))
				{
					inputPlace.Scale_Building += Time.deltaTime * 0.3f;
				}
				if(Input.GetKey("j"))
				{
					inputPlace.Scale_Building -= Time.deltaTime * 0.3f;
				}
			}

			if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
			{
				// The stored Vector2 maps to local x and z; local y stays 0.
				InputPad_Building.localPosition = new Vector3(inputPlace.Pos_Building.x, 0, inputPlace.Pos_Building.y);
				// The pad graphic is drawn at 1.25 times the stored scale; for example, a stored
				// 0.8 gives 1.0.
				InputPad_Building.localScale = Vector3.one * inputPlace.Scale_Building * 1.25f;
				// The unused transform is hidden by parking it at local z -5; its scale is left as
				// it was.
				Input_Building.localPosition = -Vector3.forward * 5;
			}
			else
			{
				Input_Building.localPosition = new Vector3(inputPlace.Pos_Building.x, 0, inputPlace.Pos_Building.y);
				Input_Building.localScale = Vector3.one * inputPlace.Scale_Building;
				InputPad_Building.localPosition = -Vector3.forward * 5;
			}
		}
		else
		{
			// Not the active skill, so both variants are parked.
			Input_Building.localPosition = -Vector3.forward * 5;
			InputPad_Building.localPosition = -Vector3.forward * 5;
		}

		// The same edit, placement and parking steps as for building, applied to the stomp fields.
		if(SkillRead == (int)DispenserSkillMarkerInfo.STOMP)
		{
			if(EditPosition)
			{
				// Display description various positions
				if(Input.GetKey("o"))
				{
					inputPlace.Pos_Stomp += Vector2.up * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("l"))
				{
					inputPlace.Pos_Stomp -= Vector2.up * Time.deltaTime * 0.5f;
				}
				
				if(Input.GetKey("k"))
				{
					inputPlace.Pos_Stomp -= Vector2.right * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("m"))
				{
					inputPlace.Pos_Stomp += Vector2.right * Time.deltaTime * 0.5f;
				}
				
				if(Input.GetKey("u"))
				{
					inputPlace.Scale_Stomp += Time.deltaTime * 0.3f;
				}
				if(Input.GetKey("j"))
				{
					inputPlace.Scale_Stomp -= Time.deltaTime * 0.3f;
				}
			}

			if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
			{
				InputPad_Stomp.localPosition = new Vector3(inputPlace.Pos_Stomp.x, 0, inputPlace.Pos_Stomp.y);
				InputPad_Stomp.localScale = Vector3.one * inputPlace.Scale_Stomp * 1.25f;
				Input_Stomp.localPosition = -Vector3.forward * 5;
			}
			else
			{
				Input_Stomp.localPosition = new Vector3(inputPlace.Pos_Stomp.x, 0, inputPlace.Pos_Stomp.y);
				Input_Stomp.localScale = Vector3.one * inputPlace.Scale_Stomp;
				InputPad_Stomp.localPosition = -Vector3.forward * 5;
			}
		}
		else
		{
			Input_Stomp.localPosition = -Vector3.forward * 5;
			InputPad_Stomp.localPosition = -Vector3.forward * 5;
		}

		// The same steps, applied to the dash fields.
		if(SkillRead == (int)DispenserSkillMarkerInfo.DASH)
		{
			if(EditPosition)
			{
				// Display description various positions
				if(Input.GetKey("o"))
				{
					inputPlace.Pos_Dash += Vector2.up * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("l"))
				{
					inputPlace.Pos_Dash -= Vector2.up * Time.deltaTime * 0.5f;
				}
				
				if(Input.GetKey("k"))
				{
					inputPlace.Pos_Dash -= Vector2.right * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("m"))
				{
					inputPlace.Pos_Dash += Vector2.right * Time.deltaTime * 0.5f;
				}
				
				if(Input.GetKey("u"))
				{
					inputPlace.Scale_Dash += Time.deltaTime * 0.3f;
				}
				if(Input.GetKey("j"))
				{
					inputPlace.Scale_Dash -= Time.deltaTime * 0.3f;
				}
			}

			if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
			{
				InputPad_Dash.localPosition = new Vector3(inputPlace.Pos_Dash.x, 0, inputPlace.Pos_Dash.y);
				InputPad_Dash.localScale = Vector3.one * inputPlace.Scale_Dash * 1.25f;
				Input_Dash.localPosition = -Vector3.forward * 5;
			}
			else
			{
				Input_Dash.localPosition = new Vector3(inputPlace.Pos_Dash.x, 0, inputPlace.Pos_Dash.y);
				Input_Dash.localScale = Vector3.one * inputPlace.Scale_Dash;
				InputPad_Dash.localPosition = -Vector3.forward * 5;
			}
		}
		else
		{
			Input_Dash.localPosition = -Vector3.forward * 5;
			InputPad_Dash.localPosition = -Vector3.forward * 5;
		}

		// The same steps for the left trigger, which uses the Pos_Trigger and Scale_Trigger
		// fields.
		if(SkillRead == (int)DispenserSkillMarkerInfo.LTRIGGER)
		{
			if(EditPosition)
			{
				// Display description various positions
				if(Input.GetKey("o"))
				{
					inputPlace.Pos_Trigger += Vector2.up * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("l"))
				{
					inputPlace.Pos_Trigger -= Vector2.up * Time.deltaTime * 0.5f;
				}
				
				if(Input.GetKey("k"))
				{
					inputPlace.Pos_Trigger -= Vector2.right * Time.deltaTime * 0.5f;
				}
				if(Input.GetKey("m"))
				{
					inputPlace.Pos_Trigger += Vector2.right * Time.deltaTime * 0.5f;
				}
				
				if(Input.GetKey("u"))
				{
					inputPlace.Scale_Trigger += Time.deltaTime * 0.3f;
				}
				if(Input.GetKey("j"))
				{
					inputPlace.Scale_Trigger -= Time.deltaTime * 0.3f;
				}
			}
			
			if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
			{
				InputPad_LTrigger.localPosition = new Vector3(inputPlace.Pos_Trigger.x, 0, inputPlace.Pos_Trigger.y);
				InputPad_LTrigger.localScale = Vector3.one * inputPlace.Scale_Trigger * 1.25f;
				Input_LTrigger.localPosition = -Vector3.forward * 5;
			}
			else
			{
				Input_LTrigger.localPosition = new Vector3(inputPlace.Pos_Trigger.x, 0, inputPlace.Pos_Trigger.y);
				Input_LTrigger.localScale = Vector3.one * inputPlace.Scale_Trigger;
				InputPad_LTrigger.localPosition = -Vector3.forward * 5;
			}
		}
		else
		{
			// Because this runs every frame, switching SkillRead hides the previous skill's
			// graphic on the next LateUpdate.
			Input_LTrigger.localPosition = -Vector3.forward * 5;
			InputPad_LTrigger.localPosition = -Vector3.forward * 5;
		}
	}
}
