/*
 * Animates a hatch from an open fraction that rises toward 1 while Opened is set and falls toward
 * 0 otherwise. Each animation curve maps that fraction onto the latch lift, the latch spread or
 * the antenna lift. In play mode, Awake links an assigned antenna to the hatch, hides its triggers
 * and records its starting height, which later offsets are measured from. In edit mode, Update
 * pins the hatch to y = 0 and snaps the antenna onto it, so the layout can be previewed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TechHatch : MonoBehaviour {

	[UnityEngine.HideInInspector] public Transform LatchContainer;
	[UnityEngine.HideInInspector] public Transform Latch1;
	[UnityEngine.HideInInspector] public Transform Latch2;
	public ElectricAntenna myAntenna;

	/// <summary>
	/// Both values are multiplied by curve results, so with these defaults a curve value of 1
	/// lowers the latches by 5.25 and spreads them 0.7 apart in each direction.
	/// </summary>
	public float height=-5.25f;
	public float width=-0.7f;

	public bool Opened;
	float OriginalObjectHeight;
	[Range(0f,1f)]
	public float OpenProgress;
	public AnimationCurve LatchHeight;
	public AnimationCurve AntennaHeight;
	public AnimationCurve LatchWidth;

	void Awake(){
		if (Application.isPlaying) {
			if(myAntenna!=null){
				myAntenna.myHatch=this;
				myAntenna.OutOfHatch=false;
				myAntenna.OutOfHatchScale=0.0f;
				OriginalObjectHeight=myAntenna.transform.position.y;
				myAntenna.DisableTriggers();
				// Starts the latches at the full height offset; the first Update then replaces y
				// with height times the curve value.
				LatchContainer.localPosition=Vector3.up*height;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Application.isPlaying) {
			if(Opened){
				if(OpenProgress<1.0f){
					// Opening runs at one unit per second, so it takes one second from closed. Min
					// clamps to exactly 1, which lets the equality check below fire once, on the
					// frame opening completes.
					OpenProgress=Mathf.Min (1.0f,OpenProgress+Time.deltaTime);
					if(OpenProgress==1.0f && myAntenna!=null){
						myAntenna.OutOfHatch=true;
					}
				}
			}else{
				// Closing runs at the same rate but leaves OutOfHatch as it is.
				OpenProgress=Mathf.Max (0.0f, OpenProgress-Time.deltaTime);
			}
			// Keeps the container's x and z and rebuilds y from the curve alone, so no offset
			// builds up across frames.
			LatchContainer.localPosition=new Vector3(LatchContainer.localPosition.x, 0, LatchContainer.localPosition.z)+Vector3.up *height*LatchHeight.Evaluate(OpenProgress);
			Latch1.localPosition=Vector3.forward *width*LatchWidth.Evaluate(OpenProgress);
			Latch2.localPosition=-Vector3.forward *width*LatchWidth.Evaluate(OpenProgress);
			if(myAntenna!=null){
				// The antenna moves twice the latch height per curve unit, measured from its Awake
				// height; for example, a curve value of 0.5 moves it by -5.25.
				myAntenna.transform.position=new Vector3(myAntenna.transform.position.x,OriginalObjectHeight,myAntenna.transform.position.z)+ Vector3.up*height*AntennaHeight.Evaluate(OpenProgress)*2.0f;
			}
		} else {
			// In edit mode the hatch's own position and rotation drive the antenna's x, z and
			// rotation, while the antenna keeps its own height.
			if(myAntenna!=null){
				transform.position=new Vector3(transform.position.x,0,transform.position.z);
				myAntenna.transform.position=new Vector3(transform.position.x,myAntenna.transform.position.y,transform.position.z);
				myAntenna.transform.rotation = transform.rotation;
			}
			LatchContainer.localPosition=new Vector3(LatchContainer.localPosition.x, 0, LatchContainer.localPosition.z)+Vector3.up *height*LatchHeight.Evaluate(OpenProgress);
			Latch1.localPosition=Vector3.forward *width*LatchWidth.Evaluate(OpenProgress);
			Latch2.localPosition=-Vector3.forward *width*LatchWidth.Evaluate(OpenProgress);
		}
	}
}
