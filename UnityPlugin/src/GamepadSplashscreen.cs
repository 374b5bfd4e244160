/*
 * Runs a timed splash screen, then asks the shared fade transition to load "MenuFinal". Awake
 * stores the arrows' and controller's starting positions and the text colour, then calls Update
 * once so the curve-driven start pose is applied before the first rendered frame. Each frame, one
 * progress value (ControllerPos) drives the text, ray alpha, arrow scale and controller motion
 * through their curves. A separate looping value makes the arrows bounce.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamepadSplashscreen : MonoBehaviour {
	public RectTransform ArrowLeft, ArrowRight;
	public float ArrowAmplitude = 10f, ArrowTime = 0.6f;
	public AnimationCurve ArrowCurve;
	float ArrowBounce;
	float DefaultArrowPos;

	public RectTransform Controller, GodRays, TextRect;
	public Image GodRayImg;
	public Text Info;

	public float ControllerTime = 1.0f;
	public AnimationCurve ControllerPosCurve, ControllerScaCurve, ArrowScaleCurve, RayAlphaCurve, TextScaleCurve, TextAlphaCurve, TextShineCurve;
	float ControllerPos;
	public float ControllerAmplitude;
	float DefaultControllerPos;
	Color originalTextColor;

	void Awake()
	{
		DefaultArrowPos = ArrowLeft.anchoredPosition.x;
		DefaultControllerPos = Controller.anchoredPosition.y;
		originalTextColor = Info.color;
		Update();
	}
	float AlarmBeforeTransition = 3f;
	void Start () {
	}
	
	void Update () {
		Color aimtex = Color.Lerp(originalTextColor, Color.white, TextShineCurve.Evaluate (ControllerPos));
		GodRayImg.color = new Color (GodRayImg.color.r, GodRayImg.color.g, GodRayImg.color.b, RayAlphaCurve.Evaluate (ControllerPos));
		GodRays.Rotate (Vector3.forward, Time.deltaTime * 50f);
		
		Info.color = new Color (aimtex.r, aimtex.g, aimtex.b, TextAlphaCurve.Evaluate (ControllerPos));
		TextRect.localScale = Vector3.one * TextScaleCurve.Evaluate (ControllerPos); 
		// Wraps into [0,1) and completes one bounce every ArrowTime seconds, so the arrows loop
		// forever.
		ArrowBounce = (ArrowBounce + Time.deltaTime / ArrowTime) % 1;
		ArrowLeft.anchoredPosition = new Vector2 (DefaultArrowPos + ArrowAmplitude * ArrowCurve.Evaluate (ArrowBounce), ArrowLeft.anchoredPosition.y);
		// The right arrow mirrors the left one around x = 0 by negating both the stored position
		// and the bounce offset.
		ArrowRight.anchoredPosition = new Vector2 (- DefaultArrowPos - ArrowAmplitude * ArrowCurve.Evaluate (ArrowBounce), ArrowRight.anchoredPosition.y);
		float a = ArrowScaleCurve.Evaluate (ControllerPos);
		ArrowLeft.localScale = Vector3.one * a;
		ArrowRight.localScale = Vector3.one * a;

		// This value is never clamped and keeps rising past 1 after ControllerTime seconds. Once
		// it passes a curve's last key, that curve's wrap mode sets what it returns.
		ControllerPos += Time.deltaTime / ControllerTime;
		Controller.anchoredPosition = new Vector2 (Controller.anchoredPosition.x, DefaultControllerPos + ControllerPosCurve.Evaluate (ControllerPos) * ControllerAmplitude);
		float b = ControllerScaCurve.Evaluate (ControllerPos);
		// Squash and stretch: width grows as height shrinks, so b = 0.2 gives a scale of (1.2,
		// 0.8, 1).
		Controller.localScale = new Vector3(1f + b, 1f - b, 1f);

		AlarmBeforeTransition -= Time.deltaTime;
		// After three seconds, or on any held key, the transition is requested. Once the timer has
		// run out, this condition stays true on every later frame.
		if (AlarmBeforeTransition <= 0f || Input.anyKey) {
			if (FadeTransitionScript.ToUse != null)
			{
				FadeTransitionScript.ToUse.PlayTransition("MenuFinal", false); 
			}
		}
	}
}
