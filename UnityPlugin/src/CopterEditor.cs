/*
 * Only in the editor, checks each frame whether the object is within one unit of a Terrain-tagged
 * or BuildingLevel collider. It shows the VisionCone renderer only when the match is not a
 * BuildingLevel, and draws a rectangular outline that turns red when nothing is found.
 * CopterTrigger alerts every listed Copter when an awake CuteRioter enters its trigger.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CopterEditor : MonoBehaviour 
{
    public Transform VisionCone;

	void Update () 
    {
        if(!Application.isPlaying)
        {
            Collider[] colliders = Physics.OverlapSphere(this.transform.position, 1);
            bool hasFloor = false;
            bool skipVision = false;
            // The loop stops at the first matching collider, so with several matches the order
            // OverlapSphere returns decides whether vision is skipped.
            for(int i = 0; i < colliders.Length; ++i)
            {
                if (colliders[i].tag == "Terrain" || colliders[i].GetComponent<BuildingLevel>())
                {
                    if (colliders[i].GetComponent<BuildingLevel>())
                        skipVision = true;
                    hasFloor = true;
                    break;
                }
            }

            if(VisionCone != null)
            {
                if (hasFloor && !skipVision)
                    VisionCone.GetComponent<Renderer>().enabled = true;
                else
                    VisionCone.GetComponent<Renderer>().enabled = false;
            }

            Color iconColor = Color.white;

            if (!hasFloor)
                iconColor = Color.red;

            // The four lines outline a rectangle centred on the object, 2.6 units long along
            // forward and 1 unit wide along right.
            Debug.DrawLine(this.transform.position + this.transform.forward * 1.3f + this.transform.right * 0.5f, this.transform.position + this.transform.forward * 1.3f - this.transform.right * 0.5f, iconColor);
            Debug.DrawLine(this.transform.position - this.transform.forward * 1.3f + this.transform.right * 0.5f, this.transform.position - this.transform.forward * 1.3f - this.transform.right * 0.5f, iconColor);
            Debug.DrawLine(this.transform.position + this.transform.forward * 1.3f + this.transform.right * 0.5f, this.transform.position - this.transform.forward * 1.3f + this.transform.right * 0.5f, iconColor);
            Debug.DrawLine(this.transform.position + this.transform.forward * 1.3f - this.transform.right * 0.5f, this.transform.position - this.transform.forward * 1.3f - this.transform.right * 0.5f, iconColor);
        }
	}
}

public class CopterTrigger : MonoBehaviour
{
    public Copter[] copters;

    public void OnTriggerEnter(Collider other)
    {
        CuteRioter otherChar = other.GetComponent<CuteRioter>();
        // Assumes every CuteRioter also carries a SleepMode; a sleeping rioter alerts nobody.
        if (otherChar && !otherChar.GetComponent<SleepMode>().isSleeping)
        {
            foreach (Copter cop in copters)
                cop.Detect(null);
        }
    }
}
