/*
 * Edit-mode only: draws the mine's radius as a ten-segment outline at a height of at least 0.1 and
 * keeps the child scales in line with what Mine.Start sets. In play mode it disables itself.
 */
using UnityEngine;



[ExecuteInEditMode]
public class MineEditor : MonoBehaviour
	{
		private void Update() {
			if (!Application.isPlaying) {
				float r = base.GetComponent<Mine>().Radius;
				Vector3 sourcePos = new Vector3(this.transform.position.x, Mathf.Max(0.1f, this.transform.position.y), this.transform.position.z);
				for (int i = 0; i < 10; i++) {
					Debug.DrawLine(sourcePos + Quaternion.Euler(Vector3.up * i * 36f) * Vector3.right * r, sourcePos + Quaternion.Euler(Vector3.up * (i + 1) * 36f) * Vector3.right * r);
				}
				this.transform.FindChild("DisabledMine").localScale = Vector3.one * 2f;
				// The ring's scale matches Mine.Start's Radius·2.3 on x and y, with z kept at 1.
				this.transform.GetChild(1).localScale = new Vector3(r * 2.3f, r * 2.3f, 1f);
				this.transform.GetChild(1).GetChild(0).localScale = Vector3.one;
			}
			else {
				this.enabled = false;
			}
		}
	}
