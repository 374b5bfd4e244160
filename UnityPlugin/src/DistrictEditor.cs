/*
 * In edit mode, walks the active children that carry a LevelSelector. For each link it copies the
 * scene object's name into SceneName and draws an arrow from the link's point to each linked
 * point.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DistrictEditor : MonoBehaviour {
	void Update () {
        if (!Application.isPlaying)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf && transform.GetChild(i).GetComponent<LevelSelector>())
                {
                    var lvlSelect= transform.GetChild(i).GetComponent<LevelSelector>();
                        for (int j = 0; j < lvlSelect.links.Count; j++)
                        {
                            //name of scene object
                            if(lvlSelect.links[j].SceneObject != null)
                            {
                                lvlSelect.links[j].SceneName = lvlSelect.links[j].SceneObject.name;
                            }
                            //draw linking points
                            if(lvlSelect.links[j].Point != null)
                            {
                                for (int k = 0; k < lvlSelect.links[j].LinkedPoints.Length; k++)
                                {
                                    if (lvlSelect.links[j].LinkedPoints[k] != null)
                                    {
                                        Vector3 startPoint = lvlSelect.links[j].Point.transform.position;
                                        Vector3 endPoint = lvlSelect.links[j].LinkedPoints[k].transform.position;
                                        // Points from the linked point back toward the link's own
                                        // point.
                                        Vector3 dirvect = (startPoint - endPoint).normalized;

                                        // The two arrowhead wings are 0.05 long and turned 25
                                        // degrees either side of the shaft about the up axis.
                                        Vector3 newdirvect1 = Quaternion.Euler(Vector3.up * 25) * dirvect * 0.05f;
                                        Vector3 newdirvect2 = Quaternion.Euler(Vector3.up * -25) * dirvect * 0.05f;
                                        // The tip sits 0.05 short of the linked point. The wings
                                        // and the line joining them form a triangle aimed at it,
                                        // and the shaft stops 0.1 short, near the triangle's base.
                                        endPoint = endPoint + dirvect * 0.05f;

                                        Debug.DrawLine(startPoint, endPoint + dirvect * 0.05f);
                                        Debug.DrawLine(endPoint, endPoint + newdirvect1);
                                        Debug.DrawLine(endPoint, endPoint + newdirvect2);
                                        Debug.DrawLine(endPoint + newdirvect1, endPoint + newdirvect2);
                                    }
                                }
                            }
                        }
                }
            }
        }
    }
}
