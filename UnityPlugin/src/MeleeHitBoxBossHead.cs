/*
 * Acts as the boss's head hit box. Each hit updates the auto-aim life ratio and shakes the camera.
 * A kill while the boss act step is below 3 strips one shield piece and starts head recovery. From
 * step 3 on, a kill starts the ending cutscene unless it has already been launched.
 */
using UnityEngine;

public class MeleeHitBoxBossHead : MeleeHitBox
{
   public ParticleSystem partDestroyed;
   public int shieldState;
   public GameObject[] partShield;

   public override void Awake()
   {
      base.Awake();
   }

   public override void Start()
   {
      base.Start();
   }

   public override void Damage(int dam)
   {
      base.Damage(dam);
      // The float cast avoids integer division, so 30 of 120 hit life gives 0.25 instead of 0.
      autoAimSpec.LifeLeft = (float)HitLife / HitLifeBase;
      AnarCam.instance.Shake(0.2f, 0.8f);
   }

   public override void Killed()
   {
      if (alive)
      {
         if (BossDonut.instance.actStep < 3)
         {
            transform.localPosition = new Vector3(0, 0.45f, 0);
            partDestroyed.Play();
            Sound.Manager.BagCoins.Play();
            Sound.Manager.MonkeyDamage.Play();
            // shieldState indexes partShield, so each early kill destroys the next shield piece in
            // array order.
            Destroy(partShield[shieldState]);
            shieldState++;
            StartCoroutine(BossDonut.instance.HeadRecover());
            DeactivateAimable();
            base.Killed();
         }
         else if (!BossDonut.instance.endLaunched)
         {
            Debug.Log("Congratz!");
            DeactivateAimable();
            BossDonut.instance.EndCutScene();
         }
      }
   }
}
