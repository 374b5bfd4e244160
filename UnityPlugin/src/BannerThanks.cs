/*
 * Slides this banner horizontally from x 109 to x 8 over two seconds once DoAnim starts the
 * coroutine, shaping the motion with an editable curve and leaving y and z unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BannerThanks : MonoBehaviour {

	public AnimationCurve animThanksBanner;

	/// <summary>
	/// This banner's own rect, set in Awake, so each banner animates itself.
	/// </summary>
	private RectTransform thanksRect;

	void Awake() {
		thanksRect = this.GetComponent<RectTransform>();
	}

	public void DoAnim() {
		StartCoroutine(RoutineAnimThanksBanner());
	}

	public IEnumerator RoutineAnimThanksBanner(){
		float actTimeAnim = 0;
		float timeAnim = 2;
		float baseX = 109;
		float endX = 8;
		while (actTimeAnim < timeAnim){
			actTimeAnim += Time.deltaTime;
			if (thanksRect != null) {
				// The curve is sampled at elapsed/2, so a curve running from 0 to 1 moves x from
				// 109 to 8.
				thanksRect.anchoredPosition3D = new Vector3 (Mathf.Lerp (baseX, endX, animThanksBanner.Evaluate (actTimeAnim / timeAnim)), thanksRect.anchoredPosition3D.y, thanksRect.anchoredPosition3D.z);
			}
			yield return null;
		}
		yield break;
	}

}
