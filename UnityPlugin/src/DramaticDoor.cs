using UnityEngine;

/// <summary>
/// Marks a door that a cutscene opens: auto aim never targets it (see AutoAimSpec).
/// </summary>
public class DramaticDoor : MonoBehaviour {
}
