/*
 * Plays a spray-paint reveal: once Active is set, introappear climbs from -0.3 to 1 over about
 * 1.95 seconds, and each shader property, the nozzle particles and the sound are keyed to windows
 * of that value. Start gives the renderer its own material copy and primes the particle systems
 * with emission off.
 */
using UnityEngine;

public class Spray_SelfAppear : MonoBehaviour
{
	public bool Active;
	public float introappear=0f;
	private ParticleSystem Spray;
	private Renderer render;
	
	public Vector3 spraypos1;
	public Vector3 spraypos2;
	public float spraysin;
	
	void Start()
	{
		render = GetComponent<Renderer>();
		introappear = -0.3f;
		Spray = transform.GetChild(0).GetComponent<ParticleSystem>();
		// Own material instance, so setting the shader floats changes only this object.
		render.material = (Material)Instantiate(render.material);
		render.material.SetFloat("_Spray", 0f);
		render.material.SetFloat("_Peel", 0.5f);
		render.material.SetFloat("_TextAppear", 0f);
		Spray.Play ();
		Spray.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = false;
		Spray.enableEmission = false;
	}
	
	void Update()
	{
		if (Active)
		{
			if (introappear < 1f)
			{
				introappear = Mathf.Min(1,introappear + Time.deltaTime/1.5f);
				render.material.SetFloat("_Spray", Mathf.Lerp(0, 1, Mathf.Clamp01((introappear+0.5f)/0.7f)));
				
				// spraylevel runs 0 to 1 as introappear goes from -0.35 to 0.15, so at the
				// starting -0.3 it is already 0.1.
				float spraylevel = Mathf.Clamp01((introappear+0.35f)/0.5f);
				Spray.transform.localPosition =  Vector3.Lerp(spraypos1,spraypos2,spraylevel) + Vector3.up * Mathf.Sin(spraylevel*20)*spraysin;
				// Emission runs only mid-stroke; once spraylevel reaches 1 both systems are
				// stopped.
				if (spraylevel>0 && spraylevel < 1){Spray.enableEmission = true;
					Spray.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = true;}
				else
				{
					Spray.enableEmission = false;
					if (Spray.isPlaying && spraylevel >=1)
					{
						Spray.Stop ();
						Spray.transform.GetChild(0).GetComponent<ParticleSystem>().Stop ();
					}
				}
				
				if (introappear >=-0.2f && introappear < 0.3f)
				{
					GetComponent<AudioSource>().volume = 0.3f;
				}
				else
				{
					GetComponent<AudioSource>().volume = 0;
				}
				
				render.material.SetFloat("_Peel", Mathf.Lerp(0.5f, -0.7f, (AnimationCurve.EaseInOut(0,0, 1,1)).Evaluate( Mathf.Clamp01((introappear-0.2f)/0.5f))));
				// Mathf.Min lands introappear exactly on 1, so this fires once and the outer check
				// keeps the block from running again.
				if (introappear == 1)
				{render.material.SetFloat("_TextAppear", 1f);
					GetComponent<AudioSource>().Play ();}
			}
		}
	}
}
