/*
 * Each frame, tracks the rioters' mean point horizontally while keeping its own height.
 */
using UnityEngine;

public class FixedToCrowdCenter : MonoBehaviour {

    void Update () {
        transform.position = new Vector3(PlayerController.meanPointRioters.x, transform.position.y, PlayerController.meanPointRioters.z);
    }
}
