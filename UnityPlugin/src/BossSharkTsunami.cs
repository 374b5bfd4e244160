/*
 * Moves a wave straight toward the island centre and destroys it after ten seconds. Each frame it
 * sets the shared wet-sand effect and audio volume from its life fraction, and its height follows
 * scaleAnim at life time divided by 1.5. Once it comes within 5% of the island radius from the
 * centre, it spawns its enemies and props a single time, then stuns those cops 0.15 seconds later.
 * Its trigger damages rioters and cops, lifts buoys and destroys mines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class BossSharkTsunami : MonoBehaviour
{
	public float speed = 4f;
	float actTimeLife;
	float timeLife = 10f;
	public SharkBoss sharkBoss;

	public GameObject[] enemiesToSpawn;
	public int[] enemiesNb;
	private bool enemiesSpawned;

	public GameObject[] propsToSpawn;
	public List<CuteCop> cuteCops = new List<CuteCop>();

	//Rendu scale
	public AnimationCurve scaleAnim;

	//rendu mouillage
	public AnimationCurve WetCurve;

	//Taille originale du mesh
	public Vector3 baseScale;

	bool stunned;
	float timeBeforeStun = 0.15f;
	float actTimeBeforeStun;

	AudioSource audioWave;
	public AnimationCurve audioWaveVolume; 

	void Start()
	{
		// Looking at the centre at the wave's own height keeps forward horizontal, so the movement
		// in Update stays level; the wet-sand object is then turned to match.
		transform.LookAt(new Vector3(SharkBoss.instance.centerOfIsland.transform.position.x, transform.position.y, SharkBoss.instance.centerOfIsland.transform.position.z));

		baseScale = transform.localScale;
		// Height starts at zero, and Update rebuilds it from baseScale, which must be captured
		// first.
		transform.localScale = new Vector3(transform.localScale.x, 0f, transform.localScale.z);

		GameObject.Find("WetPlaya").transform.forward = transform.forward;

		audioWave = GetComponent<AudioSource>();

	}

	void Update()
	{
		SharkBoss.instance.SetWetPlaya(WetCurve.Evaluate((actTimeLife / timeLife)));

		audioWave.volume = audioWaveVolume.Evaluate(actTimeLife / timeLife);

		

		//Déplacement vers le centre de l'île
		transform.position += transform.forward * Time.deltaTime * speed;

		actTimeLife += Time.deltaTime;

		#region DestroyWave

		// Destroy takes effect after the frame, so the rest of this Update still runs on the
		// expiring wave.
		if(actTimeLife > timeLife)
        {
			actTimeLife = 0f;
			Destroy(gameObject);
        }

		#endregion

		#region spawn
		float dist = Vector3.Distance(new Vector3(transform.position.x, 0f, transform.position.z), new Vector3(SharkBoss.instance.centerOfIsland.position.x, 0f, SharkBoss.instance.centerOfIsland.position.z));
		// This fraction is 1 at the centre, 0 at the radius and negative outside it; a distance of
		// 3 with a radius of 60 gives 0.95.
		float pourcentDist = 1 - (dist/ SharkBoss.instance.islandRadius);

		//Curve pour l'affichage scale du tsunami
		var scaleDist = scaleAnim.Evaluate(pourcentDist);
			scaleDist = Mathf.Max(scaleDist, 0.1f);


		//Le tsunami vas s'élever en fonction du temps qu'il a vécu
		transform.localScale = new Vector3(baseScale.x, (scaleAnim.Evaluate(actTimeLife / 1.5f) * baseScale.y), baseScale.z);

		//Le Tsunami spawn ses mobs si il est près du centre de l'île
		if (!enemiesSpawned && pourcentDist > 0.95f)
		{
			//Spawn des mobs
		
				enemiesSpawned = true;

				int countEnemyType = 0;

				foreach (GameObject ots in enemiesToSpawn)
				{
					// enemiesNb is indexed alongside enemiesToSpawn, so each prefab's count sits
					// at the same position. Each enemy lands up to 20 units sideways and 2 along
					// the wave's path.
					for (int i = 0; i < enemiesNb[countEnemyType]; i++)
					{


						Vector3 pos = new Vector3(transform.position.x, 0f, transform.position.z) + transform.right * UnityEngine.Random.Range(-20f, 20f);
						pos += transform.forward * UnityEngine.Random.Range(-2f, 2f);

						GameObject newCharacterF = Instantiate(ots, pos, transform.rotation) as GameObject;


						CuteCop caraF = newCharacterF.GetComponent<CuteCop>();
						caraF.crowdChase = true;
						caraF.characterActive = true;
						cuteCops.Add(caraF);

						caraF.GetComponent<AutoAimSpec>().timeBeforeCanAim = 0.5f;

						PlayerController.copsActive.Add(caraF);
					}

					countEnemyType += 1;

				}


			

			//Spawn des props

			foreach (GameObject ots in propsToSpawn)
			{
			


					Vector3 pos = new Vector3(transform.position.x, 0f, transform.position.z) + transform.right * UnityEngine.Random.Range(-20f, 20f);
					pos += transform.forward * UnityEngine.Random.Range(-2f, 2f);

					GameObject newCharacterF = Instantiate(ots, pos, transform.rotation) as GameObject;
					newCharacterF.transform.rotation = Quaternion.Euler(270, 0, 0);
			}

			 


			//spawn de props random s

			 int nbRandomProps = UnityEngine.Random.Range(2, 6);
			 for (int i = 0; i < nbRandomProps; i++)
			{
					var random = SharkBoss.instance.randomPropsSpawned[UnityEngine.Random.Range(0, SharkBoss.instance.randomPropsSpawned.Length)];

					Vector3 pos = new Vector3(transform.position.x, 0f, transform.position.z) + transform.right * UnityEngine.Random.Range(-20f, 20f);
					pos += transform.forward * UnityEngine.Random.Range(-2f, 2f);

					GameObject newCharacterF = Instantiate(random, pos, transform.rotation) as GameObject;
					newCharacterF.transform.rotation = Quaternion.Euler(270, 0, 0);
			}







		}

		//si il sont spawn, il se stunne une fois
		if (enemiesSpawned && !stunned)
		{
			actTimeBeforeStun += Time.deltaTime;

			// StunEffect(3, false) is applied once to every cop this wave spawned, 0.15 seconds
			// after spawning.
			if (actTimeBeforeStun > timeBeforeStun)
			{
				stunned = true;

				foreach (CuteCop cc in cuteCops)
				{
					cc.StunEffect(3, false);
				}
			}
		}
		#endregion

	}

	 public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<CuteRioter>())
		{
			CuteRioter carac = other.GetComponent<CuteRioter>();
			// Rioters take 25 damage only while alive with their navigation agent enabled; cops
			// are stunned with 5 and damaged by 25 whenever alive.
			if (carac.navMeshAgent.enabled && carac.alive)
			{
				carac.DamagesReceived(25, null);
			}

		}
		
		else if (other.GetComponent<CuteCop>())
		{
			CuteCop carac = other.GetComponent<CuteCop>();
			if (carac.alive )
			{
				carac.StunEffect(5, false);
				carac.DamagesReceived(25, null);
			}

		}
		else if (other.GetComponent<BossSharkBuoy>())
        {
			// Touching a buoy makes it lift the rioters within its radius.
			other.GetComponent<BossSharkBuoy>().Elevate();
        }
        else if (other.GetComponent<Mine>())
        {
			other.GetComponent<Mine>().DestroyMine();
        }

    }
}
