/*
 * Runs one-shot scene-preparation passes in the editor, driven by inspector checkboxes on the same
 * object as an AnarCam. Update does nothing while the game is playing. Each pass clears its own
 * flag when it runs, so ticking a box triggers it once. CleanAll runs the background-layer and
 * light-shadow passes immediately, then sets the other flags so the animator, road-tag and
 * recenter passes run further down in the same Update call. While Enabled is set, each editor
 * update copies camera angles into AnarCam, rebuilds its CinematicPoints array and draws debug
 * lines for each point.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnarCam_Editor : MonoBehaviour
{
    /// <summary>
    /// Unlike the cleanup flags, this one is never reset, so the camera sync and drawing repeat on
    /// every editor update while it stays ticked.
    /// </summary>
    public bool Enabled;


    [Header("Nettoyage")]
    public bool CleanAll;
    [Header("Sous catégories")]

	public bool ApplyRoadTag;

    public bool RecenterCamera;

	public bool CleanUselessAnimators;
    /// <summary>
    /// Only has an effect together with CleanUselessAnimators, because the animator pass reads it
    /// before it is cleared further down in Update.
    /// </summary>
    public bool RemoveBackBuildingScripts;

        bool CleanBuildings;
	// Update is called once per frame
	void Update ()
    {
		if (Application.isPlaying)
			return;
		// The flags set here are read by later blocks in this same method, so order matters: those
		// blocks must stay below this one for CleanAll to finish in a single update.
		if (CleanAll) {
			ApplyBackBuildingLayer();
			CleanAll=false;
			ApplyRoadTag=true;
			RecenterCamera=true;
			CleanUselessAnimators=true;
			RemoveBackBuildingScripts=true;
			CleanBuildings=true;
			CleanBuildingLightShadows();
			// Removes the AudioSource component from the object named "AnarTech", if both exist.
			if (GameObject.Find("AnarTech") && GameObject.Find("AnarTech").GetComponent<AudioSource>())
				DestroyImmediate(GameObject.Find("AnarTech").GetComponent<AudioSource>());
		}
	   
        if (Enabled)
        {
            if (GameObject.Find("CamPoints")) {
				// The camera angle setup is taken from a TimeScoreRef on the "CamPoints" object
				// when it has one; otherwise AnarCam keeps its current angles.
				TimeScoreRef myTSR=GameObject.Find("CamPoints").GetComponent<TimeScoreRef>();
				if (myTSR!=null) {
					GetComponent<AnarCam>().AngleCameraX=myTSR.CameraXAngleSetup;
					GetComponent<AnarCam>().AngleCameraY=myTSR.CameraYanglesetup;
				}
			}

            System.Collections.Generic.List<Transform> Cinematic = new System.Collections.Generic.List<Transform>();
            AnarCam observer = GetComponent<AnarCam>();
            if (GameObject.Find("CamPoints"))
            {
                Transform CP = GameObject.Find("CamPoints").transform;
                for (int i = 0; i < CP.childCount; i++)
                {
                    // Only direct children of "CamPoints" that carry a CameraIntroPoint with
                    // IntroCutscene set are kept, in child order.
                    if (CP.GetChild(i).GetComponent<CameraIntroPoint>() && CP.GetChild(i).GetComponent<CameraIntroPoint>().IntroCutscene)
                        Cinematic.Add(CP.GetChild(i));
                }
                // The array is replaced on every update while Enabled, so edits to the points show
                // up at once.
                observer.CinematicPoints = Cinematic.ToArray();
            }
            else
            {
                // A single null entry makes the drawing loop below stop at once.
                observer.CinematicPoints = new Transform[1];
                observer.CinematicPoints[0] = null;
            }

            for (int i = 0; i < observer.CinematicPoints.Length; i++)
            {
                // Stopping here only ends the drawing; the cleanup passes below still run this
                // frame.
                if (observer.CinematicPoints[i] == null)
                    break;
                // Each cinematic point must have at least one child, which serves as the other end
                // of the line; GetChild(0) throws otherwise.
                Debug.DrawLine(observer.CinematicPoints[i].transform.position, observer.CinematicPoints[i].transform.GetChild(0).position);
                Color col = new Color(0.65f, 0.65f, 1);
                // These three lines draw a unit step along each end's forward axis and join the
                // two tips, showing how the two facings relate.
                Debug.DrawLine(observer.CinematicPoints[i].transform.position, observer.CinematicPoints[i].transform.position + observer.CinematicPoints[i].transform.forward, col);
                Debug.DrawLine(observer.CinematicPoints[i].transform.GetChild(0).position, observer.CinematicPoints[i].transform.GetChild(0).position + observer.CinematicPoints[i].transform.GetChild(0).forward, col);
                Debug.DrawLine(observer.CinematicPoints[i].transform.position + observer.CinematicPoints[i].transform.forward, observer.CinematicPoints[i].transform.GetChild(0).position + observer.CinematicPoints[i].transform.GetChild(0).forward, col);
            }
            
        }
		if(CleanUselessAnimators) {
			int Counter = 0;
			int CounterBB=0;
			CleanUselessAnimators=false;
            // The search only returns active objects carrying the "BackgroundBuilding" tag.
            GameObject[] Background=  GameObject.FindGameObjectsWithTag("BackgroundBuilding");
			for (int i = 0; i < Background.Length; i++) {
				if (Background[i].GetComponent<Animator>())  {
					DestroyImmediate(Background[i].GetComponent<Animator>());
					Counter++;
				}
                
                if (RemoveBackBuildingScripts && Background[i].GetComponent<ShowBackgroundBuilding>()){
                    DestroyImmediate(Background[i].GetComponent<ShowBackgroundBuilding>());
                    CounterBB++;
                }

                Background[i].tag="BackgroundBuilding";
				Background[i].isStatic=false;
				// This is the same layer ApplyBackBuildingLayer assigns, so both passes leave
				// background buildings in a consistent state.
				Background[i].layer=16;
            }
            // This second sweep covers animators anywhere in the scene, not only on tagged
            // background objects.
            Animator[] Anims=GameObject.FindObjectsOfType<Animator>();
			for (int i = 0; i < Anims.Length; i++) {
				if (Anims[i].transform.gameObject.name=="Halo") {
					DestroyImmediate(Anims[i]);
					// A "Halo" animator adds two to the counter, so the logged total can be larger
					// than the number of components removed.
					Counter+=2;
				}
				else if (Anims[i].gameObject.name.Length>=8 && Anims[i].gameObject.name.Substring(0,8)=="immeuble") {
					DestroyImmediate(Anims[i]);
					Counter ++;
				}
			}
			// The log lines only appear when something was actually removed.
			if (Counter!=0)
				Debug.Log(Counter.ToString()+" animators ont été supprimés, bravo!")	;
			if (CounterBB!=0)
				Debug.Log(CounterBB.ToString()+" scripts de backbuilding ont été retirés.");
		}
		if (RemoveBackBuildingScripts) {
			RemoveBackBuildingScripts=false;
		}
		if (ApplyRoadTag) {
			ApplyRoadTag=false;
             GameObject[] objects = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
			for (int i = 0; i < objects.Length; i ++) {
				
				// Contains matches anywhere in the name, so "CulDeSac" alone already covers
				// "RouteCulDeSac" and any name with a prefix or suffix.
				if (objects[i].name.Contains("RouteDroite") || objects[i].name.Contains("RouteCarrefour") || objects[i].name.Contains("RouteIntersection") || objects[i].name.Contains("RouteVirage") || objects[i].name.Contains("RouteCulDeSac") || objects[i].name.Contains("CulDeSac")  || objects[i].name.Contains("RouteCroisement")) 
				{
					objects[i].tag="Road";
				}

				// The check is strictly greater than four, so "sol_01" matches but a name that is
				// exactly "sol_" does not.
				if (objects[i].name.Length> 4 && objects[i].name.Substring(0,4)=="sol_") {
					if (objects[i].GetComponent<Animator>()) 
						DestroyImmediate(objects[i].GetComponent<Animator>());
					objects[i].layer=16;
				}
			}

            // This must run after the tagging loop. Otherwise a name such as "RouteDroite_Sable"
            // would end up tagged Road. It also untags matching objects that were tagged Road
            // before this pass ran.
            GameObject[] FindAll=GameObject.FindGameObjectsWithTag ("Road");
			for (int i = 0; i < FindAll.Length; i ++) {
				if (FindAll[i].name.Contains("Sable"))
					FindAll[i].tag="Untagged";
				if (FindAll[i].name.Contains("Plage"))
					FindAll[i].tag="Untagged";
			}
		}

		if (RecenterCamera) {
			RecenterCamera=false;
			// The childCount check prevents the division below from running with zero children.
			if(GameObject.Find("RiotersAtStart")==true && GameObject.Find("RiotersAtStart").transform.childCount > 0) {
				Transform OriginalPoint=GameObject.Find("RiotersAtStart").transform;
				Vector3 CenterPoint=Vector3.zero;
				for (int i = 0; i < OriginalPoint.childCount; i++) {
					CenterPoint+=OriginalPoint.GetChild(i).position;
				}
				// The centre is the plain average of the children's positions. For example,
				// children at (0,0,0) and (4,0,2) give (2,0,1).
				CenterPoint/=(float)OriginalPoint.childCount;
				GetComponent<AnarCam>().CameraCrowdCenter=CenterPoint;
			}
		}
	}

    /// <summary>
    /// Turns off both shadow receiving and shadow casting on every renderer under a Building whose
    /// object name contains "_light". A renderer is only counted while it still receives shadows,
    /// so a second run skips renderers it has already handled.
    /// </summary>
    public void CleanBuildingLightShadows()
    {
        Building[] buildings = GameObject.FindObjectsOfType<Building>();
        int Counter = 0;
        for (int i = 0; i < buildings.Length; i++)
        {
            Renderer[] myRD = buildings[i].transform.GetComponentsInChildren<Renderer>();
            for (int j = 0; j < myRD.Length; j++)
            {
                if (myRD[j].gameObject.name.Contains("_light") && myRD[j].receiveShadows)
                {
                    myRD[j].receiveShadows = false;
                    myRD[j].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    Counter++;
                }
            }
        }
        if (Counter > 0)
            Debug.Log(Counter.ToString() + " lights in buildings shadows deactivated");
    }

	/// <summary>
	/// Draws a wire pyramid with its apex at point and a square base one unit along direction. The
	/// base corners lie 0.5 from the base centre, along the diagonals of side and its cross product
	/// with direction. side must not be parallel to direction; otherwise the cross product is zero
	/// and the square collapses.
	/// </summary>
	void DrawArrow(Vector3 point, Vector3 direction, Vector3 side)
	{
		Debug.DrawLine (point, point + direction.normalized + (Vector3.Cross (direction, side).normalized + side).normalized * 0.5f);
		Debug.DrawLine (point, point + direction.normalized + (Vector3.Cross (direction, side).normalized - side).normalized * 0.5f);
		Debug.DrawLine (point, point + direction.normalized + (-Vector3.Cross (direction, side).normalized + side).normalized * 0.5f);
		Debug.DrawLine (point, point + direction.normalized + (-Vector3.Cross (direction, side).normalized - side).normalized * 0.5f);
		Debug.DrawLine (point + direction.normalized + (-Vector3.Cross (direction, side).normalized - side).normalized * 0.5f, point + direction.normalized + (Vector3.Cross (direction, side).normalized - side).normalized * 0.5f);
		Debug.DrawLine (point + direction.normalized + (-Vector3.Cross (direction, side).normalized + side).normalized * 0.5f, point + direction.normalized + (Vector3.Cross (direction, side).normalized + side).normalized * 0.5f);
		Debug.DrawLine (point + direction.normalized + (Vector3.Cross (direction, side).normalized + side).normalized * 0.5f, point + direction.normalized + (Vector3.Cross (direction, side).normalized - side).normalized * 0.5f);
		Debug.DrawLine (point + direction.normalized + (-Vector3.Cross (direction, side).normalized + side).normalized * 0.5f, point + direction.normalized + (-Vector3.Cross (direction, side).normalized - side).normalized * 0.5f);
	}


	/// <summary>
	/// Draws six pyramids whose apexes sit one unit from pos along each axis and whose bases lie
	/// farther out, so together they point inward at pos.
	/// </summary>
	public void DrawFocus(Vector3 pos)
	{
		DrawArrow(pos+ Vector3.right, Vector3.right,Vector3.up);
		DrawArrow(pos - Vector3.right, -Vector3.right,Vector3.up);
		DrawArrow(pos + Vector3.forward, Vector3.forward,Vector3.up);
		DrawArrow(pos - Vector3.forward, -Vector3.forward,Vector3.up);
		DrawArrow(pos + Vector3.up, Vector3.up,Vector3.right);
		DrawArrow(pos - Vector3.up, -Vector3.up,Vector3.right);
	}

	/// <summary>
	/// Interpolates between v1 (x = 0) and v2 (x = 1), with v0 and v3 shaping the curve. Tracing
	/// scalars 0, 1, 2, 3 at x = 0.5 gives a = 2, b = -3, c = 2, d = 1, so the result is 1.5.
	/// Values of x outside 0 to 1 extrapolate.
	/// </summary>
	public Vector3 CubicInterpolate(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, float x)
	{	
		Vector3 a = (v3 - v2) - (v0 - v1);
		Vector3 b = (v0 - v1) - a;
		Vector3 c = v2 - v0;
		Vector3 d = v1;
		return a * x * x * x + b * x * x + c * x + d ; 
	}

	/// <summary>
	/// Tags objects whose names contain either border name, then moves every object tagged
	/// "BackgroundBuilding" to layer 16 and marks it non-static, including objects that were tagged
	/// earlier.
	/// </summary>
	public void ApplyBackBuildingLayer()
	{
        GameObject[] objects = (GameObject[])FindObjectsOfType(typeof(GameObject));
		for (int i = 0; i < objects.Length; i ++) {
			if (objects[i].name.Contains("border_Reykjavik") || objects[i].name.Contains("borderMiami"))
			{
				objects[i].tag="BackgroundBuilding";
			}
		}
        GameObject[] BackBuildings = GameObject.FindGameObjectsWithTag("BackgroundBuilding");
        for (int i = 0; i < BackBuildings.Length; i++)
        {
            BackBuildings[i].layer = 16;
            BackBuildings[i].isStatic = false;
        }
	}
}
