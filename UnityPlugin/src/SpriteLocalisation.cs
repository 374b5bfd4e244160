/*
 * Holds one language's replacement sprite and the pose offsets that go with it. ShowSprite applies
 * them at runtime when the game language matches, and Test applies them for editor preview.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteLocalisation
{
	public Glossary.LanguageGlossary language;

	public Sprite sprite;

	public Vector3 PosFix;

	public float RotFix;

	public bool Tester;

	public void ShowSprite(SpriteRenderer spr, Transform tr)
	{
		if (sprite != null && Glossary.Language == language)
		{
			spr.sprite = sprite;
			// PosFix adds to the current position and RotFix turns about the local up axis in
			// degrees, so applying twice doubles them.
			if (PosFix != Vector3.zero)
			{
				tr.position += PosFix;
			}
			if (RotFix != 0f)
			{
				tr.Rotate(Vector3.up, RotFix);
			}
		}
	}

	public bool Test(Transform tr)
	{
		// The English slot always applies, even with a null sprite, but the return value reports
		// only Tester.
		if (Tester || language == Glossary.LanguageGlossary.English)
		{
			tr.GetComponent<SpriteRenderer>().sprite = sprite;
			if (PosFix != Vector3.zero)
			{
				tr.position += PosFix;
			}
			if (RotFix != 0f)
			{
				tr.Rotate(Vector3.up, RotFix);
			}
		}
		return Tester;
	}

	private void DrawCircle(Vector3 Position, float scale, float angle, Transform tr)
	{
		for (int i = 0; i < 20; i++)
		{
			Vector3 vector = Position + Quaternion.Euler(Vector3.up * (i * 18 + angle)) * tr.right * scale;
			if (i == 0)
			{
				Debug.DrawLine(Position, vector, Color.yellow);
			}
			Vector3 vector2 = Position + Quaternion.Euler(Vector3.up * ((i + 1) * 18 + angle)) * tr.right * scale;
			Debug.DrawLine(vector, vector2, Color.yellow);
		}
	}
}
