/*
 * Plain data for a path point: wait time, barracks, copters to wake, wave number, door check, and
 * slowdown and alarm flags.
 */
using UnityEngine;

public class ProtectPathPoint : MonoBehaviour
{
    public float timeWait = 0;
    public bool waitForBarracks = false;

    public Barrack[] barracks;

	public Copter[] CoptersToAwake;

    public bool ShouldCopterAttackCart;

    public int waveNumber = 0;

    public DoorOpenCheck doorOpeningWait = null;

    public bool SlowDownpoint = false;

    public bool StartAlarm = false;
}
