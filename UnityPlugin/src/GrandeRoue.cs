/*
 * Runs a wheel boss in steps. Each Damage call advances actStep, enables that step's objects,
 * speeds up the two PeignoirTech timers, and from the second hit locks another assault wave.
 * Update spins the wheel faster as actStep grows and re-enables bombs after each finished wave.
 * When actStep reaches 5, DestroyGR plays a cutscene and drops the wheel between two explosions.
 * It then swaps scene objects and plays victory music.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GR_Steps
{
    public GameObject[] activatedGameobjects;
}

public class GrandeRoue : MonoBehaviour
{
    public GR_Steps[] steps;
    private Transform wheel;
    private Rigidbody wheelRigid;
    public PeignoirTech peignoirTech;
    public PeignoirTech peignoirTechTwo;
    public AnimationCurve speedCurve;
    /// <summary>
    /// actStep starts at -1, so the first Damage reaches step 0. steps needs an entry for each step
    /// Damage reaches.
    /// </summary>
    public int actStep = -1;
    public float minSpeed = 10.0f;
    public float maxSpeed = 300.0f;

    public AssaultStatue assaultStatue;

    public BombDispenser bombDispenser;

    public LandMark landmarkDestroy;

    public bool canGoNextWave = true;

    public Objectif landmarkObjectif;
    public float timeCompleteObjectif = 10;
    public float actTimeCompleteObjectif;

    public GameObject lastBombDispenser;

    void Start()
    {
        wheel = transform.FindChild("GrandeRoue");
        wheelRigid = wheel.GetComponent<Rigidbody>();
        // Lerp clamps the ratio, so actStep -1 gives 0.5. With 6 steps, step 2 gives 0.5 + 2/6 ≈
        // 0.83.
        peignoirTech.timeMultiplicator = Mathf.Lerp(0.5f, 1.5f, (float)actStep / (float)steps.Length);
        peignoirTechTwo.timeMultiplicator = Mathf.Lerp(0.5f, 1.5f, (float)actStep / (float)steps.Length);

		// activateOnDestroy needs at least two entries; these stay hidden until DestroyGR.
		activateOnDestroy [0].SetActive (false);
		activateOnDestroy [1].SetActive (false);
    }

    public TrapDoor lastBombTrapDoor;

    public GameObject grandeRoue;
    public GameObject grandeRoueDestroyPosition;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.L) && !ManagerGame.keyboardFrozen)
        {
            Damage();
        }

        if (Input.GetKeyDown(KeyCode.K) && !ManagerGame.keyboardFrozen)
        {
            StartCoroutine(DestroyGR());
        }

        // This runs once per finished wave, because it sets the flag that Damage clears. From step
        // 4 it also opens the last trap door.
        if (assaultStatue.currentWaveOver && bombDispenser.BombDistributionEnabled == false)
        {
            if (actStep >= 4)
            {
                lastBombTrapDoor.OpenTrapDoor();
            }
            bombDispenser.BombDistributionEnabled = true;
        }
        // Subtracting on z turns the wheel at between minSpeed and maxSpeed degrees per second,
        // picked by speedCurve.
        wheelRigid.MoveRotation(Quaternion.Euler(wheelRigid.rotation.eulerAngles - new Vector3(0, 0, 1) * Mathf.Lerp(minSpeed, maxSpeed, speedCurve.Evaluate((float)actStep / (float)steps.Length)) * Time.deltaTime));
    }

    public Transform[] cuteSceneDestroy;
    public AnimationCurve animYDestroy;

    public GameObject[] deactivateOnDestroy;
    public GameObject[] activateOnDestroy;

    public void Damage()
    {
        // Traced from -1: the first hit only reaches step 0. The second hit breaks the statue,
        // reaches step 1 and locks a wave. The hit reaching 5 runs DestroyGR instead of locking a
        // wave.
        if (actStep == 0)
        {
            assaultStatue.Break(Vector3.zero);
        }

        actStep++;


        AnarCam.instance.Shake(1.5f, 0.8f);

        foreach (GameObject actObject in steps[actStep].activatedGameobjects)
        {
            actObject.SetActive(true);
        }

        peignoirTech.timeMultiplicator = Mathf.Lerp(0.5f, 1.5f, (float)actStep / (float)steps.Length);
        peignoirTechTwo.timeMultiplicator = Mathf.Lerp(0.5f, 1.5f, (float)actStep / (float)steps.Length);

        if (actStep >= 5)
        {
            StartCoroutine(DestroyGR());
        }
        else if (actStep != 0)
        {
            assaultStatue.lockedWave++;
            assaultStatue.currentWaveOver = false;
        }

        // Bombs stay off until Update sees the next wave over.
        bombDispenser.BombDistributionEnabled = false;


    }

    public IEnumerator DestroyGR()
    {

		Music.Manager.EndAssault();
		Music.Manager.StopAllMusic();

        AnarCam.instance.PlayMiniCutscene(cuteSceneDestroy, CutSceneTrigger.CutsceneSkippableMode.NoSkip, false, false);


        yield return new WaitForSeconds(2.5f);

        ManagerGame.instance.Explosion(grandeRoue.transform.position, 20, true, 1, Particle.manager.ExplosionHeavyFast, null, true, 0.0f, false);

        float actTimeAnim = 0;
        float timeAnim = 1.5f;
        Vector3 basePositionGrandeRoue = grandeRoue.transform.position;
        Vector3 endPoisitionGrandeRoue = grandeRoueDestroyPosition.transform.position;


        // Over 1.5 s the wheel slides toward the destroy point, with its height set to the
        // starting height scaled by animYDestroy.
        while(actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.deltaTime;

            grandeRoue.transform.position = Vector3.Lerp(basePositionGrandeRoue, endPoisitionGrandeRoue, actTimeAnim / timeAnim);
            grandeRoue.transform.position = new Vector3(grandeRoue.transform.position.x, basePositionGrandeRoue.y * animYDestroy.Evaluate(actTimeAnim / timeAnim), grandeRoue.transform.position.z);
            yield return null;
        }

        ManagerGame.instance.Explosion(grandeRoue.transform.position, 100, true, 1, null, null, true, 0.0f, false);




		foreach(GameObject actObject in deactivateOnDestroy)
		{
			actObject.SetActive (false);
		}


		foreach(GameObject actObject in activateOnDestroy)
		{
			actObject.SetActive (true);
		}

		Music.Manager.PlayVictory();
    }
}
