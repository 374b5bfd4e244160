/*
 * Boss hand hit box that, on each hit, passes its remaining life to the hand's animator in quarter
 * steps, shakes the camera and plays a metal hit sound, and reports death to BossDonutHand only
 * while alive.
 */
using UnityEngine;

public class MeleeHitBoxBossDonutHand : MeleeHitBox {

	BossDonutHand bossDonutHand;

	public override void Awake () {
		base.Awake();
		bossDonutHand = this.GetComponent<BossDonutHand>();
	}

	public override void Damage (int dam) {
		base.Damage(dam);
		// The life ratio is rounded to the nearest quarter, with ties to even: 0.6 gives 2.4, then
		// 2, then 0.5.
		float liftDamage = (float)System.Math.Round((float)HitLife / (float)HitLifeBase * 4, System.MidpointRounding.ToEven) / 4;
		bossDonutHand.handAnimator.SetFloat("floatLiftDamages", 1.0f - liftDamage);
		AnarCam.instance.Shake(0.2f, 0.8f);
		Sound.Manager.BossHandMetalHit.Play();

		AnarCam.instance.Shake(0.2f, 0.8f);
	}

	public override void Revive () {
		base.Revive();
		bossDonutHand.handAnimator.SetFloat("floatLiftDamages", 0);
	}

	public override void Killed () {
		if (alive) {
			bossDonutHand.Killed();
			base.Killed();
		}

	}
}
