/*
 * A bomb that destroys itself a few seconds after it is let go. Carrying it holds the countdown at
 * -1, and release restarts it at 3 seconds. When the countdown reaches zero, the bomb is destroyed
 * and removed from the tennis boss's Bombs list. Touching an object whose name starts with Grid
 * destroys it at once and makes the boss blow up that grid.
 */
using UnityEngine;

public class MonkeyBomb : BombHotPotato
{
    internal Boss_AnarlandTennis TennisBoss;
    public ParticleSystem PartDestroy;
    internal bool Gulped;

    private bool WasCarried = true;
    private float CountdownExplosion = 3;

    private void Start()
    {
        myProp.ImBomb = true;
        Timer = 1;
    }

    // Update is called once per frame
    private void Update()
    {
        if (myProp.carried) {
            WasCarried = true;
            CountdownExplosion = -1;
        }
        if (WasCarried && !myProp.carried && CountdownExplosion == -1) {
            CountdownExplosion = 3;
        }
        if (CountdownExplosion > 0)
        {
            CountdownExplosion = Mathf.Max(0, CountdownExplosion - Time.deltaTime);
            if (CountdownExplosion == 0) {
                Destroy(gameObject);
                Boss_AnarlandTennis.Instance.Bombs.Remove(this);
            }
        }
    }

    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.name.StartsWith("Grid"))
        {
            Destroy(gameObject);
            TennisBoss = Boss_AnarlandTennis.Instance;
            TennisBoss.Bombs.Remove(this);
            TennisBoss.BlowupGrid(col.transform);
        }
    }

    void OnDestroy() {
        if (!Gulped)
        {
            // Unless Gulped, the effect is unparented so it outlives the bomb, then played and
            // destroyed after 2 seconds.
            PartDestroy.transform.parent = null;
            PartDestroy.GetComponent<ParticleSystem>().Play();
            Destroy(PartDestroy.gameObject, 2.0f);
        }
    }
}
