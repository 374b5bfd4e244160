using UnityEngine;

public class BossSharkBase : MonoBehaviour 
{

	public bool baseActive;													// Les pieds fonctionnent et tire

	public BossSharkLeg[] baseLegs;											// Les pieds
	public float baseLegsRotationOffset;									// On veut que les pieds tirent en sens inverse pour couvrir toute la surface
	public float[] baseLegsRotation;										// On veut que les pieds tirent en sens inverse pour couvrir toute la surface

	public int actStep;														// Etape actuelle dans le tableau Step
	public StepShots[] steps;												// Etapes des pieds

	private float actTimeShoot;												// Temps actuel avant de tirer

	private bool disappear;												// Le socle de la base disparait ?
	private float actTimeDisappear;											// Temps de la disparition
	public float timeDisappear = 3;											// Temps pour que la base disparaisse
	public AnimationCurve animDisappear;									// Animation disparition de la base
	private Vector3 disappearBasePosition;									// Position du socle avant de descendre
	private Vector3 disappearEndPosition;									// Position du socle apres descente
	public Transform[] pillars; 											// Différents socles
	public ParticleSystem partSandDisappear;								// Sables qui s'écoulent pendant la disparition

	void Start () 
	{

	}

	void Update () 
	{
		if (baseActive)
		{
			actTimeShoot += Time.deltaTime;
			// steps[actStep] must exist; actStep is never advanced here.
			if (actTimeShoot > steps[actStep].timeShoot)
			{
				actTimeShoot = 0;

				for (int i=0; i < steps[actStep].indexesLegs.Length; i++)
				{
					// The indexes are changed in the asset data, so the firing legs rotate through
					// the list every tick and keep that position later on.
					steps[actStep].indexesLegs[i]++;
					// Wraps to 0, so the legs fire in order round the list.
					if (steps[actStep].indexesLegs[i] >= baseLegs.Length)
						steps[actStep].indexesLegs[i] = 0;
					// Needs one baseLegsRotation entry per leg; the base yaw +90 plus the offsets
					// turns each wave direction.
					baseLegs[steps[actStep].indexesLegs[i]].Shoot(steps[actStep].waveSpeed, transform.eulerAngles.y + 90 + baseLegsRotationOffset + baseLegsRotation[steps[actStep].indexesLegs[i]]);
				}
			}
		}
		else if (disappear)
		{
			actTimeDisappear += Time.deltaTime;

			transform.position = Vector3.Lerp(disappearBasePosition, disappearEndPosition, animDisappear.Evaluate(actTimeDisappear/timeDisappear));

			if (actTimeDisappear > timeDisappear)
			{
				disappear = false;
				foreach (Transform p in pillars)
					p.transform.parent = null;
				partSandDisappear.Stop();
			}
		}
	}

	public void SandDisappear() // Appel la descente du socle de la base + les sables qui s'écoulent
	{
		disappear = true;
		actTimeDisappear = 0;
		baseActive = false;
		foreach (Transform p in pillars)
			p.transform.parent = transform;

		disappearBasePosition = transform.position;
		// A fixed 20 units down, from where the base is when this is called.
		disappearEndPosition = transform.position - new Vector3(0,20,0);

		partSandDisappear.transform.position = transform.position;
		partSandDisappear.Play();

		SharkBoss.instance.animationCouvercle.Play("animCouvercleCloseB");
		// Keeps the lid shut instead of reopening after the close animation.
		SharkBoss.instance.closeAfterAnim = false;

		Sound.Manager.Earthquake.Play();
	}

}

[System.Serializable]
public class StepShots
{
	public int[] indexesLegs;			// Pieds qui commence le tir
	public float timeShoot = 3;			// Temps entre les tirs
	public float waveSpeed = 3;			// Vitesse d'ouverture de la vague
}
