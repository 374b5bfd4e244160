/*
 * Runs one level's session: it finds the level's objectives, tracks play time, drives the pause
 * and settings menus from controller, keyboard or pointer input, plays death slow motion and the
 * game-over sequence, and resolves explosions. Start must run before the other methods, since it
 * sets the static instance, the objective list, the flash lights and the settings menu that they
 * rely on. Pause state lives in gamePaused and gamePauseMenuActive. SwitchPauseMenu and
 * SwitchSettings flip these together with Time.timeScale, the listener volume and the canvases.
 * Explosion sweeps a sphere at a point and routes each hit by tag to props, characters, aim
 * targets and buildings, then adds decals, particles, sound and a light flash.
 */
using UnityEngine;

public class ManagerGame : MonoBehaviour {

	//Instance
	public static ManagerGame instance;

	//Menu
	public GameObject prefabSettings;
	GameObject settingsMenu;
	GameObject pauseMenu;

	[HideInInspector]
	public PauseMenuState actPauseMenuState;
	/// <summary>
	/// Index 0-4 of the highlighted pause entry, kept in step with actPauseMenuState; the enum
	/// below lists the entries in the same order, so index 2 is Menu.
	/// </summary>
	int actPauseMenuStateIndex;
	public enum PauseMenuState {Continue, Restart, Menu, Options, Controls};

	//Pause
	[HideInInspector]
	public bool pauseMenuOpen;
	[HideInInspector]
	public bool gamePaused;
	/// <summary>
	/// False while the settings screen covers the pause menu; pause navigation and confirmation run
	/// only when this and gamePaused are both true.
	/// </summary>
	bool gamePauseMenuActive = true;
	bool volumeMuted;
	/// <summary>
	/// Stick value from the previous frame; a move registers only when this was zero, so a held
	/// stick steps the selection once rather than every frame.
	/// </summary>
	float oldYAxis;

	//Level objectives
	float levelTime;//TimeAtWin
	GameObject[] levelObjectives;

	//Restart
	[HideInInspector]
	float actTimeBeforeRestart;
	/// <summary>
	/// LooseGame reloads the level once actTimeBeforeRestart passes this value, and passes their
	/// ratio to the game-over effect as progress from 0 to 1.
	/// </summary>
	float timeBeforeRestart = 2.5f;

	//Statics
	public static bool keyboardFrozen = true;

	//Explosion
	[Header("Explosions")]
	public AnimationCurve explosionFactor;
	public GameObject[] decalsImpact;
	public GameObject[] decalsDeepImpact;
	public GameObject[] decalsDeepImpactDust;
	public GameObject pointLightExplosion;
	public GameObject pointLightExplosionHuge;
	/// <summary>
	/// Explosion power (0-100) is mapped linearly onto these caps: at power 50 the radius is 4, the
	/// prop impulse 50, and damage is this cap times explosionFactor evaluated at 0.5.
	/// </summary>
	float explosionMaxForce = 100;
	float explosionMaxRadius = 8;
	float explosionMaxDamages = 500;
	public AnimationCurve FlagLinkFollowCurve;
	public AnimationCurve FlagLinkContractCurve;
	GameObject lightExplosion;
	GameObject lightExplosionHuge;
	LightFlash lightExp;
	LightFlash lightExpHuge;

	//Slow motion
	internal bool slowMotion;
	float actTimeSlowTime;
	/// <summary>
	/// Duration of the current slow motion; SlowMotion replaces it, and 1.5 holds until the first
	/// call.
	/// </summary>
	float timeSlowTime = 1.5f;
	[Header("Slow Motion")]
	public AnimationCurve deathSlowTime;

	//Color
	[Header("Danger Zone")]
	public Color colorDangerZone;
	public Color colorDangerZoneLastChance;
	public float DangerHeightNormal;
	public float DangerHeightImportant;

	/// <summary>
	/// Lets LooseGame send its analytics only once, however many times it is called.
	/// </summary>
	bool gameOverStatsSent;

	/// <summary>
	/// Forces the glossary to LanguageTest when DebugGlossary is set, in Awake so the language is
	/// in place before Start methods in the scene run.
	/// </summary>
	void Awake() {
		if (DebugGlossary)
			Glossary.Language = LanguageTest;

	}

	/// <summary>
	/// True in the intro level, where CheckObjectives never declares a win.
	/// </summary>
	bool LevelIntro;

