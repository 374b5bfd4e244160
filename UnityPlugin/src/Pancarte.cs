/*
 * A rioter's sign bobs and sways on a looping sine phase and scales in or out, after a short
 * random delay, as the camera's fight timer turns on or off. Awake zeroes its size, Start draws
 * random motion values and caches the parent CuteRioter, and Update shrinks the sign and removes
 * it once that carrier dies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pancarte : MonoBehaviour {

	public AnimationCurve AppearCurve;
	public AnimationCurve HeightCurve;

	private float scale;
	private float TiltForce;
	private float Angle;
	private float MoveSpeed;
	private float Height;
	private float latency;
	private CuteRioter carrier;

	private float Side = 0.2f;
	private bool Carried;
	private bool CanBeSeen = true;
	private bool active = true;

	void Awake () {
		transform.localScale = Vector3.zero;
		Destroy(GetComponent<BoxCollider>());
		Carried = true;
	}


	void Start () {
		Angle = Random.Range(0f, Mathf.PI * 2f);
		MoveSpeed = Random.Range(0.8f,2f);
		Height = Random.Range(0.5f,1f);
		TiltForce = Random.Range(0.5f,1.5f);
		if (Carried) carrier = transform.parent.GetComponent<CuteRioter>();
    }

    void Update() {
        if (Carried) {
			Angle = (Angle + Time.deltaTime * 5.0f * MoveSpeed) % (Mathf.PI * 2f);
			// Height above the carrier runs from 0.4 up to 0.4 + 0.6 × Height; with Height 1 and a
			// curve output of 0.5, the sign sits at 0.7.
			transform.localPosition = new Vector3(Side, 0.4f + HeightCurve.Evaluate(Mathf.Abs(Mathf.Sin(Angle))) * 0.6f * Height, 0);
			transform.localRotation = Quaternion.Euler((Vector3.forward + Vector3.up) * TiltForce * 10f * Mathf.Sin(Angle));

			bool Think = CanBeSeen;
			if (AnarCam.instance.InFightTimer != 0) CanBeSeen = false;
			else CanBeSeen = true;
			// The else belongs to if (CanBeSeen), so a new delay is drawn only when visibility
			// flips while the sign is fully grown or fully hidden.
			if (Think != CanBeSeen) if ((scale == 1 || scale == 0) ) if (CanBeSeen) latency = Random.Range(0, 0.5f);
			else latency = Random.Range(0, 0.15f); 
			
			latency = Mathf.Max(0, latency - Time.deltaTime);
			if (active) { 
				if (carrier.alive == false) active = false;
				if (latency == 0) if (CanBeSeen) { if (scale < 1) {scale = Mathf.Min(1, scale + Time.deltaTime * 3); transform.localScale = Vector3.one * AppearCurve.Evaluate(scale); } }
				else if (scale > 0) { scale = Mathf.Max(0, scale - Time.deltaTime * 4); transform.localScale = Vector3.one * AppearCurve.Evaluate(scale); } 
			} else {
				if (scale > 0) { scale = Mathf.Max(0, scale - Time.deltaTime * 4); transform.localScale = Vector3.one * AppearCurve.Evaluate(scale); }
				else {
					Destroy(gameObject);
					PlayerController.instance.Pancartes.Remove(transform);
				}
			}
		}
    }
}
