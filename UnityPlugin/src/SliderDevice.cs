/*
 * While the Device on this object is lit, SliderPos wraps from 0 to 1 every TotalTime seconds and
 * ContainerSlide's local x follows PositionX; while unlit, it holds still.
 */
using UnityEngine;

public class SliderDevice : MonoBehaviour {
	public AnimationCurve PositionX;
	private float SliderPos;
	public Transform ContainerSlide;
	public float TotalTime = 1;

	void Start () {
		ContainerSlide.localPosition = new Vector3(PositionX.Evaluate(SliderPos), ContainerSlide.localPosition.y, ContainerSlide.localPosition.z);
	}
	
	void Update () {
		if (GetComponent<Device>().Lit) {
			SliderPos = (SliderPos + Time.deltaTime / TotalTime) % 1;
			
			ContainerSlide.localPosition = new Vector3(PositionX.Evaluate(SliderPos), ContainerSlide.localPosition.y, ContainerSlide.localPosition.z);
		}
	}
}
