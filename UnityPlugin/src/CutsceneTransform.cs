/*
 * Empty behaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class CutsceneTransform : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