	// Use this for initialization
	void Start () {

		//Store instance
		instance = this;

		#region find objectives
		//Find objectives
		if (Application.loadedLevelName == "LevelTokyoIntroLevel")
			LevelIntro = true;

		// Collects the scene's Objectif components once; objectives created later are not counted
		// by CheckObjectives.
		Objectif[] objectives = FindObjectsOfType<Objectif>() as Objectif[];
		levelObjectives = new GameObject[objectives.Length];
		for (int i = 0; i < levelObjectives.Length; i++) {
			levelObjectives[i] = objectives[i].gameObject;
		}
		#endregion

		//Create light explosion
		lightExplosion = Instantiate(pointLightExplosionHuge, -Vector3.up * 100, Quaternion.identity) as GameObject;
		// Both flash lights are spawned 100 units below the origin and parented to this manager;
		// Explosion moves and fires them through their LightFlash components.
		lightExplosionHuge = Instantiate(pointLightExplosion, -Vector3.up * 100, Quaternion.identity) as GameObject;
		lightExplosion.transform.parent = transform;
		lightExplosionHuge.transform.parent = transform;
		lightExp = lightExplosion.GetComponent<LightFlash>();
		lightExpHuge = lightExplosionHuge.GetComponent<LightFlash>();

		//Playa decal
		if (GameObject.Find("WetPlaya")) {
			// Copies the first impact decal's shared material before tinting it with
			// ColPlayaDecal, so the tint leaves the shared asset unchanged; Explosion puts this
			// copy on every impact decal.
			MatPlayaLightDecal = Instantiate(decalsImpact[0].GetComponent<Renderer>().sharedMaterial) as Material;
			MatPlayaLightDecal.SetColor("_Color", ColPlayaDecal);
		}

		//Gravity
		Physics.gravity = new Vector3(0.0f, -9.81f, 0.0f);

		//Default values
		StopSlowMotion();

		//Create menu
		settingsMenu = Instantiate(prefabSettings) as GameObject;
		// Parents the settings menu under CanvasMainUI and pulls it 120 units back in local z.
		settingsMenu.transform.parent = GameObject.Find("CanvasMainUI").transform;
		settingsMenu.transform.localPosition = new Vector3(0, 0, -120);
		settingsMenu.transform.localRotation = Quaternion.identity;
		settingsMenu.layer = 5;
		// Only the menu root and its direct children get layer 5; deeper descendants keep their
		// prefab layer.
		for (int i = 0; i < settingsMenu.transform.childCount; i++)
			settingsMenu.transform.GetChild(i).gameObject.layer = 5;
		Transform canvas = settingsMenu.transform.FindChild("Canvas");
		// The inner canvas is turned 180 degrees about Y and recentred, and its BasicScreen is
		// shrunk to 70 percent.
		canvas.Rotate(0, 180, 0);
		canvas.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
		canvas.FindChild("BasicScreen").localScale = Vector3.one * 0.7f;

		// Overriding sorting puts the menu on the Top sorting layer independently of its parent
		// canvas.
		canvas.GetComponent<Canvas>().overrideSorting = true;
		canvas.GetComponent<Canvas>().sortingLayerName = "Top";
		
		settingsMenu.SetActive(true);

	}

