/*
 * Damages CuteRioter components on "Character"-tagged colliders when they enter this trigger. If
 * WorkOnStay is set, it also damages them on each physics step they stay. Characters whose
 * hitshine is nonzero are skipped.
 */
using UnityEngine;
using System.Collections;

public class DamageTrigger : MonoBehaviour {
	public int DamageDeal = 4;
	public bool WorkOnStay = false;
	
	public int Limitator = -1;
	int LimitLeft = 0;
	
	public void OnTriggerEnter (Collider col) {
		if(col.tag=="Character"){
			CuteRioter CR = col.GetComponent<CuteRioter>();
			if(CR != null)if(CR.hitshine==0)
				if(Limitator == -1 || LimitLeft<Limitator){
					CR.DamagesReceived(DamageDeal,gameObject);
					if(Limitator != -1){
						LimitLeft++;
						// With Limitator 2, the second hit makes LimitLeft 2. That blocks every
						// character on this trigger until the one-second coroutine resets the
						// count.
						if(LimitLeft>= Limitator)StartCoroutine(CooldownLimit());
					}
				}
		}
	}
		
		IEnumerator CooldownLimit (){
			yield return new WaitForSeconds(1f);
			LimitLeft = 0;
		}
		
	
	public void OnTriggerStay (Collider col) {
		if(WorkOnStay && col.tag=="Character"){
			CuteRioter CR = col.GetComponent<CuteRioter>();
			if(CR != null)if(CR.hitshine==0)
				if(Limitator == -1 || LimitLeft<Limitator){
				CR.DamagesReceived(DamageDeal,gameObject);

					if(Limitator != -1){
						LimitLeft++;
						if(LimitLeft>= Limitator)StartCoroutine(CooldownLimit());
					}
				}
		}
	}
}
