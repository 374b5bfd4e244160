/*
 * Runs one stop on the credits route, a trigger volume that sends its assigned followers away as
 * they walk through. An ordinary point deactivates each assigned character that enters and sends
 * its navmesh agent to the first child's position. The last point instead takes control from the
 * player, sends the follower there and runs LastPointScene. That coroutine waits for the follower
 * to arrive, cheers, walks it to the second child and plays the closing camera cutscene. It then
 * fades to black and loads the final menu. CreditsManager fills the follower lists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CreditsLeavePoint : MonoBehaviour
{
    /// <summary>
    /// Filled once by CreditsManager on its first Update; only characters listed here react to this
    /// trigger.
    /// </summary>
    public List<CuteRioter> cuteRiotersByeBye = new List<CuteRioter>();
    private Vector3 leavePosition;
    public bool lastPoint;
    public Transform[] cutSceneEnd;
    private bool lastSceneStarted;

    private void Start()
    {
        // Child 0 is the gathering spot; LastPointScene also reads child 1, so a last point needs
        // at least two children.
        leavePosition = transform.GetChild(0).transform.position;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.transform.tag == "Character")
        {
            CuteRioter cutRioter = other.GetComponent<CuteRioter>();
            // Takes a CuteRioter from every "Character"-tagged collider; characterActive false
            // marks a character already sent off, so re-entering does nothing.
            if (cutRioter.characterActive && cuteRiotersByeBye.Contains(cutRioter))
            {
                if (!lastPoint)
                {
                    cutRioter.characterActive = false;
                    cutRioter.navMeshAgent.SetDestination(leavePosition);
                }
                else if (!lastSceneStarted)
                {
                    lastSceneStarted = true;
                    PlayerController.instance.canControl = false;
                    cutRioter.navMeshAgent.SetDestination(leavePosition);
                    // On the last point the follower stays active, so the flag above keeps the
                    // sequence from starting more than once.
                    StartCoroutine(LastPointScene());
                }
            }

        }
    }

    private System.Collections.IEnumerator LastPointScene()
    {
        // Follows the first assigned character, not necessarily the one that entered; with
        // CreditsManager's assignment the last point holds the final active follower.
        CuteRioter lastRioter = cuteRiotersByeBye[0];

        // Compares on the horizontal plane by giving the target the character's own height, so a
        // vertical offset can't keep the loop waiting; arrival means within 0.5 units.
        while(Vector3.Distance(lastRioter.transform.position, new Vector3(leavePosition.x, lastRioter.transform.position.y, leavePosition.z)) > 0.5f)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        lastRioter.animator.SetTrigger("joyjumpTrigger");

        Particle.manager.LoveStart.PlayOneShot(lastRioter.transform.position + Vector3.up * 0.5f);

        yield return new WaitForSeconds(1.5f);

        lastRioter.navMeshAgent.SetDestination(transform.GetChild(1).transform.position);

        yield return new WaitForSeconds(1.5f);

        AnarCam.instance.cutSceneTransSpeed = 0.5f;
        AnarCam.instance.PlayMiniCutscene(cutSceneEnd, CutSceneTrigger.CutsceneSkippableMode.NoSkip);

        yield return new WaitForSeconds(1.5f);

        // Tints the fade image black, so the fade below goes to black instead of white.
        AnarCam.instance.WhiteFadeImage.GetComponent<Image>().color = Color.black;

        float actTimeAnim = 0;
        float timeAnim = 7;

        while (actTimeAnim < timeAnim)
        {
            // Unscaled time keeps the fade at 7 real seconds whatever the time scale; e.g. 3.5 s
            // in gives WhiteCamFade 0.5, reaching 1 at 7 s.
            actTimeAnim += Time.unscaledDeltaTime;

            AnarCam.instance.WhiteCamFade = actTimeAnim / timeAnim;

            yield return null;
        }

        yield return new WaitForSeconds(1);

        FadeTransitionScript.ToUse.PlayTransition("MenuFinal");
        
    }
}
