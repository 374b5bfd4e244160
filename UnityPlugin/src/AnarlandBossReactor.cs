/*
 * Each frame, points the object's forward axis straight down, then turns it a quarter turn about
 * its local Y axis.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AnarlandBossReactor : MonoBehaviour
{
    void Update()
    {
        transform.LookAt(transform.position - Vector3.up);
        transform.Rotate(new Vector3(0, -90, 0));
    }

    
}
