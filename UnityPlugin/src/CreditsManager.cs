/*
 * Drives the credits walk. On its first Update it shows the credits canvas and gathers a
 * CreditsLeavePoint from each child. It hands the active followers out among those points and
 * records the starting distance from the group centre to endPosition. Every frame it turns the
 * remaining distance into a 0 to 1 progress value. That value raises anarTech.anarScale and slides
 * the camera offset forward. Closeness to the castle scales the offset and swings the camera angle
 * toward AngleCamChateau.
 */
using System.Collections.Generic;

using UnityEngine;

public class CreditsManager : MonoBehaviour
{
    private bool initDone = false;

    public AnarTech anarTech;

    public GameObject endPosition;
    float distanceEnd;

    public GameObject CanvasToEnable;

    public AnimationCurve CamOffsetCurve;

    public Transform ChateauDeSable;
    private Vector3 OriginalCamOffset;
    public AnimationCurve CamCurveCastle;
    public Vector3 AngleCamChateau;
    private Vector3 OriginalCamAngle;

    public List<CreditsLeavePoint> leavePoints = new List<CreditsLeavePoint>();

    public float minZAnarCamPosition = -207.6f;

    // Use this for initialization
    void Start()
    {
        // Baselines for the castle blending; the offset baseline is later replaced as progress
        // grows, the angle baseline never is.
        OriginalCamOffset = AnarCam.instance.CustomCamOffset;
        OriginalCamAngle = AnarCam.instance.CustomCamAngle;
    }

    // Update is called once per frame
    void Update()
    {
        if (!initDone)
        {
            initDone = true;

            CanvasToEnable.SetActive(true);

            foreach (Transform go in transform)
            {
                leavePoints.Add(go.GetComponent<CreditsLeavePoint>());
            }

            // Splits all followers but the last over the children other than two; e.g. 9 followers
            // and 5 children give 8 / 3 = 2 per point.
            int riotersForLeavePoint = (PlayerController.riotersActive.Count - 1) / (transform.childCount - 2);
            int indexLeavePoint = 0;
            int indexPerLeavePoint = 0;

            int i = 0;
            foreach (CuteRioter go in PlayerController.riotersActive)
            {
                // The final follower always goes to the last leave point, whose trigger starts the
                // closing scene.
                if (i == PlayerController.riotersActive.Count - 1)
                {
                    leavePoints[leavePoints.Count - 1].cuteRiotersByeBye.Add(go);
                    break;
                }
                leavePoints[indexLeavePoint].cuteRiotersByeBye.Add(go);
                indexPerLeavePoint++;
                if (indexPerLeavePoint >= riotersForLeavePoint)
                {
                    indexPerLeavePoint = 0;

                    // The index never passes the second-to-last point. Tracing 9 followers and 5
                    // children, points 0 to 3 get two each and point 4 gets only the last
                    // follower.
                    if (indexLeavePoint + 1 < leavePoints.Count - 1) indexLeavePoint++;
                }
                i++;
            }

            // Starting distance, kept as the denominator of the progress value below.
            distanceEnd = Vector3.Distance(PlayerController.meanPointRioters, endPosition.transform.position);
        }

        // Progress is 0 at the start and 1 at endPosition; e.g. starting 100 units away and now 30
        // away gives 0.7.
        float tempLerp = 1 - (Vector3.Distance(PlayerController.meanPointRioters, endPosition.transform.position) / distanceEnd);

        if (tempLerp > 0.7f)
        {
            AnarCam.instance.InFightTimer = 10;
        }

        // anarScale serves as a high-water mark, so progress only ratchets up; stepping back
        // neither shrinks it nor pulls the camera offset (-7 to 0 on z, shaped by CamOffsetCurve)
        // back.
        if (tempLerp > anarTech.anarScale)
        {
            OriginalCamOffset = Vector3.forward * Mathf.Lerp(-7, 0, CamOffsetCurve.Evaluate(tempLerp));
            anarTech.anarScale = tempLerp;
        }

        // The castle factor is the group's distance to the castle over 15, through CamCurveCastle;
        // the same value scales the offset and, inverted, blends the angle toward AngleCamChateau.
        AnarCam.instance.CustomCamOffset = OriginalCamOffset * CamCurveCastle.Evaluate(Vector3.Distance(PlayerController.meanPointRioters, ChateauDeSable.position) / 15);
        AnarCam.instance.CustomCamAngle = Vector3.Lerp(OriginalCamAngle, AngleCamChateau, 1 - CamCurveCastle.Evaluate(Vector3.Distance(PlayerController.meanPointRioters, ChateauDeSable.position) / 15));

        AnarCam.instance.AngleCameraX = 0;
    }

    private void LateUpdate()
    {
    }
}
