/*
 * Animates a 12-point line as a swaying column that grows in once Active is set.
 */
using UnityEngine;

public class Fume : MonoBehaviour
{
	public LineRenderer Line;

	private float anim;

	internal bool Active;

	private float Scale;

	private float heightfactor = 1f;

	private void Start()
	{
		this.Line.SetVertexCount(12);
		this.Line.SetWidth(0f, 0f);
		// Phase comes from world x + z wrapped to 2π, so fumes at different spots sway out of
		// step; its fraction sets a height factor from 0.7 to 1.4.
		this.anim = Mathf.Abs(base.transform.position.x + base.transform.position.z) % 6.28318548f;
		this.heightfactor = Mathf.Lerp(0.7f, 1.4f, this.anim % 1f);
	}

	private void Update()
	{
		if (this.Active)
		{
			this.anim += Time.deltaTime;
			for (int i = 0; i < 12; i++)
			{
				// Point i rises i/2 units times the height factor; with factor 1 and full scale,
				// the top point sits at 5.5.
				this.Line.SetPosition(i, (Vector3.right + Vector3.forward / 2f) * (float)i / 12f * Mathf.Sin(-(float)i / 3f + this.anim) + Vector3.up * (float)i / 2f * this.heightfactor * (0.5f + this.Scale / 2f));
			}
			if (this.Scale < 1f)
			{
				this.Scale = Mathf.Min(1f, this.Scale + Time.deltaTime);
				this.Line.SetWidth(0.3f * this.Scale, 0.6f * this.Scale);
			}
		}
	}
}
