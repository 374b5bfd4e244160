/*
 * Draws a wind volume as debug-line rectangles at its near and far ends, in both edit and play
 * mode. In play mode it also animates NbTrail trail-rendering copies of this object through the
 * volume. Start creates the copies and parents them here; Update slides each copy along local Z
 * while bobbing it, then recycles it to a random lane past the far end.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FakeWindTech : MonoBehaviour {

    public int NbTrail = 6;
    public float Width;
    public float Height;
    public float Length;
    
    private Transform[] Trails;
    private float[] TrailHeight;
    private float[] TrailProgress;
    private float[] TrailSpeed;
    private Vector2[] TrailPos;
    
    // Use this for initialization
    void Start () {
        if (Application.isPlaying)
        {
            Trails = new Transform[NbTrail];
            TrailHeight = new float[NbTrail];
            TrailProgress = new float[NbTrail];
            TrailSpeed = new float[NbTrail];
            TrailPos = new Vector2[NbTrail];
            for (int i = 0; i < NbTrail; i++)
            {
                TrailHeight[i] = 0;
                TrailPos[i] = Random.insideUnitCircle;
                TrailSpeed[i] = Random.Range(0.5f, 1f);
                TrailProgress[i] = Random.Range(0f, 1f);
                // Instantiate copies this component too, so it is removed from each clone to stop
                // the clones cloning themselves in turn.
                Trails[i] = Instantiate(this.transform);
                Destroy(Trails[i].GetComponent<FakeWindTech>());
            }
            // Parenting waits until every clone exists, because cloning this transform after
            // children were attached would copy those children as well.
            for (int i = 0; i < NbTrail; i++)
            {
                Trails[i].SetParent(this.transform, true);
            }
            // The original's trail is removed so that only the clones draw.
            Destroy(GetComponent<TrailRenderer>());
        }
	}
	
	// Update is called once per frame
	void Update () {

        Vector3 Pos = transform.position;
        Vector3 Length2 = transform.forward * Length;
        Vector3 Height2 = transform.up * Height;
        Vector3 Width2 = transform.right * Width;
        Debug.DrawLine(Pos + Height2 / 2 + Width2/ 2, Pos + Height2 / 2 - Width2 / 2);
        Debug.DrawLine(Pos - Height2 / 2 + Width2 / 2, Pos - Height2 / 2 - Width2 / 2);
        Debug.DrawLine(Pos + Height2 / 2 + Width2 / 2, Pos - Height2 / 2 + Width2 / 2);
        Debug.DrawLine(Pos + Height2 / 2 - Width2 / 2, Pos - Height2 / 2 - Width2 / 2);
        Debug.DrawLine(Pos + Height2 / 2 + Width2 / 2 + Length2, Pos + Height2 / 2 - Width2 / 2 + Length2);
        Debug.DrawLine(Pos - Height2 / 2 + Width2 / 2 + Length2, Pos - Height2 / 2 - Width2 / 2 + Length2);
        Debug.DrawLine(Pos + Height2 / 2 + Width2 / 2 + Length2, Pos - Height2 / 2 + Width2 / 2 + Length2);
        Debug.DrawLine(Pos + Height2 / 2 - Width2 / 2 + Length2, Pos - Height2 / 2 - Width2 / 2 + Length2);
        // The trail arrays exist only after a play-mode Start, so edit mode stops after drawing
        // the box.
        if (Application.isPlaying)
        {
            for (int i = 0; i < NbTrail; i++)
            {
                Trails[i].localPosition = new Vector3(TrailPos[i].x * Width, TrailPos[i].y * Height + Mathf.Sin(TrailHeight[i] * 3f) * 0.4f, TrailProgress[i] * Length);
                TrailHeight[i] += Time.deltaTime * TrailSpeed[i];
                // Progress advances TrailSpeed/3 per second, so the -0.3 to 1.3 cycle takes 4.8 s
                // at speed 1 and 9.6 s at speed 0.5.
                TrailProgress[i] += (Time.deltaTime / 3) * TrailSpeed[i];
                if (TrailProgress[i] > 1.3f)
                {
                    TrailProgress[i] = -0.3f;
                    TrailPos[i] = Random.insideUnitCircle;
                    TrailSpeed[i] = Random.Range(0.5f, 1f);
                    Trails[i].localPosition = new Vector3(TrailPos[i].x * Width, TrailPos[i].y * Height + Mathf.Sin(TrailHeight[i] * 3f) * 0.4f, TrailProgress[i] * Length);
                    // A zero trail time drops the old trail so no streak joins the far end to the
                    // new start. It is set back to 1 while progress is below zero.
                    Trails[i].GetComponent<TrailRenderer>().time = 0;
                }
                else if (TrailProgress[i] < 0)
                    Trails[i].GetComponent<TrailRenderer>().time = 1;
            }
        }
	}
    
}