	// Update is called once per frame
	void Update () {

		//Slow motion
		if (slowMotion && !gamePaused) {
			// Slow motion counts unscaled time, since the scaled clock is what it slows; it is
			// skipped while paused so that it does not overwrite the pause's near-zero time scale.
			actTimeSlowTime += Time.unscaledDeltaTime;
			if (actTimeSlowTime > timeSlowTime) {
				Time.timeScale = 1;
				slowMotion = false;
			}
			else {
				// Time scale follows deathSlowTime over normalised progress: with a 1.5 s
				// duration, 0.75 s in reads the curve at 0.5.
				Time.timeScale = deathSlowTime.Evaluate(actTimeSlowTime / timeSlowTime);
			}
			// Pitch on the main mixer tracks the time scale, so sounds slow down with the game.
			PlayerController.instance.mainmixer.SetFloat("PitchMaster", Time.timeScale);
		}
			
		//MP FLYING
		if (Input.GetKey(KeyCode.M) && Input.GetKey(KeyCode.P) && !AnarCam.instance.WinAnimationPlayed && !keyboardFrozen)
		{
			// Holding M and P together ends the level as a win, or plays the intro manager in the
			// intro scene; this is ignored while keyboardFrozen is set or once the win animation
			// has played.
			if (Application.loadedLevelName == "LevelTokyoIntroLevel") {
				if (GameObject.Find("IntroLevelManager")) GameObject.Find("IntroLevelManager").GetComponent<IntroLevelManager>().Play();
			}else PlayerController.instance.WinGame();
		}

		//Pause input
		if (Input.GetButtonDown("Pause") || (Input.GetButtonDown("Cancel") && gamePaused && gamePauseMenuActive) || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && ControllerInterface.Instance.GI_KeyDown("Input_Pause"))) {
			// Pause toggles only outside the NiveauTuto scene, after the camera intro, before a
			// win or game over, and while no fade transition exists; each toggle resets the
			// highlight to Continue. Cancel counts only while the pause menu is showing, so it can
			// close the menu but not open it.
			if (Application.loadedLevelName != "NiveauTuto" && !AnarCam.instance.WinAnimationPlayed && !AnarCam.instance.GameOverDone && AnarCam.instance.IntroDone && FadeTransitionScript.Instance == null) {
				actPauseMenuStateIndex = 0;
				actPauseMenuState = PauseMenuState.Continue;
				GUIManager.instance.SetPauseMenu(actPauseMenuStateIndex);
				SwitchPauseMenu();
			}
		}

