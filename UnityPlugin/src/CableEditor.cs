/*
 * An edit-mode helper for placing cable anchors, drawn with Debug lines and skipped while playing.
 * When this object's BuildingCable and its linked cable point at each other, a sagging line is
 * drawn between them. Each anchor also gets a green cube if it overlaps a BuildingLevel collider
 * or an electric pylon prop, and a red one otherwise. Touching a pylon snaps the anchor onto the
 * pylon's first child.
 */
using UnityEngine;

/// <summary>
/// this script is only used in edition mode to create cable between boxes
/// </summary>
[ExecuteInEditMode]
public class CableEditor : MonoBehaviour
{

	void Update ()
	{
		if (Application.isPlaying)
			return;

		// connexion between two boxes
		if (GetComponent<BuildingCable> () && GetComponent<BuildingCable> ().linkcable != null && GetComponent<BuildingCable> ().linkcable.linkcable == GetComponent<BuildingCable> ()) {
			DrawCable (transform.position, GetComponent<BuildingCable> ().linkcable.transform.position);
		}

		// check certain requirement if the cable is a root
		bool continueValidation = false;
		Collider[] cols = Physics.OverlapSphere (transform.position, 0.3f);
		foreach (Collider col in cols) {
			if (col.tag == "BuildingLevel") {
				continueValidation = true;
				break;
			} else if (col.GetComponent<Props> () && col.GetComponent<Props> ().electricPylone) {
				// The snap moves this object on every editor update for as long as it overlaps the
				// pylon.
				transform.position = col.transform.GetChild (0).transform.position;
				continueValidation = true;
				break;
			}
		}
		if (continueValidation) {
			DrawMiniCube (0.3f, transform.position, Color.green);
		} else {
			DrawMiniCube (0.3f, transform.position, Color.red);
		}
		
	}

	public void DrawMiniCube (float size, Vector3 pos, Color col)
	{
		Color drawingColor = new Color (col.r, col.g, col.b, 0.7f);	
		DrawSquare (size, pos, Vector3.up, Vector3.right, drawingColor);
		DrawSquare (size, pos, Vector3.up, Vector3.forward, drawingColor);
		DrawSquare (size, pos, Vector3.forward, Vector3.right, drawingColor);
	}

	/// <summary>
	/// Draws one square from two axes, with corners at ±size along each axis, so size is the
	/// half-width. DrawMiniCube draws three of these at 70% alpha.
	/// </summary>
	public void DrawSquare (float size, Vector3 center, Vector3 up, Vector3 right, Color col)
	{
		Debug.DrawLine (center + up * size + right * size, center + up * size - right * size, col);
		Debug.DrawLine (center - up * size + right * size, center - up * size - right * size, col);
		Debug.DrawLine (center + up * size + right * size, center - up * size + right * size, col);
		Debug.DrawLine (center + up * size - right * size, center - up * size - right * size, col);
	}

	public void DrawCable (Vector3 pos1, Vector3 pos2)
	{
		Vector3 A, B;
		// Only the higher end of a linked pair draws the cable, so a pair shows one line instead
		// of two. At equal heights, both ends draw it.
		if (pos1.y >= pos2.y) {
			A = pos1;
			B = pos2;
		} else {
			return;
		}
			
		// drawing the cable as a sinusoidal function between the two points
		int nbRope = 7;
		// Seven sample points give six segments, and each point sags by sin(π·i/6) units. That is
		// 0 at both ends, 0.5 at i = 1 and 1 at the middle point, i = 3.
		for (int i=0; i<nbRope-1; i++) {
			Debug.DrawLine (Vector3.Lerp (A, B, (float)i / (float)(nbRope - 1)) - Mathf.Sin (Mathf.PI * i / (nbRope - 1)) * Vector3.up * 1.0f, Vector3.Lerp (A, B, (float)(i + 1) / (float)(nbRope - 1)) - Mathf.Sin (Mathf.PI * (i + 1) / (nbRope - 1)) * Vector3.up * 1.0f, new Color (1, 1, 1, 0.1f));
		}
	}
}
