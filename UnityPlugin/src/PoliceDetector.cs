/*
 * Detection cone under a cop, or under a copter when CopterDetector is set, reacts to whatever
 * enters its trigger. For a cop, an active rioter starts a detection: DetectEffect plays the
 * call-out and alerts allies. Update then fades the cone through gradDetect before attacking. A
 * fleeing fellow cop or a fast-moving prop leads to an investigation instead. A copter cone hands
 * its find to the parent Copter and hides itself. hasDetected blocks new detections until the cop
 * has no attack target again.
 */
using UnityEngine;

public class PoliceDetector : MonoBehaviour {

	public AudioMultiSound audioCopsDetect;
	private CuteCop cuteCop;

	/// <summary>
	/// Length in seconds of the cone's color animation after a detection.
	/// </summary>
	float timeDetectAnimation = 0.5f;
	private bool detectAnimation;
	private float actTimeDetectAnimation;

	/// <summary>
	/// Delay in seconds between spotting a moving prop and starting the investigation animation.
	/// </summary>
	float timeInvestEffect = 1f;

	float actTimeInvestEffect;

	private GameObject detectTarget;
	/// <summary>
	/// Vector3.zero means no pending investigation; Update resets the field to that value once the
	/// position is used or dropped.
	/// </summary>
	private Vector3 investigatePosition;
	private bool somethingStrange;
	public bool CopterDetector;

	public bool hasDetected;

	private Material matCone;
	private Color baseColor;
	public Gradient gradDetect;

	void Start () {
		cuteCop = transform.parent.GetComponent<CuteCop>();
		matCone = GetComponent<MeshRenderer>().material;
		baseColor = matCone.color;
	}

