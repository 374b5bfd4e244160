/*
 * Menu element whose hover state is set from outside through HoverMouse and UnHoverMouse. It eases
 * a 10% scale bump in and out and can play a bounce on a cancel button's four children. Flags pick
 * extra roles: district points find a LevelSelector on their parent, and head stickers detach from
 * their parent and then follow it.
 */
using UnityEngine;

public class MenuMouseButton : MonoBehaviour {
	public bool BumpOnHover;
	private float RefScale;
	private float HoverProgress;
	private bool Hover;

	public bool FirstOption;
	[ConditionalHide ("FirstOption",true)]
	public int OptionChosen;
	public bool PosterOption;
	[ConditionalHide ("PosterOption",true)]
	public int PosterChosen;
	public bool HeadSticker;
	internal Transform mySticker;
	public bool DistrictPoint;
	[ConditionalHide ("DistrictPoint",true)]
	public LevelSelector mySelector;
	public bool Panelbutton;

	//FOR GaugeCans
	public bool GaugeCan;

	//FOR MENU CANCEL:
	public bool MenuCancel;
	Transform MenuCancelButton,MenuCancelCircle,MenuCancelStain1,MenuCancelStain2;
	public AnimationCurve HoverButton;
	float ButtonBounce;

	void Start()
	{
		if (DistrictPoint)
		{
			mySelector = transform.parent.GetComponent <LevelSelector>();
		}

		//SET MENU CANCEL ANIM:
		if (MenuCancel)
		{
			// MenuCancel needs at least four children, in this order.
			MenuCancelButton = transform.GetChild(0);
			MenuCancelCircle = transform.GetChild(1);
			MenuCancelStain1 = transform.GetChild(2);
			MenuCancelStain2 = transform.GetChild(3);
		}
	}

	void Update () {
		//MENU CANCEL ANIM:
		if (MenuCancel && ButtonBounce > 0f)
		{
			// Counts down from 1 to 0 over 0.6 seconds. Each part's scale is its base size times
			// the curve value.
			ButtonBounce = Mathf.Max (0f,ButtonBounce - Time.deltaTime / 0.6f); 
			MenuCancelButton.localScale = Vector3.one * 0.3f * HoverButton.Evaluate(ButtonBounce);
			MenuCancelCircle.localScale = Vector3.one * 0.3f * HoverButton.Evaluate (ButtonBounce);
			MenuCancelStain1.localScale = Vector3.one * 0.4477828f * HoverButton.Evaluate (ButtonBounce);
			MenuCancelStain2.localScale = Vector3.one * 0.4477828f * HoverButton.Evaluate (ButtonBounce);
		}

		if (HeadSticker && mySticker != null)
		{
			transform.position = mySticker.transform.position; 
		}
		if (Hover)
		{
			if (HoverProgress < 1f)
			{
				HoverProgress = Mathf.Min (1f, HoverProgress + Time.deltaTime * 5f);
				// Progress reaches 1 after 0.2 seconds, and at 1 the scale is RefScale × 1.1.
				transform.localScale = Vector3.one * RefScale * (1f + HoverProgress * 0.1f); 
			}
		}
		else
		{
			if (HoverProgress > 0f)
			{
				HoverProgress = Mathf.Max (0f, HoverProgress - Time.deltaTime * 5f);
				transform.localScale = Vector3.one * RefScale * (1f + HoverProgress * 0.1f); 
			}
		}
	}
	public void HoverMouse()
	{
		if (BumpOnHover && !Hover)
		{
			// Divides out the current bump to recover the base scale, so hovering again mid-fade
			// doesn't compound it. For example, a scale of 1.05 at progress 0.5 gives RefScale
			// 1.0.
			RefScale = transform.localScale.x / (1f + HoverProgress * 0.1f); 
			Hover = true; 
		}
		//for menu cancel effect anim play
		if (MenuCancel)
		{
			ButtonBounce = 1f; 	
		}
	}
	public void UnHoverMouse ()
	{
		if (Hover)
		{
			Hover = false; 
		}
	}
	public bool CanSelectPoster ()
	{
		// Needs a SpriteRenderer; a fully transparent sprite counts as not selectable.
		return GetComponent <SpriteRenderer>().color.a > 0f;
	}
	public void SelectHeadSticker()
	{
		if (transform.parent != null)
		{
			// The former parent is kept so that Update can follow its position. With no parent,
			// the 0.3 scale is in world units.
			mySticker = transform.parent; 
			transform.parent = null; 
			transform.localScale = Vector3.one * 0.3f; 
		}
	}
}
