/*
 * Runs a destructible building: it dissolves away while it hides the camera, takes explosion hits,
 * and collapses, either by being carried or on its own. Start gathers the child rigidbodies, which
 * it keeps kinematic, along with their renderers and base materials. Hide swaps in dissolve
 * materials, Update fades them and puts the base ones back, and Reveal only clears the flag that
 * Update watches. When the BuildingHolder skill is unlocked and nothing is carried yet, Collapse
 * first hands the building to CarryCoroutine, which then calls Collapse(true) to make it fall.
 * Self-collapsing buildings pass through Collapse twice: once to start a countdown and once when
 * it ends.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Building : MonoBehaviour
{
    public bool collapsed;
    /// <summary>
    /// Horizontal push direction for the falling levels, and the starting facing while the building
    /// is carried. ExplosionDamage sets it from the blast, and the carry sets it from the final
    /// facing.
    /// </summary>
    public Vector3 collapseDirection = Vector3.zero;
    public bool buildingFinal;
    public bool collapseSelf;
    public Renderer halo;
    internal float Shake;
    /// <summary>
    /// Countdown state for self-collapse: -1 means not started, a positive value means counting
    /// down, and 0 means finished. Collapse treats 0 as leave to run again even though collapsed is
    /// already true.
    /// </summary>
    internal float selfcollapsealarm = -1f;
    /// <summary>
    /// Explosion hits needed to knock the building down: with 2, the first hit only shakes it and
    /// the second collapses it.
    /// </summary>
    internal int LifePoints = 2;
    internal Objectif objectif;
    public Rigidbody[] rigidLevels;
	public GameObject partSmokeColumn;
    public Transform cuteScenePoint;
    /// <summary>
    /// 1 is fully shown and 0 is fully dissolved; Update moves it at 3.5 per unscaled second, about
    /// 0.29 s for a full fade.
    /// </summary>
    private float visibility = 1f;
    private bool cantakedamage = true;
    /// <summary>
    /// Index-parallel with basematref and dissolvemat. dissolvemat entries stay null until Hide
    /// fills them.
    /// </summary>
    private Renderer[] levelsrenders;
    private Material[] basematref;
    private Material[] dissolvemat;
    private ParticleSystem myParticleDamage;
    public CuteCop[] copsToMakeInvestigate;
    private bool hidden;
	public string RDC_MeshKey = string.Empty;



    public virtual void Start()
    {
        // Takes a damage effect from the particle pool and parents it so it moves with the
        // building; ExplosionDamage plays it on non-fatal hits.
        myParticleDamage = Particle.manager.BuildingDamageByExplosion.GetOne(transform.position + Vector3.up * 3, false).GetComponent<ParticleSystem>();
        myParticleDamage.transform.parent = transform;
        gameObject.layer = 16;

        // The levels start kinematic so they stand still until Collapse or the carry frees them.
        rigidLevels = GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody body in rigidLevels)
        {
            body.isKinematic = true;
        }

        if (transform.FindChild("Halo"))
        {
            halo = transform.FindChild("Halo").GetComponent<Renderer>();
            halo.receiveShadows = false;
            halo.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            halo.enabled = false;
        }

        objectif = GetComponentInChildren<Objectif>();

        List<Renderer> render = new List<Renderer>();
        for (int i = 0; i < rigidLevels.Length; i++)
        {
            if (rigidLevels[i].GetComponent<Renderer>())
                render.Add(rigidLevels[i].GetComponent<Renderer>());
            // A level's first child is counted as a renderer too when its name contains "Snow", so
            // it dissolves along with the level.
            if (rigidLevels[i].transform.childCount > 0 && rigidLevels[i].transform.GetChild(0).name.Contains("Snow"))
            {
                render.Add(rigidLevels[i].transform.GetChild(0).GetComponent<Renderer>());
            }
        }
        levelsrenders = render.ToArray();
        basematref = new Material[levelsrenders.Length];
        // Left empty here; Hide creates one material per renderer only when the building is
        // hidden.
        dissolvemat = new Material[levelsrenders.Length];
        for (int i = 0; i < levelsrenders.Length; i++)
        {
            basematref[i] = levelsrenders[i].sharedMaterial;
        }
    }

    public virtual void Update()
    {
        // Unscaled time keeps the fade running even when Time.timeScale is slowed or zero.
        if (hidden)
        {
            if (visibility > 0f)
            {
                // The halo tint only reaches one fifth of the way to white. For example,
                // visibility 0 gives (1-0)/5 = 0.2.
                visibility = Mathf.Max(0f, visibility - Time.unscaledDeltaTime * 3.5f);
                for (int i = 0; i < dissolvemat.Length; i++)
                {
                    dissolvemat[i].SetFloat("_Dissolve", 1 - visibility);
                }
                halo.material.SetColor("_TintColor", Color.Lerp(Color.black, Color.white, (1 - visibility) / 5));
            }
            return;
        }
        if (visibility < 1f)
        {
            visibility = Mathf.Min(1f, visibility + Time.unscaledDeltaTime * 3.5f);
            for (int i = 0; i < dissolvemat.Length; i++)
            {
                dissolvemat[i].SetFloat("_Dissolve", 1 - visibility);
            }
            halo.material.SetColor("_TintColor", Color.Lerp(Color.black, Color.white, (1 - visibility) / 5));
            // Mathf.Min clamps to exactly 1, so this equality does occur. At that point the shared
            // base materials, shadows and saved lights come back.
            if (visibility == 1)
            {
                halo.enabled = false;
                for (int i = 0; i < dissolvemat.Length; i++)
                {
                    levelsrenders[i].material = basematref[i];
                    levelsrenders[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                }
                for (int i = 0; i < rigidLevels.Length; i++)
                {
                    var lvg = rigidLevels[i].GetComponent<BuildingLevel>();
                    if (lvg && lvg.lightSaved != null)
                    {
                        lvg.lightSaved.GetComponent<Renderer>().enabled = true;
                    }
                }
            }
        }
    }

    IEnumerator CarryCoroutine()
    {
        // Local copy of the facing, turned by stick input and written back to collapseDirection
        // when the carry ends.
        Vector3 ForwardVec = collapseDirection;
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        // Sniper bodies are left out, so they neither decide the base nor get moved along with the
        // building.
        bool[] UseBody = new bool[bodies.Length];

        for (int bodyindex = 0; bodyindex < bodies.Length; bodyindex++)
        {
            if (bodies[bodyindex].GetComponent<CharacterSniper>())
            {
                UseBody[bodyindex] = false;
            }
            else
            {
                UseBody[bodyindex] = true;
            }
        }

        Rigidbody Lowest = null;
        float LowestHeight = 0f;
        // The lowest usable body becomes the anchor, and every other usable body follows it.
        for (int bodyindex = 0; bodyindex < bodies.Length; bodyindex++)
        {
            if (UseBody[bodyindex])
            {
                Rigidbody body = bodies[bodyindex];
                body.interpolation = RigidbodyInterpolation.Interpolate;
                if (Lowest == null)
                {
                    Lowest = body;
                    LowestHeight = body.position.y;
                }
                else
                {
                    if (body.position.y < LowestHeight)
                    {
                        LowestHeight = body.position.y;
                        Lowest = body;
                    }
                }
            }
        }
        // The anchor is the only body driven directly. Gravity is off and rotation frozen so
        // physics does not pull it away while it is carried.
        Lowest.isKinematic = false;
        Lowest.useGravity = false;
        Lowest.freezeRotation = true;

        // Offsets are measured once, so the building keeps its shape while the anchor moves.
        Vector3[] RelativePositions = new Vector3[bodies.Length];
        Vector3 OriginalBaseposition = Vector3.zero;
        for (int bodyindex = 0; bodyindex < bodies.Length; bodyindex++)
        {
            if (UseBody[bodyindex])
            {
                if (bodies[bodyindex] == Lowest)
                {
                    OriginalBaseposition = bodies[bodyindex].position;
                }
                else
                {
                    RelativePositions[bodyindex] = bodies[bodyindex].position - Lowest.position;
                }
            }
        }
        float OnCrowd = 0f;
        Vector3 UpCrowd = Vector3.up * 2f;
        Sound.Manager.BuildingGravel.Play();
        while (OnCrowd < 1)
        {
            // At 3 per second the lift takes about a third of a second.
            OnCrowd = Mathf.Min(1, OnCrowd + Time.deltaTime * 3.0f);
            // Lerps from the base's start to 2 units above the crowd's mean point, plus an arc of
            // 2·sin(πt). At t = 0.5 the arc adds its full 2 units; at t = 0 and t = 1 it adds
            // nothing.
            Lowest.position = Vector3.Lerp(OriginalBaseposition, PlayerController.meanPointRioters + UpCrowd, OnCrowd) + Vector3.up * 2f * Mathf.Sin(OnCrowd * Mathf.PI);

            for (int bodyindex = 0; bodyindex < bodies.Length; bodyindex++)
            {
                if (UseBody[bodyindex])
                {
                    if (bodies[bodyindex] != Lowest)
                    {
                        bodies[bodyindex].position = Lowest.position + RelativePositions[bodyindex];
                    }
                }
            }
            yield return null;
        }
        // Holding continues until the building key is pressed or the skill is no longer unlocked.
        while (!PlayerController.instance.Key_Building && BoulonTech.Instance.skill_BuildingHolder.Unlocked)
        {
            // Each frame the anchor closes half the gap to the point above the crowd, so it trails
            // the crowd smoothly instead of snapping to it.
            Lowest.MovePosition(Vector3.Lerp(Lowest.position, PlayerController.meanPointRioters + UpCrowd, 0.5f));
            Vector3 stick = PlayerController.instance.moveAxis;
            if (stick != Vector3.zero)
            {
                // Turns the stick into a flat, camera-relative direction.
                Vector3 forward = new Vector3(AnarCam.instance.transform.forward.x, 0, AnarCam.instance.transform.forward.z).normalized;
                Vector3 right = new Vector3(AnarCam.instance.transform.right.x, 0, AnarCam.instance.transform.right.z).normalized;
                Vector3 GotoVec = (forward * stick.z + right * stick.x).normalized;
                float Diff = Vector3.Angle(GotoVec, ForwardVec);
                if (Diff > 1)
                {
                    float RotateDir = -1;
                    // Chooses the turn sign by whether the target is nearer the facing turned +90°
                    // or -90° about the up axis.
                    if (Vector3.Angle(GotoVec, Quaternion.Euler(Vector3.up * 90f) * ForwardVec) < Vector3.Angle(GotoVec, Quaternion.Euler(-Vector3.up * 90f) * ForwardVec))
                    {
                        RotateDir = 1;
                    }
                    // The step is proportional to the remaining angle. For a 90° gap with
                    // deltaTime 0.02, it turns 90·0.02·3 = 5.4° this frame, so it eases as it gets
                    // close.
                    Lowest.rotation = Quaternion.Euler(Vector3.up * RotateDir * Diff * Time.deltaTime * 3.0f) * Lowest.rotation;

                    Lowest.angularDrag = 0;
                    Lowest.angularVelocity = Vector3.zero;

                    ForwardVec = Quaternion.Euler(Vector3.up * RotateDir * Diff * Time.deltaTime * 3.0f) * ForwardVec;
                }
            }
            Lowest.angularVelocity = Vector3.zero;
            // Keeps the crowd's damage area 5 units ahead along the facing, scaled to 6 and
            // oriented to that facing.
            PlayerController.damageArea.transform.position = PlayerController.meanPointRioters + ForwardVec * 5f + Vector3.up;
            PlayerController.damageArea.transform.localScale = Vector3.one * 6f;
            PlayerController.damageArea.transform.rotation = Quaternion.LookRotation(-Vector3.up, ForwardVec);

            for (int bodyindex = 0; bodyindex < bodies.Length; bodyindex++)
            {
                if (UseBody[bodyindex])
                {
                    if (bodies[bodyindex] != Lowest)
                    {
                        // Offsets are reapplied as captured and each body copies the anchor's
                        // rotation.
                        bodies[bodyindex].MovePosition(Lowest.position + RelativePositions[bodyindex]);
                        bodies[bodyindex].MoveRotation(Lowest.rotation);
                    }
                }
            }
            yield return null;
        }
        // Gravity comes back before Collapse(true). With LaunchAfterHold true, Collapse skips the
        // carry branch and the slice effects.
        Lowest.useGravity = true;
        collapseDirection = ForwardVec;
        PlayerController.instance.CarryBuilding = null;
        Collapse(true);
        yield break;
    }
    IEnumerator SelfCollapseCoroutine()
    {
        // 2.5 seconds of rumbling before the real collapse.
        selfcollapsealarm = 2.5f;
        while (selfcollapsealarm > 0)
        {
            // Fires when the timer crosses a multiple of 0.2 s, or on its last frame. For example,
            // 2.41 gives floor 12 and 2.39 gives floor 11, so there are about 13 bursts.
            if (Mathf.Floor(selfcollapsealarm * 5f) != Mathf.Floor((selfcollapsealarm - Time.deltaTime) * 5f) || Mathf.Max(0f, selfcollapsealarm - Time.deltaTime) <= 0)
            {
                foreach (Transform child in transform)
                {
                    if (child.gameObject.GetComponent<Rigidbody>())
                    {

                        // Each rigid child has a 1-in-7 chance of an explosion effect in each
                        // burst.
                        if (Random.Range(0, 7) == 0)
                        {
                            Vector3 explosion = new Vector3(-0.5f + Random.Range(0, 1), 0, Random.Range(-0.5f, 0.5f));
                            if (Random.Range(0, 2) == 0)
                            {
                                Sound.Manager.ExplosionLight.Play(Random.Range(0.6f, 1.8f));
                                explosion = new Vector3(Random.Range(-0.5f, 0.5f), 0, -0.5f + Random.Range(0, 1));
                            }
                            else
                            {
                                Sound.Manager.ExplosionHeavy.Play(Random.Range(1f, 2.8f));
                            }
                            Particle.manager.ExplosionSimple.PlayOneShot(child.position + (explosion * 7f));
                            AnarCam.instance.Shake(0.5f, 0.8f);
                        }
                    }
                }
            }
            // Clamping to exactly 0 makes the check below, and Collapse's guard, see 0.
            selfcollapsealarm = Mathf.Max(0f, selfcollapsealarm - Time.deltaTime);
            if (selfcollapsealarm == 0)
            {
                Collapse(false, false);
                Sound.Manager.RioterWahou.Play();
            }
            yield return null;
        }
    }
    /// <summary>
    /// Either starts a carry or knocks the building down. LaunchAfterHold marks the drop at the end
    /// of a carry, and ForceCollapse blocks carrying, as ExplosionDamage requires.
    /// </summary>
    public virtual void Collapse(bool LaunchAfterHold = false, bool ForceCollapse = false)
    {
        if (!collapsed || selfcollapsealarm == 0)
        {
            // The carry branch needs the skill unlocked, nothing already carried, and a building
            // that neither self-collapses nor is forced down. It leaves collapsed false and kills
            // any snipers inside.
            if (BoulonTech.Instance.skill_BuildingHolder.Unlocked && PlayerController.instance.CarryBuilding == null && !LaunchAfterHold && !collapseSelf && !ForceCollapse)
            {
                PlayerController.instance.CarryBuilding = this;
                Carry();
                var snipers = GetComponentsInChildren<CharacterSniper>();
                if (snipers != null && snipers.Length > 0)
                {
                    foreach (CharacterSniper cs in snipers)
                    {
                        cs.Dead();
                    }
                }
                return;
            }
            else
            {
                // Zeroing LifePoints stops ExplosionDamage from acting on the building again.
                // Clearing hidden lets Update fade it back into view.
                LifePoints = 0;
                hidden = false;
                collapsed = true;
                PlayerController.JoyJumpCrowd();
                AnarCam.instance.Shake(0.6f, 0.8f);
                Sound.Manager.BuildingFall.Play(transform.position);

                // Bodies tagged Character stay kinematic.
                Rigidbody[] rb = GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody body in rb)
                {
                    if (body.tag != "Character")
                        body.isKinematic = false;
                }

                // Within 15 units, characters of type 1 are sent to investigate where they stand.
                Collider[] copArrounds = Physics.OverlapSphere(transform.position, 15, PlayerController.instance.CharaLayer.value);
                foreach (Collider col in copArrounds)
                {
                    if (col.transform.tag == "Character")
                    {
                        CuteCharacters cu = col.transform.GetComponent<CuteCharacters>();
                        if (cu.type == 1)
                        {
                            cu.GetComponent<CuteCop>().Investigate(cu.transform.position, true, true);
                        }
                    }
                }
                if (cuteScenePoint != null)
                {
                    AnarCam.instance.PlayMiniCutscene(cuteScenePoint);
                }
                // Self-collapse: the first call (alarm -1) only starts the countdown. The
                // coroutine's own call (alarm 0) does the rest below.
                if (collapseSelf)
                {
                    if (selfcollapsealarm == -1)
                    {
                        StartCoroutine(SelfCollapseCoroutine());
                    }
                    else if (selfcollapsealarm == 0)
                    {
                        // Each level that is not the top level stops colliding with the other
                        // rigid children and with the building's own collider. Every level with a
                        // BuildingLevel is marked collapsed and self-collapsing.
                        foreach (Transform rigid in transform)
                        {
                            iTween.Stop(rigid.gameObject);
                            if (rigid.gameObject.GetComponent<Rigidbody>())
                            {
                                foreach (Transform rigid2 in transform)
                                {
                                    if (rigid2.gameObject.GetComponent<Rigidbody>() && rigid2 != rigid)
                                    {
                                        var buildingLevel = rigid.GetComponent<BuildingLevel>();
                                        if (buildingLevel == null)
                                            continue;
                                        if (!buildingLevel.topLevel)
                                        {
                                            Physics.IgnoreCollision(rigid.GetComponent<Collider>(), rigid2.GetComponent<Collider>());
                                            Physics.IgnoreCollision(rigid.GetComponent<Collider>(), transform.GetComponent<Collider>());
                                        }
                                        buildingLevel.collapseSelf = true;
                                        buildingLevel.collapsed = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // 1000 works as "none found yet", so the first level is always taken and later
                    // ones only if lower. The lowest level gets the flash variant of the slice
                    // effect.
                    float minHeight = 1000;
                    Transform SliceAllSeen = null;
                    foreach (Transform child in transform)
                    {
                        if (child.GetComponent<BuildingLevel>())
                        {
                            if (minHeight != 1000)
                            {
                                if (child.transform.position.y >= minHeight)
                                    continue;
                            }
                            minHeight = child.transform.position.y;
                            SliceAllSeen = child.transform;
                        }
                    }
                    foreach (Transform rigid in transform)
                    {
                        if (rigid.gameObject.GetComponent<Rigidbody>())
                        {
                            iTween.Stop(rigid.gameObject);
                            rigid.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                            var lvl = rigid.GetComponent<BuildingLevel>();
                            if (lvl != null)
                            {
                                lvl.canDealDamages = true;
                                lvl.BreakCables();
                                lvl.collapsed = true;
                                // The impulse grows with height: a level at y = 10 gets 50 + 2·10
                                // = 70 along collapseDirection, so upper floors are thrown
                                // farther.
                                rigid.GetComponent<Rigidbody>().AddForce(collapseDirection * (50f + 2f * rigid.transform.position.y), ForceMode.Impulse);
                                if (lvl.lightSaved)
                                {
                                    Destroy(lvl.lightSaved.gameObject);
                                }
                                if (!LaunchAfterHold)
                                {

                                    // One level in 20 adds a ground explosion 3 units away at a
                                    // random angle.
                                    if (Random.Range(0, 20) == 0)
                                    {
                                        //explosion on ground
                                        Particle.manager.ExplosionSimple.PlayOneShot(rigid.position + (Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)) * Vector3.right * 3f));
                                        Sound.Manager.ExplosionLight.Play();
                                    }

                                    GameObject newparticle;

                                    if (rigid == SliceAllSeen)
                                    {
                                        newparticle = Particle.manager.CollapseSliceFlash.GetOne();
                                    }
                                    else
                                    {
                                        newparticle = Particle.manager.CollapseSlice.GetOne();
                                    }
                                    newparticle.transform.parent = rigid.transform;
                                    newparticle.transform.localPosition = new Vector3(0f, 0f, 0f);
                                    newparticle.transform.Rotate(new Vector3(0f, 0f, 1f), 90F);
                                    // Toggling the object off and on restarts the reused effect
                                    // from the pool before it plays.
                                    newparticle.SetActive(false);
                                    newparticle.SetActive(true);
                                    newparticle.AddComponent<ParticleDestroyAfterPlay>();
                                    newparticle.GetComponent<ParticleSystem>().Play();
                                }

                                // Anything stuck to a level is released so it does not fall with
                                // it.
                                foreach (Transform st in rigid)
                                {
                                    StickedMode sm = st.GetComponent<StickedMode>();
                                    if (sm != null)
                                    {
                                        sm.UnStick();
                                    }
                                }
                            }
                            else
                            {
                                // A rigid child without BuildingLevel that carries a sniper has
                                // that sniper killed.
                                CharacterSniper sniper = rigid.GetComponent<CharacterSniper>();
                                if (sniper)
                                {
                                    sniper.Dead();
                                }
                            }
                        }
                    }
                }
                // Runs on every collapse pass, including the drop after a carry.
                partSmokeColumn = Instantiate(Resources.Load("Prefabs/Particles/PE - smokeColumn Large", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
                partSmokeColumn.transform.parent = transform;
                partSmokeColumn.transform.localPosition = new Vector3(0f, 0f, 0f);
                partSmokeColumn.transform.localRotation = Quaternion.identity;

                if (!LaunchAfterHold)
                {
                    ParticleSystem[] listparticle = GetComponentsInChildren<ParticleSystem>();
                    for (int particleToPlay = 0; particleToPlay < listparticle.Length; particleToPlay++)
                    {
                        // Particle systems under parents named Particles or Berserk are left
                        // alone.
                        if (listparticle[particleToPlay].transform.parent.name != "Particles" && listparticle[particleToPlay].transform.parent.name != "Berserk")
                        {
                            listparticle[particleToPlay].Play();
                        }
                    }
                }
                AnarLytics.data_buildings++;
            }
        }
    }

    /// <summary>
    /// Releases anything stuck to the levels before the carry coroutine starts moving the bodies.
    /// </summary>
    public void Carry()
    {
        foreach (Transform child in transform)
        {
            if (child.GetComponent<Rigidbody>())
            {
                var lvl = child.GetComponent<BuildingLevel>();
                if (lvl != null)
                {
                    foreach (Transform st in child)
                    {
                        StickedMode sm = st.GetComponent<StickedMode>();
                        if (sm != null)
                        {
                            sm.UnStick();
                        }
                    }
                }
            }
        }
        StartCoroutine(CarryCoroutine());
    }
    /// <summary>
    /// Works only on standing, non-final buildings. It registers with the camera and starts the
    /// fade that Update carries out.
    /// </summary>
    public void Hide()
    {
        if (!hidden && !collapsed && !buildingFinal)
        {
            halo.enabled = true;
            halo.material.SetColor("_TintColor", Color.black);
            AnarCam.instance.prevhiddenthings.Add(transform);
            hidden = true;
            for (int i = 0; i < dissolvemat.Length; i++)
            {
                if (levelsrenders[i] != null)
                {
                    // A fresh copy for each renderer lets the dissolve shader and halftone be set
                    // per building. The base materials stay in basematref for Update to put back.
                    dissolvemat[i] = Instantiate<Material>(levelsrenders[i].material);
                    levelsrenders[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    dissolvemat[i].shader = AnarCam.instance.DissolveShader;
                    dissolvemat[i].SetTexture("_HalfTone", AnarCam.instance.HalfTone);
                    dissolvemat[i].SetTextureScale("_HalfTone", new Vector2(0.5f, 0.5f));
                    levelsrenders[i].material = dissolvemat[i];
                }
            }
            for (int i = 0; i < rigidLevels.Length; i++)
            {
                var lvg = rigidLevels[i].GetComponent<BuildingLevel>();
                if (lvg && lvg.lightSaved != null)
                {
                    lvg.lightSaved.GetComponent<Renderer>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Only clears the flag; Update then fades the building back in and restores its materials and
    /// lights.
    /// </summary>
    public void Reveal()
    {
        if (hidden)
        {
            hidden = false;
        }
    }
    /// <summary>
    /// Blocks damage until the next frame, so several explosions in the same frame count as a
    /// single hit.
    /// </summary>
    IEnumerator ExplosionDamageVulnerability()
    {
        cantakedamage = false;
        yield return null;
        cantakedamage = true;
    }
    /// <summary>
    /// Returns true when the hit counted. A carried building, one with no LifePoints left, or one
    /// still in its one-frame guard takes no damage.
    /// </summary>
    public bool ExplosionDamage(Vector3 posExplosion)
    {
        bool dmg = false;
        if (PlayerController.instance.CarryBuilding != this && LifePoints > 0 && cantakedamage)
        {
            dmg = true;
            LifePoints--;
            if (LifePoints > 0)
            {
                myParticleDamage.Play();
                StartCoroutine(ExplosionDamageVulnerability());
                Shake = 1f;
                // The camera shake and hit sound are called once per rigidbody, not once per hit.
                Rigidbody[] rigids = GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody rigid in rigids)
                {
                    iTween.ShakePosition(rigid.gameObject, new Vector3(0.3f, 0f, 0.3f), 0.6f);
                    AnarCam.instance.Shake(0.3f, 0.8f);
                    Sound.Manager.BuildingHit.Play();
                }
            }
            else
            {
                StartCoroutine(ExplosionDamageVulnerability());
                // The fall direction is the flattened line from the blast to the building. For
                // example, a blast at (0,5,0) and a building at (3,0,4) give (0.6,0,0.8), so the
                // building falls away from the blast.
                Vector3 direction = transform.position - posExplosion;
                direction = new Vector3(direction.x, 0f, direction.z);
                direction.Normalize();
                collapseDirection = direction;
                Collapse(false, true);
            }
        }
        return dmg;
    }
}
