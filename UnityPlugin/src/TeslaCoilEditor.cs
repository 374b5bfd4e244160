/*
 * Holds the two antenna offsets, in local space, that TeslaCoil reads at start. In edit mode it
 * marks each offset every frame with a small red marker made of debug lines; in play mode Update
 * returns at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TeslaCoilEditor : MonoBehaviour {
	public Vector3 Antenna1;
	public Vector3 Antenna2;

	void Update () {
		if (Application.isPlaying) {
			return;
		}
		DrawMiniCube (0.05f, transform.TransformPoint (Antenna1), Color.red);
		DrawMiniCube (0.05f, transform.TransformPoint (Antenna2), Color.red);
	}

	/// <summary>
	/// Draws three perpendicular squares through the point, each 2·size across, so 0.05 gives
	/// squares 0.1 wide.
	/// </summary>
	public void DrawMiniCube(float size, Vector3 pos, Color col){
		DrawSquare (size, pos, Vector3.up, Vector3.right, col);
		DrawSquare (size, pos, Vector3.up, Vector3.forward, col);
		DrawSquare (size, pos, Vector3.forward, Vector3.right, col);
	}

	public void DrawSquare(float size, Vector3 center, Vector3 up, Vector3 right, Color col){
		Debug.DrawLine (center + up*size + right*size, center + up*size - right*size, col);
		Debug.DrawLine (center - up*size + right*size, center - up*size - right*size, col);
		Debug.DrawLine (center + up*size + right*size, center - up*size + right*size, col);
		Debug.DrawLine (center + up*size - right*size, center - up*size - right*size, col);
	}

	/// <summary>
	/// Draws only when pos1 is not below pos2. The cable runs as six segments through seven points
	/// and sags by sin(π·i/6) units, a full 1 unit at the middle point. Its colour fades from white
	/// toward gray.
	/// </summary>
	public void DrawCable(Vector3 pos1, Vector3 pos2){
		Vector3 h1;
		Vector3 h2;
		if (pos1.y >= pos2.y) {
			h1=pos1;
			h2=pos2;
		} else {
			return;
		}

		int hmax=7;
		for (int i=0; i<hmax-1; i++) {
			Debug.DrawLine(Vector3.Lerp (h1, h2, (float)i / (float)(hmax - 1)) - Mathf.Sin (Mathf.PI*i / (hmax - 1)) * Vector3.up * 1.0f, Vector3.Lerp (h1, h2, (float)(i + 1) / (float)(hmax - 1)) - Mathf.Sin (Mathf.PI*(i + 1) / (hmax - 1)) * Vector3.up * 1.0f, Color.Lerp(Color.white, Color.gray, (float)i/(float)(hmax-1)));
		}
	}
}
