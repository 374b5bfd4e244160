/*
 * Runs a geyser's cycle of warming, erupting and settling, and in the editor outlines its radius.
 * A character entering the trigger, or a neighbour reaching 20% warmth, sets Warming. Once the
 * cooldown has passed, warmth climbs to 1 and starts the eruption. While erupting, the column
 * rises and shakes the camera, and the volume scales with the rioters' distance. After two seconds
 * the column sinks again. Lava geysers keep a column top of 0, skip neighbour lists and ignore
 * characters.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Geyser : MonoBehaviour
{
	[Range(0.5f, 7f)]
	public float Radius = 1f;

	[HideInInspector]
	public SphereCollider colcap;

	private List<Geyser> closeGeysers = new List<Geyser>();

	internal bool Warming;

	private bool Erupting;

	private float TimerBeforeEruption;

	private float TimerTimeErupt;

	[HideInInspector]
	public Transform ColumnRoot;

	private float ColumnHeight;

	[HideInInspector]
	public Renderer SphereDebug;

	[HideInInspector]
	public ParticleSystem WarmFume;

	[HideInInspector]
	public ParticleSystem PartTopGeyser;

	[HideInInspector]
	public ParticleSystem PartGeyserOver;

	[HideInInspector]
	public AudioSource GeyserSource;

	[HideInInspector]
	public float GeyserVol = 0.9f;

	[HideInInspector]
	public Transform Rocks;

	private Vector3 startRockPos;

	private float MaxColumnHeight;
	/// <summary>
	/// This is the number of quiet seconds needed after an eruption. actTimeCanErupt starts at this
	/// value, so the first warming is not delayed.
	/// </summary>
	private float timeCanErupt = 5f;
	internal bool Lava;
	internal bool AlreadyFired;
	float actTimeCanErupt;
	public virtual void Start()
	{
		if (Application.isPlaying)
		{
			colcap.radius = Radius;
			SphereDebug.enabled = false;
			WarmFume.enableEmission = false;
			ColumnRoot.localScale = new Vector3(Radius * 1f, 1f, Radius * 1f);
			startRockPos = Rocks.localPosition;
			actTimeCanErupt = timeCanErupt;
			Rocks.Rotate(Vector3.up * Random.Range(0f, 360f), Space.World);
			// Derives a column top in -3..0 from the position. For example, x=2.3 and z=0.1 give
			// 2.3+1.7=4.0, whose fractional part is 0, so the top is -3.
			MaxColumnHeight = Mathf.Lerp(-3f, 0f, Mathf.Abs(base.transform.position.x + base.transform.position.z * 17f) % 1f);

			// Lava is read here, so it must be set before Start runs.
			if (Lava)
				MaxColumnHeight = 0;

			if (!Lava)
			{
				Geyser[] array = FindObjectsOfType<Geyser>();

				for (int i = 0; i < array.Length; i++)
				{
					if (!array[i].Lava)
					{
						// Geysers with overlapping radii count as neighbours. The list also holds
						// this geyser itself, which the Warming check later skips.
						if (Vector3.Distance(base.transform.position, array[i].transform.position) < Radius + array[i].Radius)
						{
							closeGeysers.Add(array[i]);
						}
					}
				}
			}
		}
	}

	public virtual void Update()
	{
		if (!Application.isPlaying)
		{
			Color color = new Color(0.2f, 0.2f, 1f);

			// In the editor, 12 segments of 30 degrees outline Radius, and the geyser is pinned to
			// y = -0.05.
			for (int i = 0; i < 12; i++)
			{
				Debug.DrawLine(base.transform.position + Quaternion.Euler(Vector3.up * i * 30f) * Vector3.right * Radius + Vector3.up * 0.3f, base.transform.position + Quaternion.Euler(Vector3.up * (i + 1) * 30f) * Vector3.right * Radius + Vector3.up * 0.3f, color);
			}

			base.transform.position = new Vector3(base.transform.position.x, -0.05f, base.transform.position.z);
		}
		else
		{
			float maxdist = 0.25f;

			//Is Erupting
			if (Erupting)
			{
				if (ColumnHeight < 1f)
				{
					if (ColumnHeight == 0f)
					{
						GeyserSource.Play();
					}

					// The column rises at 5 per second (0.2 s in all), moving the root from y -5
					// to MaxColumnHeight.
					ColumnHeight = Mathf.Min(1f, ColumnHeight + Time.deltaTime * 5f);
					ColumnRoot.localPosition = Vector3.up * Mathf.Lerp(-5f, MaxColumnHeight, ColumnHeight);
				}

				// The timer gains half of deltaTime per frame, so an eruption lasts 2 s.
				TimerTimeErupt = Mathf.Min(TimerTimeErupt + Time.deltaTime / 2f, 1f);
				// The factor 10 - d/10 clamps to 1 up to 90 units and reaches 0 at 100. At 95
				// units it is 0.5.
				AnarCam.instance.Shake(maxdist * Mathf.Clamp01(10f - Vector3.Distance(PlayerController.meanPointRioters, base.transform.position) / 10f), 0.8f);
				GeyserSource.volume = GeyserVol * Mathf.Clamp01(10f - Vector3.Distance(PlayerController.meanPointRioters, base.transform.position) / 10f) * ColumnHeight;

				if (TimerTimeErupt == 1f)
				{
					PartGeyserOver.Play();
					Erupting = false;
					TimerTimeErupt = 0f;
					Sound.Manager.GeyserOver.Play();
				}
			}
			else
			{
				// The cooldown keeps counting even while the geyser is not warming.
				actTimeCanErupt += Time.deltaTime;

				if (Warming)
				{
					if (actTimeCanErupt > timeCanErupt)
					{
						if (TimerBeforeEruption == 0f)
						{
							Sound.Manager.GeyserWarm.Play();
						}

						WarmFume.enableEmission = true;
						float num = TimerBeforeEruption;
						// Warmth climbs at 0.85 per second, so eruption comes about 1.2 s after
						// warming begins. Crossing 0.2 spreads warming to idle neighbours once.
						TimerBeforeEruption = Mathf.Min(1f, TimerBeforeEruption + Time.deltaTime * 0.85f);

						if (num < 0.2f && TimerBeforeEruption >= 0.2f)
						{
							for (int i = 0; i < closeGeysers.Count; i++)
							{
								if (!closeGeysers[i].Warming && !closeGeysers[i].Erupting)
								{
									closeGeysers[i].Warming = true;
								}
							}
						}

						AnarCam.instance.Shake(maxdist * Mathf.Clamp01(10f - Vector3.Distance(PlayerController.meanPointRioters, base.transform.position) / 10f) * TimerBeforeEruption, 0.8f);

						if (TimerBeforeEruption == 1f)
						{
							PartTopGeyser.Play();
							Erupting = true;
							Warming = false;
							actTimeCanErupt = 0;
							TimerBeforeEruption = 0f;
							WarmFume.enableEmission = false;
							Rocks.localPosition = startRockPos;
							if (Lava)
							{
								AlreadyFired = true;
							}
						}
					}
				}

				if (ColumnHeight > 0f)
				{
					// After an eruption the column sinks at 3 per second, and the audio pauses
					// when it is fully down.
					ColumnHeight = Mathf.Max(0f, ColumnHeight - Time.deltaTime * 3f);
					ColumnRoot.localPosition = Vector3.up * Mathf.Lerp(-5f, MaxColumnHeight, ColumnHeight);
					GeyserSource.volume = GeyserVol * Mathf.Clamp01(10f - Vector3.Distance(PlayerController.meanPointRioters, base.transform.position) / 10f) * ColumnHeight;

					if (ColumnHeight == 0f)
					{
						GeyserSource.Pause();
					}
				}
			}
		}
	}

	public void OnTriggerEnter(Collider col)
	{
		// Any CuteCharacters collider warms an idle, non-lava geyser.
		if (!Warming && !Erupting && !Lava && col.GetComponent<CuteCharacters>())
		{
			Warming = true;
		}
	}
}