		//Pause processing
		if (gamePaused && gamePauseMenuActive) {
			GUIManager.instance.UpdateControlInfos();
			// Pushing the stick up (positive axis) moves the highlight up to a lower index; the
			// index is clamped to 0-4 rather than wrapping.
			if (Input.GetAxis("Vertical Left Joystick") != 0 && oldYAxis == 0) {
				if (Input.GetAxis("Vertical Left Joystick") > 0) {
					actPauseMenuStateIndex--;
				}
				else if (Input.GetAxis("Vertical Left Joystick") < 0 ) {
					actPauseMenuStateIndex++;
				}

				actPauseMenuStateIndex = Mathf.Clamp(actPauseMenuStateIndex, 0, 4);
				if (actPauseMenuStateIndex == 0)
					actPauseMenuState = PauseMenuState.Continue;
				else if (actPauseMenuStateIndex == 1)
					actPauseMenuState = PauseMenuState.Restart;
				else if (actPauseMenuStateIndex == 2)
					actPauseMenuState = PauseMenuState.Menu;
				else if (actPauseMenuStateIndex == 3)
					actPauseMenuState = PauseMenuState.Options;
				else
					actPauseMenuState = PauseMenuState.Controls;

				GUIManager.instance.SetPauseMenu(actPauseMenuStateIndex);

			}
			oldYAxis = Input.GetAxis("Vertical Left Joystick");

			// Confirm is the Attack button, or the left mouse button on keyboard setups.
			if (Input.GetButtonDown("Attack") || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Input.GetMouseButtonDown(0))) {
				if (actPauseMenuState == PauseMenuState.Continue || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && ControllerInterface.Instance.GI_KeyDown("Input_Pause")) && actPauseMenuState != PauseMenuState.Options) {
					SwitchPauseMenu();
				}
				else if (actPauseMenuState == PauseMenuState.Restart) {
					// Restart and Menu close the pause first, which restores time scale 1, then
					// start a fade transition to the current scene or to MenuFinal.
					SwitchPauseMenu();
					FadeTransitionScript.ToUse.PlayTransition(Application.loadedLevelName, false);
				}
				else if (actPauseMenuState == PauseMenuState.Options) {
					// Opening settings clears gamePauseMenuActive, so this block stops reading
					// input until settings close; Controls has no confirm action here.
					SwitchSettings();
				}
				else if (actPauseMenuState == PauseMenuState.Menu) {
					SwitchPauseMenu();
					FadeTransitionScript.ToUse.PlayTransition("MenuFinal", false);
				}
			}

		}

		//Timer
		if (!gamePaused) {
			// levelTime grows with scaled time and stops while paused; it is only logged, by
			// CheckObjectives on a win.
			levelTime += Time.deltaTime;
		}

	}

	/// <summary>
	/// Sets the highlight directly, with the same index-to-entry mapping as Update; it does nothing
	/// unless the pause menu is the active screen, and out-of-range options are clamped.
	/// </summary>
	public void ChangePauseOption (int option) {
		if (gamePaused && gamePauseMenuActive) {
			actPauseMenuStateIndex = Mathf.Clamp(option, 0, 4);
			if (actPauseMenuStateIndex == 0)
				actPauseMenuState = PauseMenuState.Continue;
			else if (actPauseMenuStateIndex == 1)
				actPauseMenuState = PauseMenuState.Restart;
			else if (actPauseMenuStateIndex == 2)
				actPauseMenuState = PauseMenuState.Menu;
			else if (actPauseMenuStateIndex == 3)
				actPauseMenuState = PauseMenuState.Options;
			else
				actPauseMenuState = PauseMenuState.Controls;
			
			GUIManager.instance.SetPauseMenu(actPauseMenuStateIndex);
		}
	}

	/// <summary>
	/// Counts completed objectives; one with OverrideMissionCompletion adds the objective count
	/// again, so it alone meets the threshold. Example: with 3 objectives and one override
	/// objective completed, 1 + 3 = 4 &gt;= 3, a win. With no objectives found, 0 &gt;= 0 wins on
	/// any call outside the intro level.
	/// </summary>
	public void CheckObjectives() {

		int objectivesValidates = 0;
		foreach (GameObject o in levelObjectives) {
			if (o.GetComponent<Objectif>().completed) {
				objectivesValidates++;
				if (o.GetComponent<Objectif>().OverrideMissionCompletion)
					objectivesValidates += levelObjectives.Length;
			}
		}

		if (objectivesValidates >= levelObjectives.Length && !LevelIntro) {
			Debug.Log ("WIN GAME (Time: " + levelTime + " )");
			PlayerController.instance.WinGame();
		}

	}

	/// <summary>
	/// Each call advances the game-over sequence by Time.deltaTime. Saturation drops by 10 per
	/// second to a floor of -0.5, which takes 0.15 s from 1. The restart timer then grows at 1.3
	/// times real time and reloads the scene once it passes 2.5, about 1.9 s later.
	/// </summary>
	public void LooseGame() {

		// Music stops only on a call that finds saturation at exactly 1, before it starts falling.
		if (AnarCam.instance.gameoversaturation == 1)
			Music.Manager.StopAllMusic();

		// The equality test holds because Mathf.Max pins the value to exactly -0.5 once it would
		// go lower.
		if (AnarCam.instance.gameoversaturation == -0.5f) {actTimeBeforeRestart += Time.deltaTime * 1.3f;}
		else {AnarCam.instance.gameoversaturation = Mathf.Max(-0.5f, AnarCam.instance.gameoversaturation - Time.deltaTime * 10.0f);}

		AnarCam.instance.GameOver(Mathf.Clamp01(actTimeBeforeRestart / timeBeforeRestart));
		AnarCam.instance.GameOverDone = true;
		if (actTimeBeforeRestart > timeBeforeRestart) {FadeTransitionScript.ToUse.PlayTransition(Application.loadedLevelName, false);}

		// Sends one analytics record, with counts of sleeping targets and living rioters gathered
		// here; sleepers are subtracted from the rioters no longer counted alive.
		if (AnarLytics.instance != null && !gameOverStatsSent && AnarLytics.instance.active) {
			gameOverStatsSent = true;
			if (VersionGame.instance) {
				int NumSleepers = 0;
				SleepMode[] targetsSleep = FindObjectsOfType<SleepMode>() as SleepMode[];
				foreach (SleepMode r in targetsSleep) {
					if (r.isSleeping)
						NumSleepers++;
				}
				int AliveRioters = 0;
				foreach (CuteRioter r in PlayerController.riotersActive) {
					if (r.alive)
						AliveRioters++;
				}
				AnarLytics.instance.SendData(VersionGame.instance.version, Application.loadedLevelName, (int)1, AliveRioters, NumSleepers, (AnarCam.instance.Total_Rioter - AnarCam.instance.ForScore_RiotersAlive) - NumSleepers, AnarCam.instance.Total_Cops - AnarCam.instance.ForScore_CopsDown, AnarCam.instance.ForScore_CopsDown, (int)AnarCam.instance.ForScore_TimePlayed, string.Empty, string.Empty, string.Empty, string.Empty, PlayerController.meanPointRioters.x, PlayerController.meanPointRioters.z);
			}
		}

	}

	/// <summary>
	/// Each call toggles the settings object, its SettingScreen flag, the pause canvas and
	/// gamePauseMenuActive together, so the four stay consistent only while nothing else changes
	/// one of them alone.
	/// </summary>
	public void SwitchSettings() {
		settingsMenu.SetActive(!settingsMenu.activeSelf);
		settingsMenu.GetComponent<SettingScreen>().Active = !settingsMenu.GetComponent<SettingScreen>().Active;
		
		GUIManager.instance.pauseMenuCanvas.enabled = !GUIManager.instance.pauseMenuCanvas.enabled;
		gamePauseMenuActive = !gamePauseMenuActive;
	}

	/// <summary>
	/// Resuming closes settings first so that the pause canvas and flags return to their normal
	/// state, then restores time scale 1 and full volume. Pausing sets a near-zero time scale and
	/// drops the listener volume to 0.2. The volume is left alone when volumeMuted is set.
	/// </summary>
	void SwitchPauseMenu() {
		if (gamePaused) {
			if (settingsMenu.activeSelf) SwitchSettings();
			Time.timeScale = 1;
			gamePaused = false;
			if (!volumeMuted) AudioListener.volume = 1;
			GUIManager.instance.SwitchPause();
			gamePauseMenuActive = false;
		}
		else {
			Time.timeScale = 0.0000001f;
			gamePaused = true;
			if (!volumeMuted) AudioListener.volume = 0.2f;
			GUIManager.instance.SwitchPause();
			gamePauseMenuActive = true;
		}
	}

	/// <summary>
	/// Adds a crater decal and a dust decal just below ground level, each with a random yaw and a
	/// height jitter under 0.01; the dust sits 0.005 higher than the crater and is scaled randomly
	/// between 1 and 1.5.
	/// </summary>
	public void GroundImpact(Vector3 position) {
		GameObject deepImpact = Instantiate(decalsDeepImpact[Random.Range(0, decalsDeepImpact.Length)], new Vector3(position.x, -0.025f + Random.Range(0.00001f, 0.00999f), position.z), Quaternion.identity) as GameObject;
		deepImpact.transform.Rotate(new Vector3(-90,Random.Range(0,360),0));
		float val = Random.Range(1,2);
		deepImpact.transform.localScale = new Vector3(val,val,val);
		GameObject deepImpactDust = Instantiate(decalsDeepImpactDust[Random.Range(0, decalsDeepImpactDust.Length)], new Vector3(position.x, -0.020f + Random.Range(0.00001f, 0.00999f), position.z), Quaternion.identity) as GameObject;
		deepImpactDust.transform.Rotate(new Vector3(-90,Random.Range(0,360),0));
		float val2 = Random.Range(1f,1.5f);
		deepImpactDust.transform.localScale = new Vector3(val2,val2,val2);
	}

	/// <summary>
	/// Explosion en fonction de la position et d la puissance avec un shockwave
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="power">Power en 0.0-1.0</param>
	/// <param name="CausedByCrowd">If set to <c>true</c> caused by crowd.</param>
	/// <param name="characterTypeAffected">Character type affected (0: rioters, 1: cops; -1 everyone)</param>
	internal bool NextExplosionBlue;
	/// <summary>
	/// Power is on a 0-100 scale; radius, force, shake and decal size divide it by 100 and lerp, so
	/// they saturate above 100.
	/// </summary>
	public void Explosion(Vector3 position, float power = 25.0f, bool CausedByCrowd = false, int characterTypeAffected = 1, MagicParticle particle = null, GameObject fromProp = null, bool pointLight = true, float overrideRadius = 0, bool convertToInterpolate = false) {
		
		// Only blasts of power 20 or more send a shockwave.
		if (power >= 20) {
			AnarCam.instance.ShockWave(position, 1, 0.5f, 1);
		}

		// The default power of 25 gives a radius of 2; a positive overrideRadius replaces it.
		float explosionRadius = Mathf.Lerp(0, explosionMaxRadius, power / 100);
		if (overrideRadius > 0) {
			explosionRadius = overrideRadius;
		}

		AnarCam.instance.Shake(Mathf.Lerp(0.2f, 1f, power / 100), 0.8f);
		if (power != 0) {
			RaycastHit[] targets;
			Ray ray = new Ray(position, Vector3.down);
			// The sphere is swept 2 units straight down from the blast point, so anything within
			// the radius of that short segment is hit.
			targets = Physics.SphereCastAll(ray, explosionRadius, 2);
			int hit = 0;
			// Damage is computed once from the curve. A character with moreDamageByExplosion
			// takes 1.5 times that value; other targets in the same blast keep the base
			// damage.
			int expdammages = (int)((float)explosionMaxDamages * explosionFactor.Evaluate(power / 100));
			foreach (RaycastHit t in targets) {
				if (t.transform.tag == "Props") {
					Props p = t.transform.GetComponent<Props>();
					if (p) {
						Props p2 = null;
						if (fromProp != null) {
							p2 = fromProp.GetComponent<Props>();
						}
						// The prop that caused the blast and any carried prop are left untouched.
						if (p != p2) {
							if (!p.carried) {
								if (p.explosive) {
									p.Explose();
									// Explosive props are set off and pushed with 1/2.5 of the
									// force and little upward lift (0.1 against 5), so at power 50
									// they get 20 instead of 50.
									p.propRigidbody.AddExplosionForce(Mathf.Lerp(0, explosionMaxForce, power / 100) / 2.5f, position, explosionRadius, 0.1f, ForceMode.Impulse);
								}
								else {
									p.propRigidbody.AddExplosionForce(Mathf.Lerp(0, explosionMaxForce, power / 100), position, explosionRadius, 5, ForceMode.Impulse);
								}
								if (convertToInterpolate) {
									p.propRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
								}
							}
						}
					}
				}
				else if (t.transform.tag == "Character") {
					CuteCharacters c = t.transform.GetComponent<CuteCharacters>();
					if (characterTypeAffected == c.type || characterTypeAffected == -1) {
						GameObject damageCause = null;
						if (fromProp != null) {
							damageCause = fromProp;
							// Damage is credited to the prop's carrier when the source is a prop,
							// otherwise to the source object itself.
							if (fromProp.GetComponent<Props>()) damageCause = fromProp.GetComponent<Props>().carrier;
						}
						int charDammages = expdammages;
						if (c.moreDamageByExplosion) charDammages = (int)(expdammages * 1.5f);
						c.DamagesReceived(charDammages, damageCause);
						// The mines achievement counts a cop brought to zero life by a source
						// whose name contains Mine.
						if (fromProp != null && c.type == ((int)CuteCharacters.Type.cop) && c.life <= 0 && fromProp.transform.name.Contains("Mine")) {
							AchievementsSystem.SendStat(AchievementsSystem.Achievement.MINES_COPS);
						}
					}
					if (characterTypeAffected != -1 && characterTypeAffected != c.type) {
						CuteRioter cc = t.transform.GetComponent<CuteRioter>();
						if (cc != null) {
							// Characters outside the affected type that carry CuteRioter are
							// burned instead, by Clamp01(1 - distance/10) * 4: 4 at the centre, 2
							// at 5 units and nothing from 10 units out.
							cc.Burn(Mathf.Clamp01(1 - Vector3.Distance(cc.transform.position, position) / 10) * 4);
						}
					}
				}
				else if (t.transform.tag == "AutoAimable") {
					GameObject aimable = t.transform.gameObject;
					// The source object is skipped; for the rest, only the first component found
					// in this order is damaged, and drones take a fixed 3.
					if (aimable != fromProp) {
						if (aimable.GetComponent<CharacterDrone>()) {
							if (fromProp)
								aimable.GetComponent<CharacterDrone>().Damages(3, fromProp.gameObject);
							else
								aimable.GetComponent<CharacterDrone>().Damages(3, null);
						}
						else if (aimable.GetComponent<MeleeHitBox>()) {
							aimable.GetComponent<MeleeHitBox>().ExplosiveDamage(expdammages);
						}
						else if (aimable.GetComponent<DoorDevice>()) {
							aimable.GetComponent<DoorDevice>().Damage();
							// Doors take a second hit from blasts above power 50.
							if (power > 50) {
								aimable.GetComponent<DoorDevice>().Damage();
							}
						}
						else if (aimable.GetComponent<CrashDoor>()) {
							aimable.GetComponent<CrashDoor>().Damage();
						}
						else if (aimable.GetComponent<BreakableObstacle>()) {
							aimable.GetComponent<BreakableObstacle>().Break();
						}
						else if (aimable.GetComponent<Copter>()) {
							// Copters take a third of the blast damage.
							aimable.GetComponent<Copter>().Damage((int)((float)explosionMaxDamages * explosionFactor.Evaluate(power / 100) / 3));
						}
					}
				}
				else if (t.transform.tag == "Building" || t.transform.tag == "BuildingLevel") {
					// At most two buildings are damaged per blast; hit counts only calls where
					// ExplosionDamage returns true, so buildings it rejects do not use up the
					// limit.
					if (hit < 2) {
						if (t.transform.tag == "Building") {
							if (t.transform.GetComponent<Building>().ExplosionDamage(position)) hit++;
						}
						else {
							if (t.transform.GetComponent<BuildingLevel>().building.ExplosionDamage(position)) hit++;
						}
					}
				}
			}
		}

		//Impact
		if (position.y < 5) {
			// Ground decals appear only for blasts below height 5. They are laid just under ground
			// level and scaled from 1 to 3 with power, 2 at power 50; above power 50 the crater
			// and dust decals are added.
			GameObject impact = Instantiate(decalsImpact[Random.Range(0, decalsImpact.Length)], new Vector3(position.x, -0.026f, position.z), Quaternion.identity) as GameObject;
			impact.transform.Rotate(new Vector3(-90, Random.Range(0, 360), 0));
			impact.transform.localScale = new Vector3(Mathf.Lerp(1, 3, power / 100), Mathf.Lerp(1, 3, power / 100), Mathf.Lerp(1, 3, power / 100));

			if (MatPlayaLightDecal != null)
				impact.GetComponent<Renderer>().material = MatPlayaLightDecal;

			if (power > 50) {
				GroundImpact(position);
			}
		}

		//PARTICULES
		if (particle != null) {
			// With BigExplosions unlocked, crowd blasts swap the heavy and simple effects for
			// their Mega versions.
			if (CausedByCrowd && BoulonTech.Instance.skill_BigExplosions.Unlocked) {
				if (particle == Particle.manager.ExplosionHeavy) {
					Particle.manager.ExplosionHeavyMega.PlayOneShot(position);
				}
				else if (particle == Particle.manager.ExplosionSimple) {
					Particle.manager.ExplosionSimpleMega.PlayOneShot(position);
				}
			}
			else {
				particle.PlayOneShot(position);
			}
		} else {
			// Without a given particle, the effect is picked by power: heavy above 50, simple
			// otherwise.
			if (power > 50) {
				if (CausedByCrowd && BoulonTech.Instance.skill_BigExplosions.Unlocked) {
					Particle.manager.ExplosionHeavyMega.PlayOneShot(position);
				} else {
					Particle.manager.ExplosionHeavy.PlayOneShot(position);
				}
			} else {
				if (CausedByCrowd && BoulonTech.Instance.skill_BigExplosions.Unlocked) {
					Particle.manager.ExplosionSimpleMega.PlayOneShot(position);
				} else {
					Particle.manager.ExplosionSimple.PlayOneShot(position);
				}
			}
		}
		

		//SOUNDS
		if (power > 50)
			Sound.Manager.ExplosionHeavy.Play();
		else
			Sound.Manager.ExplosionLight.Play();

		//LIGHT
		if (pointLight) {
			Color lightColor = new Color(1f, 0.6431373f, 0f);
			// NextExplosionBlue recolours only the next light flash, then clears itself.
			if (NextExplosionBlue) {
				lightColor = new Color(0.23529412f, 0.78431374f, 1f);
				NextExplosionBlue = false;
			}
			if (power > 50) {
				lightExpHuge.Play(new Vector3(position.x, position.y, position.z), lightColor);
			}
			else {
				lightExp.Play(new Vector3(position.x, position.y, position.z), lightColor);
			}
		}


	}

	//SLOW MOTION
	public void SlowMotion(float duration) {
		// Restarts slow motion from the beginning of deathSlowTime, stretched over duration
		// seconds; Update restores time scale 1 afterwards.
		slowMotion = true;
		actTimeSlowTime = 0;
		timeSlowTime = duration;
	}

	public void StopSlowMotion() {
		slowMotion = false;
		actTimeSlowTime = timeSlowTime;
		Time.timeScale = 1;
	}

	/// <summary>
	/// Set in Start only when a WetPlaya object exists; while null, impact decals keep their own
	/// material.
	/// </summary>
	Material MatPlayaLightDecal;
	public Color ColPlayaDecal;

	public bool DebugGlossary;
	public Glossary.LanguageGlossary LanguageTest;
	public Texture BuildingTrigger_Xbox;
	public Texture BuildingTrigger_PC;
}