	void OnTriggerEnter(Collider other)
	{
		if (!CopterDetector)
		{
			// If character in the detect cone
			if (other.transform.tag == "Character" && !hasDetected && !detectAnimation)
			{
				CuteCharacters cuteCharacter = other.GetComponent<CuteCharacters>();
				// Rioter, we detect him !!
				if (cuteCharacter.characterActive && cuteCharacter.type == (int)CuteCharacters.Type.Rioter)
				{
					if (cuteCop.typeCops == CuteCop.CopType.Grenadeer) transform.parent.GetComponent<CuteCopGrenadeer>().grenadeerMode = 0;
					if (cuteCop.typeCops == CuteCop.CopType.SpiderTank) transform.parent.GetComponent<CuteCopSpiderTank>().spiderTankMode = 0;

					detectAnimation = true;
					// detectTarget must be set before DetectEffect, which passes it to CallAllies.
					detectTarget = other.gameObject;
					DetectEffect();

					if (cuteCop.myFlag != null)
					{
						cuteCop.myFlag.ShareDetection(detectTarget);
					}

					if (cuteCop.typeCops != CuteCop.CopType.Wrecker)
					{
						cuteCop.animator.SetTrigger("joyjumpTrigger");
					}

				}
				else if (!cuteCop.flee && cuteCharacter.characterActive && cuteCharacter.type != (int)CuteCharacters.Type.Rioter)
				{
					// Only a cop that is not fleeing itself follows a fleeing ally to that ally's
					// flee position.
					if (other.GetComponent<CuteCop>().flee)
					{
						cuteCop.Investigate(other.GetComponent<CuteCop>().fleePosition, true, false);
					}
				}
			}
			// Riot prop or flag signal !
			else if (other.transform.tag == "Props")
			{
				// Only Classic cops attack a ProtectPoint prop; other types ignore it.
				if (other.GetComponent<ProtectPoint>())
				{
					if (cuteCop.typeCops == CuteCop.CopType.Classic)
					{
						cuteCop.Attack(other.gameObject);
					}
				}
				else
				{
					// Strange noise en mouvement, we go investigate !!
					Props prop = other.GetComponent<Props>();
					if (prop != null)
					{
						if (prop.propRigidbody != null)
						{
							// A prop counts as suspicious only above 1 unit per second, so resting
							// props pass through unnoticed.
							if (other.GetComponent<Props>().propRigidbody.velocity.magnitude > 1)
							{
								somethingStrange = true;
								investigatePosition = other.transform.position;
							}
						}
					}
				}
			}
		}
		else // We are coptère ! :)
		{
			if (!hasDetected)
			{
				// He see rioter, he ask to biatch it !
				if (other.transform.tag == "Character")
				{
					if (other.GetComponent<CuteCharacters>().characterActive && other.GetComponent<CuteCharacters>().type == (int)CuteCharacters.Type.Rioter)
					{
						hasDetected = true;
						transform.parent.GetComponent<Copter>().Detect(other.gameObject);
						// Hiding the renderer and disabling the collider stops further trigger
						// events from this cone.
						GetComponent<Renderer>().enabled = false;
						GetComponent<Collider>().enabled = false;
					}
				}
				else if (other.transform.tag == "Props")
				{
					Props prop = other.GetComponent<Props>();
					if (prop != null)
					{
						if (prop.propRigidbody != null)
						{
							if (other.GetComponent<Props>().propRigidbody.velocity.magnitude > 1)
							{
								hasDetected = true;
								transform.parent.GetComponent<Copter>().Detect();
								GetComponent<Renderer>().enabled = false;
								GetComponent<Collider>().enabled = false;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts a detection without a trigger, targeting the first active rioter; riotersActive must
	/// hold at least one entry.
	/// </summary>
	public void ForceDetect()
	{
		DetectEffect();
		detectAnimation = true;
		detectTarget = PlayerController.riotersActive[0].gameObject;

		// Jump effect
		if (cuteCop.typeCops != CuteCop.CopType.Wrecker)
		{
			cuteCop.animator.SetTrigger("joyjumpTrigger");
		}
	}

	public void Update()
	{
		// Remove emote investigate !
		if(somethingStrange)
		{
			actTimeInvestEffect += Time.deltaTime;

			// After one second, the pending prop starts the cone animation, unless the cop is
			// already attacking, in which case the position is dropped.
			if(actTimeInvestEffect > timeInvestEffect)
			{
				actTimeInvestEffect = 0;
				somethingStrange = false;

				if(cuteCop.attackTarget == null)
				{
					InvestigateEffect();
					detectAnimation = true;
				}
				else
				{
					investigatePosition = Vector3.zero;
				}
			}
		}

		if(detectAnimation)
		{
			actTimeDetectAnimation += Time.deltaTime;
			// The gradient is sampled from 0 to 1 over the animation; 0.25 s into a 0.5 s run
			// reads its midpoint.
			matCone.color = gradDetect.Evaluate( actTimeDetectAnimation / timeDetectAnimation);
			// Play particle or anim done !
			if(actTimeDetectAnimation >= timeDetectAnimation)
			{
				actTimeDetectAnimation = 0;
				detectAnimation = false;
				matCone.color = baseColor;
				// Effect done, we can attack !
				if(detectTarget != null)
				{
					cuteCop.CallAllies(detectTarget);
					cuteCop.Attack (detectTarget);
					detectTarget = null;
				}

				// No I heard on this side !
				if(investigatePosition != Vector3.zero)
				{
					cuteCop.Investigate(investigatePosition, false, true);
					investigatePosition = Vector3.zero;
				}
			}
		}

		// If Cop attack, he ask his flag to detect again
		if(hasDetected && cuteCop != null)
		{
			// Re-arms detection once the cop has no attack target; the null check covers a parent
			// without a CuteCop.
			if(cuteCop.attackTarget == null)
			{
				ActivateDetector();
			}
		}
	}

	public void ActivateDetector()
	{
		hasDetected = false;
	}

	public void DetectEffect()
	{
		// The hasDetected guard makes the sound, particle and ally call run once per detection
		// cycle, even if this is called again.
		if(!hasDetected)
		{
			hasDetected = true;
			
			if(cuteCop != null)
			{
				if (cuteCop.typeCops == CuteCop.CopType.SpiderTank)
				{
					Sound.Manager.CopSpiderTalk.Play(transform.position);
				}
				else if (cuteCop.typeCops == CuteCop.CopType.Grunt)
				{
					Sound.Manager.CopGruntTalk.Play(transform.position);
				}
				else if (cuteCop.typeCops == CuteCop.CopType.Ninja)
				{
					Sound.Manager.CopNinjaTalk.Play(transform.position);
				}
				else if (cuteCop.typeCops == CuteCop.CopType.Wrecker)
				{
					Sound.Manager.CopBoulderTalk.Play(transform.position);
				}
				else if (cuteCop.typeCops == CuteCop.CopType.Grenadeer)
				{
					Sound.Manager.CopGrenadeerTalk.Play(transform.position);
				}
				else if (cuteCop.typeCops == CuteCop.CopType.Shield)
				{
					Sound.Manager.CopShieldTalk.Play(transform.position);
				}
				else if (cuteCop.typeCops == CuteCop.CopType.Steroid)
				{
					Sound.Manager.CopSteroidTalk.Play(transform.position);
				}
				else
				{
					Sound.Manager.CopTalk.Play(transform.position);
				}

			}
			
			// The particle is parented under the cop's Particles child, so it follows the cop.
			GameObject part = (GameObject)Particle.manager.Detected.GetOne();
			part.transform.parent = transform.parent.FindChild("Particles");
			part.transform.localPosition = new Vector3(0, 0.2f, 0);

			if(cuteCop)
			{
				// Jump effect
				if (cuteCop.typeCops != CuteCop.CopType.Wrecker)
				{
					cuteCop.animator.SetTrigger("joyjumpTrigger");
				}
				// Target this NEW target
				cuteCop.formationChief = null;
				cuteCop.Detect();
				
				cuteCop.CallAllies(detectTarget);
			}
		}
	}

	public void InvestigateEffect()
	{
		GameObject part = (GameObject)Particle.manager.Investigate.GetOne();
		part.transform.parent = transform.parent.FindChild("Particles");
		part.transform.localPosition = new Vector3(0, 0.2f, 0);
	}
}
