/*
 * Drives a meteor strike on a ground spot. In the editor it keeps its trigger, height and
 * danger-area preview in sync with Radius; in play it waits hidden until a rioter enters the
 * trigger. Activation starts a two-second alarm value running from 0 to 1, which brings the meteor
 * down, grows the danger marker and scares nearby cops halfway through. At 1 the impact fires
 * once: an explosion, camera shake, crater, damage inside Radius, a widening NavMesh obstacle and
 * four fumes around the rim.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class MoonLanding : MonoBehaviour {

    public SphereCollider myTrigger;
    public Transform DangerArea;
    public AnimationCurve DangerAreaCurve;
    public AnimationCurve MeteorCurve;
    public Transform MeteorScaler;
    public Transform Meteor;
    public Renderer Crater;
    public ParticleSystem ImpactParticles;
    public Fume[] fumes;
    public LavaGeyser ForceWarmingOnCrash;
    public bool FindClosestGeyser;
    NavMeshObstacle MyObstacle;
    public Transform MeteorHeat;
    [Range(1, 10)]
    public float Radius = 1;
    public float DangerAreaScaler = 1;
    /// <summary>
    /// Idle at -1. Activate sets it to 0 and Update raises it to 1, after which the play branch
    /// stops running.
    /// </summary>
    float AlarmDangerZone = -1;
    public bool ShowDanger = true;

    void Start()
    {
        if (Application.isPlaying)
        {
            MyObstacle = GetComponent<NavMeshObstacle>();
            // The trigger extends 3.5 units past Radius, the same size the editor branch of Update
            // keeps.
            myTrigger.radius = Radius + 3.5f;
            GetComponent<Renderer>().enabled = false;
            DangerArea.localScale = Vector3.zero;
            Crater.enabled = false;
            // Sits just below ground level at y = -0.05, as in the editor branch.
            transform.position = new Vector3(transform.position.x, -0.05f, transform.position.z);
            MeteorScaler.localScale = Vector3.zero;
        }
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            // This code only clears the flag; no search runs here.
            if (FindClosestGeyser)
            {
                FindClosestGeyser = false;
            }
            if (ForceWarmingOnCrash != null)
            {
                Debug.DrawLine(transform.position + Vector3.up, ForceWarmingOnCrash.transform.position + Vector3.up, Color.yellow);
            }
            // Editor only: keeps the same trigger size and sunken height as Start and shows the
            // danger area at full size.
            myTrigger.radius = Radius + 3.5f;
            transform.position = new Vector3(transform.position.x, -0.05f, transform.position.z);
            DangerArea.localScale = DangerAreaScaler * Radius * Vector3.one;
        }
        else if (AlarmDangerZone != -1 && AlarmDangerZone < 1)
        {
            // Checked before the increment, so the meteor gets one random orientation, on the
            // first alarm frame only.
            if (AlarmDangerZone == 0)
            {
                Meteor.localRotation = Quaternion.Euler(new Vector3(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)) * 360);
            }
            MeteorHeat.forward = -Vector3.up;

            bool refreshDangerLook = false;
            float lastChanceThreshold = 0.65f;
            float previousAlarm = AlarmDangerZone;
            // Rises at half the frame time, so the alarm takes two seconds. The Min makes it land
            // exactly on 1, so the impact test matches.
            AlarmDangerZone = Mathf.Min(1, AlarmDangerZone + Time.deltaTime / 2);

            // Crossing 0.5, one second in, sends cops within Radius + 16 to their rally point
            // once.
            if (previousAlarm < 0.5f && AlarmDangerZone >= 0.5f)
            {
                ScareNearbyCops();
            }
            // The danger look is set on the first frame and again when the alarm crosses 0.65,
            // which switches to the last-chance height and color.
            if (previousAlarm == 0 || previousAlarm < lastChanceThreshold && AlarmDangerZone >= lastChanceThreshold)
            {
                refreshDangerLook = true;
            }

            if (ShowDanger)
            {
                DangerArea.localScale = DangerAreaScaler * Radius * Vector3.one * DangerAreaCurve.Evaluate(AlarmDangerZone);
            }
            MeteorScaler.localScale = Radius * 0.228f * Vector3.one * MeteorCurve.Evaluate(AlarmDangerZone);
            // The meteor falls along a fixed slant. Its offset is (1/4, 1, 1/3) times 120 at alarm
            // 0, e.g. (15, 60, 20) at 0.5, and it reaches the spot at 1.
            MeteorScaler.localPosition = (Vector3.up + Vector3.forward / 3 + Vector3.right / 4) * (1 - AlarmDangerZone) * 120;

            if (refreshDangerLook)
            {
                DangerArea.position = new Vector3(transform.position.x, AlarmDangerZone < lastChanceThreshold ? ManagerGame.instance.DangerHeightNormal : ManagerGame.instance.DangerHeightImportant, transform.position.z);
                DangerArea.GetComponent<Renderer>().material.SetColor("_Col", AlarmDangerZone < lastChanceThreshold ? ManagerGame.instance.colorDangerZone : ManagerGame.instance.colorDangerZoneLastChance);
            }

            // Runs on one frame only, since the next Update fails the AlarmDangerZone < 1 test.
            if (AlarmDangerZone == 1)
            {
                // Impact
                ImpactParticles.startSize = Radius * 1.3f;
                ManagerGame.instance.Explosion(transform.position, 25, false, 1, null, null, true, 0, false);
                AnarCam.instance.Shake(1, 0.8f);
                Crater.enabled = true;
                ImpactParticles.Play();
                if (ForceWarmingOnCrash != null)
                {
                    ForceWarmingOnCrash.Warming = true;
                }

                // Deals 100 damage to each collider inside Radius that is tagged Character and has
                // a CuteCharacters component.
                Collider[] hits = Physics.OverlapSphere(transform.position, Radius);
                foreach (Collider hit in hits)
                {
                    if (hit.transform.tag == "Character")
                    {
                        CuteCharacters character = hit.transform.GetComponent<CuteCharacters>();
                        if (character != null)
                        {
                            character.DamagesReceived(100, gameObject);
                        }
                    }
                }

                StartCoroutine(GrowObstacle());

                // Uses the first four fumes, so the array needs at least four entries; each goes
                // to a random angle on a circle of radius Radius - 0.1.
                for (int i = 0; i < 4; i++)
                {
                    fumes[i].enabled = true;
                    fumes[i].Active = true;
                    fumes[i].transform.position = transform.position + Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)) * Vector3.forward * (Radius - 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Widens the NavMesh obstacle from 0.01 to Radius over about a third of a second, one step per
    /// frame.
    /// </summary>
    IEnumerator GrowObstacle()
    {
        float progress = 0;
        while (progress < 1)
        {
            progress = Mathf.Min(1, progress + Time.deltaTime * 3);
            MyObstacle.radius = Mathf.Lerp(0.01f, Radius, progress);
            yield return null;
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        // Only rioters trigger the strike, and only while ShowDanger is on.
        if (col.GetComponent<CuteRioter>() && ShowDanger)
        {
            Activate();
        }
    }

    public void Activate()
    {
        // Turns off this object's SphereCollider and starts the alarm; a repeat call restarts it
        // from 0.
        GetComponent<SphereCollider>().enabled = false;
        AlarmDangerZone = 0;
    }

    public void ScareNearbyCops()
    {
        // Searches every CuteCop in the scene, so the cost grows with the number of cops.
        CuteCop[] cops = FindObjectsOfType<CuteCop>();
        for (int i = 0; i < cops.Length; i++)
        {
            if (Vector3.Distance(transform.position, cops[i].transform.position) < Radius + 16)
            {
                cops[i].GotoRallypoint(true);
            }
        }
    }
}
