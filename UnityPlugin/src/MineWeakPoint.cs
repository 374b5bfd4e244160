/*
 * A target that mines attach to. Damage removes one mine from MinesOnMe, clears WaitForMine once
 * none remain, and forwards the hit to the boss selected by TypeofWeakPoint. Disable and Enable
 * switch the collider and the AutoAimable tag together.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineWeakPoint : MonoBehaviour {

    public WeakType TypeofWeakPoint;
    public enum WeakType
    {
        ReykjavikBoss
    }

    internal bool WaitForMine;
    internal List<Mine> MinesOnMe = new List<Mine>();
    public ReykjavikBoss BossReykjavik;

    public void Damage (Mine lamine) {
        MinesOnMe.Remove(lamine);
        if (MinesOnMe.Count == 0) WaitForMine = false;
        switch (TypeofWeakPoint)
        {
            case WeakType.ReykjavikBoss:
                BossReykjavik.MineDamage();
                break;
        }
    }
    
    public void Disable()
    {
        GetComponent<Collider>().enabled = false;
        tag = "Untagged";
    }

    public void Enable()
    {
        GetComponent<Collider>().enabled = true;
        tag = "AutoAimable";
    }
}
