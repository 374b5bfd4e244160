/*
 * A free-flying camera that takes over from the object named "Main Camera". F4 swaps which of the
 * two cameras and audio listeners is enabled. Only while activated does Update read mouse look,
 * WASD or arrow movement, Q/E climbing and the Home cursor toggle. F2 snaps this camera to the
 * main camera. F3 toggles a record mode that, on each active frame, hides building triggers,
 * police sight renderers and the two plant pointers; turning it off re-enables the police
 * renderers and the pointers.
 */
using UnityEngine;

public class ExtendedFlycam : MonoBehaviour
{

    /*
	EXTENDED FLYCAM
 
	FEATURES
		WASD/Arrows:    Movement
		          Q:    Climb
		          E:    Drop
                      Mouse:    Rotate
                      Shift:    Fast movement
                       Ctrl:    Slow movement
                       Home:    Toggle cursor lock
                         F2:    Move to the main camera
                         F3:    Toggle record mode
                         F4:    Toggle the flycam
 */

    private float rotationX = 0.0f;
    /// <summary>
    /// Yaw and pitch in degrees, built up from mouse deltas; both start at zero, not at the
    /// transform's current angles.
    /// </summary>
    private float rotationY = 0.0f;
    private GameObject mainCamera;
    /// <summary>
    /// Set by F4; true while this camera renders in place of the main camera.
    /// </summary>
    private bool activated = false;
    private bool recordMode = false;

    /// <summary>
    /// Degrees per second per unit of mouse axis, because the axis value is multiplied by
    /// Time.deltaTime.
    /// </summary>
    public float cameraSensitivity = 90f;
    public float climbSpeed = 4.0f;
    /// <summary>
    /// Units per second. The factors below multiply it, so with the defaults Shift gives 10 × 3 =
    /// 30 and Ctrl gives 10 × 0.25 = 2.5.
    /// </summary>
    public float normalMoveSpeed = 10.0f;
    public float slowMoveFactor = 0.25f;
    public float fastMoveFactor = 3.0f;

    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        // Found by name once. F2 and F4 dereference it, so an object with exactly this name must
        // exist when Start runs.
        mainCamera = GameObject.Find("Main Camera");
    }

    void Update()
    {
        if(activated)
        {
            // More comfy camera move
            rotationX += Input.GetAxis("Mouse X") * cameraSensitivity * Time.deltaTime;
            rotationY += Input.GetAxis("Mouse Y") * cameraSensitivity * Time.deltaTime;
            // Pitch is held within ±90 degrees so the view cannot flip over the top.
            rotationY = Mathf.Clamp(rotationY, -90, 90);

            // Yaw is applied about the world up axis first, then pitch about the resulting left
            // axis. Reversing the order would roll the view when turning while looking up or down.
            transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
            transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);
   
            // Shift is checked before Ctrl, so holding both moves fast. While
            // ManagerGame.keyboardFrozen is set, neither modifier branch is taken and movement
            // falls to the normal-speed branch.
            if ((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && !ManagerGame.keyboardFrozen)
            {
                transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
            }
            else if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && !ManagerGame.keyboardFrozen)
            {
                transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
            }
            else
            {
                transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;
            }

            // Climb and drop use the camera's own up axis, so they tilt with pitch; holding both
            // keys cancels out.
            if (Input.GetKey(KeyCode.Q) && !ManagerGame.keyboardFrozen) { transform.position += transform.up * climbSpeed * Time.deltaTime; }
            if (Input.GetKey(KeyCode.E) && !ManagerGame.keyboardFrozen) { transform.position -= transform.up * climbSpeed * Time.deltaTime; }

            if (Input.GetKeyDown(KeyCode.Home) && !ManagerGame.keyboardFrozen) 
            {
                Cursor.lockState = (Cursor.lockState == CursorLockMode.Locked) ? CursorLockMode.None : CursorLockMode.Locked;
            }
            // Runs every frame while active, so triggers and detectors that appear after F3 is
            // pressed are hidden too.
            if (recordMode)
            {
                // We hide the triggers of buildings
                GameObject[] buildingTriggers = GameObject.FindGameObjectsWithTag("BuildingTrigger");
                foreach (GameObject Building in buildingTriggers)
                {
                    Building.GetComponent<Renderer>().enabled = false;
                }
                
                // We hide police sights
                PoliceDetector[] PolicesDetectors = FindObjectsOfType<PoliceDetector>();
                foreach (PoliceDetector pd in PolicesDetectors)
                {
                    pd.GetComponent<Renderer>().enabled = false;
                }
                // These lookups require GoToPoint and AimPoint, with the named children, to exist
                // in the scene.
                GameObject.Find("GoToPoint").transform.FindChild("PlantPointer").gameObject.SetActive(false);
                GameObject.Find("AimPoint").transform.FindChild("PlantPointerThrow").gameObject.SetActive(false);
            }
		} 
        // F2 and the toggles below are read even when the flycam is off.
        if (Input.GetKeyDown(KeyCode.F2))
        {
            transform.position = mainCamera.transform.position;
            transform.rotation = mainCamera.transform.rotation;
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            if (recordMode)
            {
                recordMode = false;
                // We show police sights again
                PoliceDetector[] PolicesDetectors = FindObjectsOfType<PoliceDetector>();
                foreach (PoliceDetector pd in PolicesDetectors)
                {
                    pd.GetComponent<Renderer>().enabled = true;
                }
                GameObject.Find("GoToPoint").transform.FindChild("PlantPointer").gameObject.SetActive(true);
                GameObject.Find("AimPoint").transform.FindChild("PlantPointerThrow").gameObject.SetActive(true);
            }
            else
            {
                recordMode = true;
            }
        }
        // Enables this camera and listener and disables the main camera's object and listener, or
        // the reverse, so one audio listener is active at a time. The cursor is hidden while
        // flying.
        if (Input.GetKeyDown(KeyCode.F4))
        {
            if (activated)
            {
                activated = false;
                GetComponent<Camera>().enabled = false;

                mainCamera.SetActive(true);

                GetComponent<AudioListener>().enabled = false;
                mainCamera.GetComponent<AudioListener>().enabled = true;
                Cursor.visible = true;
            }
            else
            {
                activated = true;
                GetComponent<Camera>().enabled = true;

                mainCamera.SetActive(false);

                GetComponent<AudioListener>().enabled = true;
                mainCamera.GetComponent<AudioListener>().enabled = false;
                Cursor.visible = false;
            }
        }
    }
}
