/*
 * Runs a statue that, once broken, sounds an alarm and drives barrack waves until none are left.
 * Damage counts down three hits, then the head jitters for a second before Break launches it;
 * Break and DelayBreak can also be called directly. After the break, eventstatue steps from 1 to 4
 * on alarmevent timers: siren after 0.5 s, alert music and the first wave 2 s later, then new
 * waves as barracks finish. When no barrack accepts the next wave, a 2.5 s collapse with
 * explosions completes the objective and ends the assault.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssaultStatue : MonoBehaviour {

    public bool Broken;
    public Transform Head;
    public Transform Gyrophare;
    Transform StatueBody;
    Transform gyrolight;

    public AnimationCurve popgyro;
    public AnimationCurve shakestatue;

    float gyropos;
    float alarmevent;
    /// <summary>
    /// Stage of the post-break sequence: 0 intact, 1 waiting for the siren, 2 waiting for the first
    /// wave, 3 running waves, 4 collapsing.
    /// </summary>
    int eventstatue = 0;

    private GameObject[] barracks;
    List<Barrack> activebarracks = new List<Barrack>();
    /// <summary>
    /// Starts at -1 so the increment in Break makes the first wave 0.
    /// </summary>
    int WaveStep = -1;
    Vector3 statueproject = Vector3.zero;

    int Life = 3;

    float headshine;

    public CopSwitch ButtonStart;
    public CopSwitch ButtonEnd;

    /// <summary>
    /// -1 means no break countdown; Damage sets it to 0 once Life is gone.
    /// </summary>
    float alarmBreak = -1f;

    private AnarTech anartechref;

    /// <summary>
    /// -1 means the alarm pulse is idle; Break sets it to 0 to start it.
    /// </summary>
    float alarmstartangle = -1f;

    public bool currentWaveOver = false;

    /// <summary>
    /// When not -1, a finished wave only advances if WaveStep equals it; with 2, wave 2 leads to
    /// wave 3, which then holds with currentWaveOver true.
    /// </summary>
    public int lockedWave = -1;

	// Use this for initialization
	void Start () {
        anartechref = FindObjectOfType<AnarTech>();
        gyrolight = Gyrophare.GetChild(0);
        barracks = GameObject.FindGameObjectsWithTag("Barrack");
        StatueBody = Head.parent;
	}
	
	// Update is called once per frame
	void Update () {

        if (alarmstartangle != -1f)
        {
            // The angle grows 3 per second and is clamped at 18.849556, about 6.3 s in all;
            // reaching the clamp returns it to the idle -1.
            alarmstartangle = Mathf.Min(18.849556f, alarmstartangle + Time.deltaTime * 3f);
            // The alarm level pulses as |sin(angle)|, scaled by a factor that dips slightly once
            // the angle passes 9.424778.
            anartechref.AlarmOverride = Mathf.Abs(Mathf.Sin(alarmstartangle))*Mathf.Clamp01(1f-Mathf.Clamp01(alarmstartangle-9.424778f)/ 9.424778f);
            if (alarmstartangle == 18.849556f)
            {
                alarmstartangle = -1f;
            }
        }

        if (headshine > 0)
        {
            // The blink lasts a third of a second; emission is white while floor(headshine*4) is
            // odd, so it ends black at 0.
            headshine = Mathf.Max(0, headshine - Time.deltaTime * 3);
            float shine = 1;
            if (Mathf.Floor(headshine * 4) % 2 == 0)
            {
                shine = 0;
            }
            Head.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.Lerp(Color.black, Color.white, shine));
        }

        if (!Broken && alarmBreak >= 0f)
        {
            alarmBreak += Time.deltaTime;
            // The jitter radius grows with time and reaches 0.4 at one second, when the head
            // breaks off backwards.
            Head.localPosition = Vector3.forward*7.480617f + Random.insideUnitSphere * 0.4f* alarmBreak;
            if (alarmBreak >= 1f)
            {
                Break(-transform.forward);
            }
        }

        if (Broken)
        {
            if (alarmevent > 0 && eventstatue < 4)
            {
                alarmevent = Mathf.Max(0, alarmevent - Time.deltaTime);
                if (alarmevent <= 0)
                {
                    if (eventstatue == 1)
                    {
                        Sound.Manager.SirenAlarm.Play();
                        eventstatue = 2;
                        alarmevent = 2.0f;
                    }
                    else if (eventstatue == 2)
                    {
                        Music.Manager.PlayAlert();
                        eventstatue = 3;
                        // The first wave goes to every barrack without checking what StartWave
                        // returns, unlike later waves.
                        foreach(GameObject go in barracks)
                            {
                                go.GetComponent<Barrack>().StartWave(WaveStep);
                                activebarracks.Add(go.GetComponent<Barrack>());
                            }
                    }
                }
            }

            if (eventstatue == 3)
            {
                bool havewavecurrentactive = false;
                foreach(Barrack bar in activebarracks)
                {
                    if (!bar.WaveOver)
                    {
                        havewavecurrentactive = true;
                        break;
                    }
                }

                if (!havewavecurrentactive)
                {
                    currentWaveOver = true;
                }

                if (!havewavecurrentactive)
                {
                    if (lockedWave == -1 || lockedWave == WaveStep)
                    {
                        activebarracks.Clear();

                        WaveStep++;
                        currentWaveOver = false;
                        foreach (GameObject go in barracks)
                        {
                            // Only barracks that accept this wave are tracked; if none accept, the
                            // waves end.
                            if (go.GetComponent<Barrack>().StartWave(WaveStep))
                            {
                                activebarracks.Add(go.GetComponent<Barrack>());
                            }
                        }

                        if (activebarracks.Count == 0)
                        {
                            eventstatue = 4;
                            alarmevent = 2.5f;
                        }
                    }
                }
            }

            gyrolight.Rotate( Vector3.forward*Time.deltaTime*300);
            gyropos = Mathf.Min(1, gyropos + Time.deltaTime * 1);

            if (eventstatue != 4)
            {
                // statueproject picks the rock axis from the break direction, and the curve over
                // gyropos, which fills in one second, is multiplied by 20 degrees.
                StatueBody.localRotation = Quaternion.Euler(-statueproject * shakestatue.Evaluate(gyropos) * 20);

            }
            float popval = popgyro.Evaluate(gyropos);

            if (eventstatue != 4)
            {
                Gyrophare.localScale = new Vector3(1 + popval, 1 + popval, 1 - popval);
            }

        }

        if (eventstatue == 4 && alarmevent > 0)
        {
            float laststate = alarmevent;
            alarmevent = Mathf.Max(0, alarmevent - Time.deltaTime);
            // An explosion and a small fire spawn each time alarmevent crosses a multiple of 1/3,
            // about every third of a second over the 2.5 s.
            if (Mathf.Floor(alarmevent * 3) != Mathf.Floor(laststate * 3))
            {
                ManagerGame.instance.Explosion(transform.position + Vector3.up * Random.Range(1, 4) + Vector3.forward * Random.Range(-1.5f, 1.5f) + Vector3.right * Random.Range(-1.5f, 1.5f), 20, false, 1, Particle.manager.ExplosionSimple, this.gameObject);
                Particle.manager.MiniFire.GetOne(transform.position + Vector3.up * 2 + Random.onUnitSphere * 1.5f, true);
            }

            // The lerp factor is negative for the first half second and clamps to 0, so the tilt
            // to 9 degrees runs over the last 2 seconds.
            StatueBody.localRotation = Quaternion.Lerp(Quaternion.Euler(Vector3.zero), Quaternion.Euler(-Vector3.right * 9), (2 - alarmevent) / 2);
            // Reached once, on the frame the timer hits zero, because the enclosing check needs
            // alarmevent above zero.
            if (alarmevent == 0)
            {
				if (Gyrophare != null)
				{
					ManagerGame.instance.Explosion (Gyrophare.transform.position + Vector3.up, 10, true, 1);
					Gyrophare.transform.localScale = Vector3.zero;
				}
                ButtonEnd.TurnedOn = false;
                ButtonStart.TurnedOn = false;
                if (GetComponent<Objectif>())
                {
                    GetComponent<Objectif>().Completed();
                }
                Music.Manager.EndAssault();
            }

        }
	}

    public IEnumerator DelayBreak()
    {
        yield return new WaitForSeconds(6);
        Break(Vector3.forward);
    }

    public void Break(Vector3 directionbreak)
    {
        if (!Broken)
        {
            alarmstartangle = 0;
            Music.Manager.StopAllMusic();
            ButtonStart.TurnedOn = true;
            Broken = true;
            Head.tag = "Untagged";
            Head.GetComponent<Rigidbody>().isKinematic = false;
            Head.GetComponent<Rigidbody>().useGravity = true;
            Head.localScale = Vector3.one / 1.5f;
            Head.parent = null;
            // The head flies opposite to the given direction at speed 10, plus 6 upward.
            Head.GetComponent<Rigidbody>().velocity = -directionbreak * 10 + Vector3.up*6;
            AnarCam.instance.Shake(0.6f, 0.8f);

            ManagerGame.instance.Explosion(Head.position, 1, false, 1, Particle.manager.ExplosionSimple);

            Gyrophare.GetComponent<Renderer>().enabled = true;
            gyrolight.GetComponent<Renderer>().enabled = true;
            gyropos = 0;

            // Runs one Update at once so the broken-state visuals apply this frame, before
            // eventstatue is set.
            Update();
            eventstatue = 1; alarmevent = 0.5f;
            // The comparisons are exact, so any other direction leaves statueproject at zero and
            // the statue does not rock.
            if (directionbreak == transform.forward)
            {
                statueproject = Vector3.right;
            }
            if (directionbreak == -transform.forward)
            {
                statueproject = -Vector3.right;
            }
            if (directionbreak == -transform.right)
            {
                statueproject = Vector3.up;
            }
            if (directionbreak == transform.right)
            {
                statueproject = -Vector3.up;
            }

            WaveStep++;
        }
    }

    public void Damage()
    {
        if (!Broken)
        {
            headshine = 1;
            Head.GetChild(0).GetComponent<ParticleSystem>().Play();
            Head.localRotation = Quaternion.Euler(Random.insideUnitSphere*10);
            Life--;
            Sound.Manager.PropDestroy.Play();
            // Checking alarmBreak == -1f keeps further hits from restarting a countdown that is
            // already running.
            if (Life <= 0 && alarmBreak == -1f)
            {
                alarmBreak = 0;
            }
        }
    }
}
