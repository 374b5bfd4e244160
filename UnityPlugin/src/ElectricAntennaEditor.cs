/*
 * In edit mode, keeps the sphere collider's radius equal to the antenna's Radius. It also draws
 * the range as a 20-segment circle and the cone as two white edge lines with a red centre line.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ElectricAntennaEditor : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        if (!Application.isPlaying)
        {
            var antenna = GetComponent<ElectricAntenna>();
            // Needs both an ElectricAntenna and a SphereCollider on this object.
            GetComponent<SphereCollider>().radius = antenna.Radius;

            float angle = 0;
            // ConeSize is the full width, so each edge sits half of it from forward; 60 gives
            // edges at -30 and +30 degrees.
            float halfAngleSize = antenna.ConeSize;
            Color c = new Color(1 , 1 , 1 , 0.6f);
            //draw a range circle around the existing collision.
            for (int i = 0; i < 20; i++)
            {

                // 20 segments of 18 degrees close the full 360-degree circle.
                Debug.DrawLine(transform.position + Quaternion.Euler(new Vector3(0, 1, 0) * i * 18) * Vector3.right * antenna.Radius, transform.position + Quaternion.Euler(new Vector3(0, 1, 0) * (i + 1) * 18) * Vector3.right * antenna.Radius, c);
            }
            //the cone shape of the weird partial lightning
            Debug.DrawLine(transform.position, transform.position + Quaternion.Euler(new Vector3(0, 1, 0) * (angle - halfAngleSize/2)) * transform.forward * antenna.Radius, c);
            Debug.DrawLine(transform.position, transform.position + Quaternion.Euler(new Vector3(0, 1, 0) * (angle + halfAngleSize/2)) * transform.forward * antenna.Radius, c);
            Debug.DrawLine(transform.position, transform.position + Quaternion.Euler(new Vector3(0, 1, 0) * (angle))                  * transform.forward * antenna.Radius, new Color(1, 0, 0, 0.6f));

        }
    }
}
