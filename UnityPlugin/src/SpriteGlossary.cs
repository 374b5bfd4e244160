/*
 * Swaps a SpriteRenderer's sprite and adjusts its pose per language, and shows or hides it by
 * controller type. In the editor, Update captures the original pose, labels each
 * SpriteLocalisation slot with its language, and previews the slot that has Tester set, falling
 * back to English. At play start, Awake restores the captured pose and lets the slot matching
 * Glossary.Language apply its sprite and offsets. During play, Update toggles the renderer when
 * the controller type changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteGlossary : MonoBehaviour
{
	public bool BothPCAndGamePad;

	public bool PC_Tuto;

	public bool ResetOriginalPosition;

	public Vector3 OriginalPosition;

	public Quaternion OriginalRotation;

	[Space(20f)]
	public SpriteLocalisation Spr_EN;

	public SpriteLocalisation Spr_FR;

	public SpriteLocalisation Spr_GE;

	public SpriteLocalisation Spr_KO;

	public SpriteLocalisation Spr_SP;

	public SpriteLocalisation Spr_PO;

	public SpriteLocalisation Spr_RU;

	public SpriteLocalisation Spr_JP;

	public SpriteLocalisation Spr_IT;

	internal ControllerInterface.ControllerType myCI;

	private void Awake()
	{
		if (Application.isPlaying)
		{
			if (PC_Tuto)
			{
				// Starting at Keyboard means the first play-mode toggle happens only once the
				// controller type differs from Keyboard.
				myCI = ControllerInterface.ControllerType.Keyboard;
			}
			base.transform.position = OriginalPosition;
			base.transform.rotation = OriginalRotation;
			SpriteRenderer component = GetComponent<SpriteRenderer>();
			Spr_EN.ShowSprite(component, base.transform);
			Spr_FR.ShowSprite(component, base.transform);
			Spr_GE.ShowSprite(component, base.transform);
			Spr_KO.ShowSprite(component, base.transform);
			Spr_SP.ShowSprite(component, base.transform);
			Spr_PO.ShowSprite(component, base.transform);
			Spr_RU.ShowSprite(component, base.transform);
			Spr_JP.ShowSprite(component, base.transform);
			Spr_IT.ShowSprite(component, base.transform);
		}
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			// A zero position counts as not yet captured, so it is recorded again on each editor
			// frame.
			if (ResetOriginalPosition || OriginalPosition == Vector3.zero)
			{
				ResetOriginalPosition = false;
				OriginalPosition = base.transform.position;
				OriginalRotation = base.transform.rotation;
				if (Spr_EN.sprite == null)
				{
					Spr_EN.sprite = GetComponent<SpriteRenderer>().sprite;
				}
			}
			Spr_EN.language = Glossary.LanguageGlossary.English;
			Spr_FR.language = Glossary.LanguageGlossary.French;
			Spr_GE.language = Glossary.LanguageGlossary.German;
			Spr_KO.language = Glossary.LanguageGlossary.Korean;
			Spr_SP.language = Glossary.LanguageGlossary.Spanish;
			Spr_PO.language = Glossary.LanguageGlossary.Portuguese;
			Spr_RU.language = Glossary.LanguageGlossary.Russian;
			Spr_JP.language = Glossary.LanguageGlossary.Japanese;
			Spr_IT.language = Glossary.LanguageGlossary.Italian;
			// The pose is reset before Test because Test adds its offsets on top of the current
			// transform.
			base.transform.position = OriginalPosition;
			base.transform.rotation = OriginalRotation;
			Transform transform = base.transform;
			// Slots are tried in the order FR, GE, IT, JP, KO, PO, RU, SP, and the first with
			// Tester set stops the chain; English is shown only when none is set and it has a
			// sprite.
			if (!Spr_FR.Test(transform) && !Spr_GE.Test(transform) && !Spr_IT.Test(transform) && !Spr_JP.Test(transform) && !Spr_KO.Test(transform) && !Spr_PO.Test(transform) && !Spr_RU.Test(transform) && !Spr_SP.Test(transform) && Spr_EN.sprite != null)
			{
				GetComponent<SpriteRenderer>().sprite = Spr_EN.sprite;
				Spr_EN.Test(transform);
			}
		}
		else if (myCI != ControllerInterface.Instance.controllerType)
		{
			myCI = ControllerInterface.Instance.controllerType;
			if (!BothPCAndGamePad)
			{
				// Parsed as (type is GamePad) == !PC_Tuto: gamepad sprites show on GamePad, and PC
				// tutorial sprites show on any other type.
				GetComponent<SpriteRenderer>().enabled = myCI == ControllerInterface.ControllerType.GamePad == !PC_Tuto;
			}
		}
	}
}
