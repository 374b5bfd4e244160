using UnityEngine;

public class AnarTechParticles : MonoBehaviour
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Follows the rioters' mean point on the ground plane while keeping its own height.
        transform.position = new Vector3(PlayerController.meanPointRioters.x, transform.position.y, PlayerController.meanPointRioters.z);
    }
}
