/*
 * Makes a water puddle that grows from zero to scale 7 after a one-second delay and records
 * characters inside its trigger. When a conductor prop that is not carried, or was thrown, enters,
 * it sets preElectrified and spreads that flag through connectedElements. That list is filled only
 * by CheckIntersect, which must run before SetElectrified for the flag to spread.
 */
using UnityEngine;
using System.Collections;

public class LDElementWater : MonoBehaviour
{
	public bool preElectrified;
	public bool electrified = false;
	public float damages = 100;
	public float timeDealDamages = 6f;
	public float timeElectrifiedDelay = 1f;
	
	private ArrayList characterInside = new ArrayList();
	
	private ArrayList connectedElements = new ArrayList();

	// Use this for initialization
	void Start ()
	{
		transform.localScale = new Vector3 (0, 0, 0);	
		iTween.ScaleTo (gameObject, iTween.Hash ("scale", new Vector3 (7, 7, 7), "delay", 1f, "time", 4f));
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnTriggerEnter (Collider collisionInfos)
	{
		if (collisionInfos.transform.tag == "Character") {
			characterInside.Add (collisionInfos.gameObject);
		}
		if (!electrified && collisionInfos.GetComponent<Props>() && collisionInfos.GetComponent<Props>().propsType == (int)Props.PropsType.conductor) {
			if (!collisionInfos.GetComponent<Props>().carried || collisionInfos.GetComponent<Props>().thrown) {
				SetElectrified ();
			}
		}
	}
	
	void OnTriggerExit (Collider collisionInfos)
	{
		if (collisionInfos.transform.tag == "Character") {
			int i = 0;
			foreach (GameObject character in characterInside) {
				if (character == collisionInfos.gameObject) {
					// Breaking right after the removal avoids touching the enumerator after the
					// list changes. Only the first match is removed, and OnTriggerEnter can add
					// the same character twice.
					characterInside.RemoveAt (i);
					break;
				}
				i++;
			}
		}
	}
	
	void CheckIntersect ()
	{
		LDElementWater[] elementsWater = FindObjectsOfType<LDElementWater> ();
		foreach (LDElementWater element in elementsWater) {
			// Each overlapping water element other than this one is appended, so calling this
			// again adds duplicates.
			if (element.GetComponent<Collider>().bounds.Intersects (GetComponent<Collider>().bounds) && element != this) {
				connectedElements.Add(element);
			}
		}
	}
	
	void SetElectrified ()
	{
		preElectrified = true;
		foreach (LDElementWater element in connectedElements) {
			// This check stops endless recursion between two elements that list each other.
			if (!element.preElectrified) {
				element.SetElectrified ();
			}
		}
	}
}
