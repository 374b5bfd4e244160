/*
 * Pressing Space while the keyboard is not frozen saves the position and cycles step through 1, 2
 * and 0. While active, animPos grows by speed per second and drives an animation curve.
 */
using UnityEngine;

public class WorldTakeOffTest : MonoBehaviour
{
	public bool active;
	
	public AnimationCurve animTakeOff;
	public AnimationCurve animLandY;
	public AnimationCurve animLandXZ;
	
	private float animPos = 0;
	
	public float speed = 10;
	
	public int step = 0;
	
	public float endPos = -80;
	
	public GameObject anchorParis;
	
	private Vector3 savedPosition;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Space) && !ManagerGame.keyboardFrozen) {
			savedPosition = transform.position;
			
			active = true;
			step++;
			
			animPos = 0;
			
			// A press during step 2 wraps to 0, which leaves active true but moves nothing.
			if (step > 2) {
				step = 0;
			}
		}
		
		if (active) {
			animPos += Time.deltaTime * speed;
			
			if (step == 1) {
				// Only Y moves, from a fixed start height toward endPos.
				transform.position = new Vector3(transform.position.x, Mathf.Lerp(0.2265625f, endPos, animTakeOff.Evaluate(animPos)), transform.position.z);
			} else if (step == 2) {
				transform.position = Vector3.Lerp (savedPosition, anchorParis.transform.position, animLandXZ.Evaluate (animPos));
				
				// This overwrites Y using its own curve, still starting from the saved position.
				transform.position = new Vector3 (transform.position.x, Mathf.Lerp (savedPosition.y, anchorParis.transform.position.y, animLandY.Evaluate (animPos)), transform.position.z);
			}
		}
	}
}
