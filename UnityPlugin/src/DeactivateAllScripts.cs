/*
 * When H is pressed and the keyboard is not frozen, destroys MonoBehaviours on every active
 * object.
 */
using UnityEngine;

public class DeactivateAllScripts : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.H) && !ManagerGame.keyboardFrozen)
        {
            GameObject[] Obj = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));
            foreach (GameObject go in Obj)
            {
                if (go.activeInHierarchy)
                {
                    MonoBehaviour[] bhv = go.GetComponents<MonoBehaviour>();
                    for (int i = 0; i < bhv.Length; i++)
                    {
                        // && binds tighter than ||: this keeps itself and the camera object's
                        // components, except that the camera's BoulonTech and AnarCam are
                        // destroyed as well.
                        if (bhv[i] != this && bhv[i].gameObject != AnarCam.instance.gameObject || bhv[i] == AnarCam.instance.GetComponent<BoulonTech>() || bhv[i] == AnarCam.instance.GetComponent<AnarCam>())
                            Destroy(bhv[i]);
                    }
                }
            }
        }
    }
}
