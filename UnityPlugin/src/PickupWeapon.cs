/*
 * Gives a carryable prop weapon behavior with an ammo count. ShootTarget fires through the virtual
 * ShootDevice, which does nothing here, and spends one round per shot. Awake marks the sibling
 * Props component as a weapon, so that component must be present.
 */
using UnityEngine;

public class PickupWeapon : MonoBehaviour
{
   public int Target = 0;
   public int Ammo = 10;
   public int AmmoMax = 10;
   public int DamageByCrowd = 100;
   public int DamageByFoes = 40;
   [HideInInspector]
   public Props myProp;
   public bool destroyOnNoAmmo;
   
   internal bool ReadyToFire = true;

   void Awake()
   {
      myProp = GetComponent<Props>();
      myProp.Weapon = true;
   }

   public void DropFromEnnemy()
   {
      Target = 1;
   }

   public void ShootTarget(Vector3 shootposition)
   {
      if (Ammo > 0 && ReadyToFire)
      {
         ShootDevice(shootposition);
         Ammo--;
         // With destroyOnNoAmmo set, the shot that uses the last round makes the carrier's
         // CuteRioter drop the prop.
         if(destroyOnNoAmmo && Ammo <= 0 && myProp != null && myProp.carrier != null)
         {
            myProp.carrier.GetComponent<CuteRioter>().KillProps();
         }
      }
   }

   public virtual void ShootDevice(Vector3 shootpos)
   {
   }

   public void SetRightScale()
   {
      transform.localScale = Vector3.one * 0.8f;
   }

   public Vector3 FlatVector(Vector3 vec)
   {
      return (new Vector3(vec.x, 0f, vec.z));
   }

   public void FixInterpolation(Rigidbody body)
   {
      body.interpolation = RigidbodyInterpolation.Interpolate;
   }
}
