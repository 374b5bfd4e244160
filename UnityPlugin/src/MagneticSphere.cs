/*
 * Keeps a trigger volume centred on PlayerController.meanPointRioters and tracks each Props that
 * enters it. Every 2 seconds it gives each tracked prop an impulse of 15 toward that point, tilted
 * upward by one unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class MagneticSphere : MonoBehaviour
	{
		public List<Props> propsInSphere = new List<Props>();
		private float actTimeInterval;
		private float timeInterval = 2f;
		
		
		public void Update() {
			this.transform.position = PlayerController.meanPointRioters;
			// Accumulates frame time; once it passes 2 s it resets to 0, so pulses come roughly
			// every two seconds rather than every frame.
			this.actTimeInterval = this.actTimeInterval + (Time.deltaTime);
			if (this.actTimeInterval > this.timeInterval) {
				this.actTimeInterval = 0f;
				foreach (Props prop in this.propsInSphere) {
					// Adding Vector3.up before normalising lifts the push, so props are drawn
					// toward the point and slightly upward.
					Vector3 direction = (PlayerController.meanPointRioters - prop.transform.position + Vector3.up).normalized;
					prop.propRigidbody.AddForce(direction * 15f, ForceMode.Impulse);
				}
			}
		}
		
		
		public void OnTriggerEnter(Collider other) {
			Props p = other.GetComponent<Props>();
			// The Contains check keeps a prop from being listed twice if it has several colliders
			// or re-enters.
			if (p && !this.propsInSphere.Contains(p)) {
				this.propsInSphere.Add(p);
			}
		}
		
		
		public void OnTriggerExit(Collider other) {
			Props p = other.GetComponent<Props>();
			if (p && this.propsInSphere.Contains(p)) {
				this.propsInSphere.Remove(p);
			}
		}
	}
