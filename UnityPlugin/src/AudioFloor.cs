/*
 * Routes this object's AudioSource to the default SFX mixer group if it has none, and plays the
 * building-on-ground sound where a BuildingLevel that can deal damage hits it.
 */
using UnityEngine;

//-- magic script that should handle all audio interaction with the ground/floor
public class AudioFloor : MonoBehaviour {

	void Start () 
    {
        AudioSource src = GetComponent<AudioSource>();
        if (src && src.outputAudioMixerGroup == null && Sound.Manager != null)
        {
            src.outputAudioMixerGroup = Sound.Manager.DefaultSFXGroup;
        }
    }
	
	private void OnCollisionEnter(Collision OtherCollider)
	{
        if  (OtherCollider.gameObject.GetComponent<BuildingLevel>())
        {
            if (OtherCollider.gameObject.GetComponent<BuildingLevel>().canDealDamages)
            {
                Sound.Manager.BuildingOnGround.Play(OtherCollider.collider.transform.position);
            }
        }
	}
}
