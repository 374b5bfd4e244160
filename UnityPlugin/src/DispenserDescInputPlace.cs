/*
 * Serializable per-language record of the position and scale of each skill's input graphic, read
 * and edited by DescInputPlacer.
 */
using UnityEngine;

[System.Serializable]
public class DispenserDescInputPlace
{
	public Glossary.LanguageGlossary	Language;

	public float		Scale_Dash;
	public float		Scale_Stomp;
	public float		Scale_Building;
	public float		Scale_Trigger;

	public Vector2		Pos_Dash;
	public Vector2		Pos_Stomp;
	public Vector2		Pos_Building;
	public Vector2		Pos_Trigger;
}
