using UnityEngine;

/// <summary>
/// The title screen's menu entries, in the order of MainMenu's first choice (0 play, 1 options,
/// 2 credits, 3 quit).
/// </summary>
public class MenuOptions : MonoBehaviour {

	public TextMesh[] texts;
}
