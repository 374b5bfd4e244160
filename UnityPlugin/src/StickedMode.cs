    /*
     * Keeps a character pinned to a building wall by a belt until it is released, then moves it
     * down to the ground and returns it to normal movement. Awake parents the character to the
     * building behind it. Start turns off navigation, locks the sleep state, records the start and
     * landing poses and attaches a belt model. Each Update sets the belt struggle animation from
     * how near the rioters are. Once UnStick sets the flag, Update moves the character toward the
     * landing pose until Free restores the agent and sleep control and removes the belt and this
     * component.
     */
    using UnityEngine;

    public class StickedMode : MonoBehaviour {
        CuteCharacters cuteCharacter;
        NavMeshAgent navMeshAgent;
        Rigidbody rigidbodyCharacter;
        SleepMode sleepMode; 

        float timeFall = 0.7f;
        float timeFallRotation = 0.7f;
        
        Vector3 basePosition;
        Vector3 endPosition;

        Vector3 baseRotation;
        Vector3 endRotation;

        public bool unSticked;
        float actTimeFall = 0;
        float actTimeFallRotation = 0;
        
        float distanceAnimAgitation = 7f;

        GameObject belt;
        
        private void Awake(){
			cuteCharacter = GetComponent<CuteCharacters> ();
            cuteCharacter.randomRotationAtStart = false;

            // Casts from one unit in front of the character, back through it, for 5 units; the
            // length of the direction vector does not change the reach. The first BuildingLevel
            // among the returned hits becomes the parent, so the character moves with that
            // building.
            foreach (RaycastHit hit in Physics.RaycastAll(transform.position + transform.forward, transform.forward * -3, 5f))
            {                
                if (hit.transform.GetComponent<BuildingLevel>()){
                    transform.parent = hit.transform;
                    break;
                }
            }            
        }
				
		void Start () {            
            cuteCharacter.animator.SetFloat("beltBlend", 0.1f);
            navMeshAgent = GetComponent<NavMeshAgent>();
            // The agent stays off for the whole stuck phase; Free is the only place here that
            // enables it again.
            navMeshAgent.enabled = false;
            sleepMode = GetComponent<SleepMode>();
            // Sleeping is forced on and waking is blocked until Free allows it.
            sleepMode.canBeAwakened = false;
            sleepMode.isSleeping = true;

            basePosition = transform.position;            
            // The landing point keeps x and z, drops to height 0 and is pushed along the facing.
            // The int overload of Random.Range excludes its maximum, so the push is always 2
            // units.
            endPosition = new Vector3(basePosition.x, 0, basePosition.z) + transform.forward * (int)Random.Range(2, 3);

            baseRotation = transform.rotation.eulerAngles;
            endRotation = new Vector3(0, transform.rotation.eulerAngles.y, 0);
            
            timeFall = Random.Range(0.5f, 0.7f);
            // The rotation finishes in half the fall time. For example, with timeFall 0.6 the body
            // is upright at 0.3 s, and the clamped Lerp then holds that pose.
            timeFallRotation = timeFall / 2;

            belt = Instantiate(Resources.Load("Prefabs/Game Elements/Belt", typeof(GameObject))) as GameObject;
            belt.transform.parent = transform;
            belt.transform.localPosition = new Vector3(0, 0.278f, -0.082f);
            belt.transform.localRotation = Quaternion.identity;
        }
    
        void Update () {
            // Distance is measured on the ground plane only. Within 7 units the belt blend is 1,
            // otherwise it is 0.1.
            if (Vector2.Distance(new Vector2(PlayerController.meanPointRioters.x, PlayerController.meanPointRioters.z), new Vector2(transform.position.x, transform.position.z)) < distanceAnimAgitation)
            {
                cuteCharacter.animator.SetFloat("beltBlend", 1f);
            }
            else {
                cuteCharacter.animator.SetFloat("beltBlend", 0.1f);
            }

            if (unSticked)
            {
                actTimeFall += Time.deltaTime;
                actTimeFallRotation += Time.deltaTime;
                // Mathf.Lerp clamps t to 1, so the position stays at endPosition once actTimeFall
                // passes timeFall.
                transform.position = new Vector3(Mathf.Lerp(basePosition.x, endPosition.x, actTimeFall / timeFall), Mathf.Lerp(basePosition.y, endPosition.y, actTimeFall / timeFall), Mathf.Lerp(basePosition.z, endPosition.z, actTimeFall / timeFall));                
                transform.rotation = Quaternion.Lerp(Quaternion.Euler(baseRotation), Quaternion.Euler(endRotation), actTimeFallRotation / timeFallRotation);

                // Free runs on the first frame after timeFall. Because it clears unSticked, no
                // more interpolation runs before the component is destroyed.
                if (actTimeFall > timeFall)                
                    Free();                
            }            
        }

        public void UnStick()
        {
            unSticked = true;
        }        

        public void Free()
        {                     
            unSticked = false;
            navMeshAgent.enabled = true;
            // Unparenting stops the character from following the building.
            transform.parent = null;
            sleepMode.canBeAwakened = true;
            cuteCharacter.animator.SetFloat("beltBlend", 0f);            
            Destroy(belt);
            // Only this component is removed; the character object stays.
            Destroy(this);            
        }
    }
