/*
 * Runs the end-of-level score screen. Play records the run's time, crowd and cops beaten, and
 * grades each on a 0 to 5 scale where 0 is best, since the saved rank is only replaced by a lower
 * one. It also saves progress and the reward, then sets Active. Update then runs a Step state
 * machine: Step 0 animates the frame, the three score lines and the final rank; Step 1 hands over
 * to headRange for head unlocks; Step 2 shows two choices and the reward rioter, and a press calls
 * Conclude to pick the next scene. The LoadMenu coroutine is started early in Step 0 but waits on
 * CanGoToMenuWhenLoaded before it slides a front frame over the screen and loads "MenuFinal". With
 * CutsceneUsage set, setup and animation are skipped and Play ends in Conclude(true).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Script_ScoreDisplayer : MonoBehaviour
{
	/// <summary>
	/// Compared with -1 in UpdateRioterCoin, together with GetCoin, to decide when the rioter's
	/// "holdBlend" is raised or lowered.
	/// </summary>
	int riotercarryprop = -1;

	public Text UI_DistrictLiberated;
	public Text UI_FinalRank;
	public Text UI_FinalRankValue;
	public Text UI_Reward;
	public Text UI_RewardDesc;
	public Text UI_Resume;
	public Text UI_Restart;

	bool Debug_UnlockAnimal;
	bool Debug_UnlockCoin;
	public Mesh MonkeyHeadMesh;
	public Material MonkeyMat;
	
	/// <summary>
	/// When true, Awake, Start and the animated part of Update do nothing, and Play skips scoring
	/// and goes straight to Conclude(true).
	/// </summary>
	[HideInInspector]public bool CutsceneUsage;
	[HideInInspector]public bool Active;
	
	[HideInInspector]public Animation CuteAnimation;
	[HideInInspector]public Transform Frame;
	[HideInInspector]public Transform DistrictLiberated;
	[HideInInspector]public Transform Back;
	[HideInInspector]public Transform FinalScore;
	[HideInInspector]public Transform FinalValue;
	[HideInInspector]public Transform ScoreRays;
	[HideInInspector]public Transform ParticlesScoreFinal;
	[HideInInspector]public Transform Container1;
	[HideInInspector]public Transform Container2;
	
	/// <summary>
	/// Indexed 0 to 2 as time, crowd and cops. Children 0 (Text), 4 (particles), 5 and 6 (rank
	/// letter TextMesh) are read, so each line needs at least seven children.
	/// </summary>
	[HideInInspector]public Transform[] ScoreLines;

	[HideInInspector]public AnimationCurve FrameScaleCurve;
	[HideInInspector]public AnimationCurve FrameScalePos;
	[HideInInspector]public AnimationCurve LineEntrance;
	[HideInInspector]public AnimationCurve ShakeScore;
	[HideInInspector]public AnimationCurve CoinPosCurve;
	[HideInInspector]public AnimationCurve CoinScaleCurve;
	[HideInInspector]public AnimationCurve FastAndSlow;
	public AnimationCurve FlyButtonCurve;
	public AnimationCurve MonkeyLookAtUsCurve;
	[HideInInspector]public AnimationCurve ChoiceBumpCurve;

	Vector3 fullFrameScale;

	/// <summary>
	/// Rest positions captured in Awake before the lines are pushed to the right; Step 0 slides
	/// them back onto these.
	/// </summary>
	Vector3[] originalScoreLinePos = new Vector3[3];

	/// <summary>
	/// Progress values from 0 to 1 for the phases of Step 0: the frame opens over 1.2 s, the lines
	/// over 1.5 s, the rank reveal over about 1.43 s, and the rank placement over 0.2 s.
	/// </summary>
	float frameAnim;
	float lineAnim;
	float finalanim;
	float scoreplaceanim;

	public ParticleSystem ButtonBreakExplosion;
	public ParticleSystem PartFrameAppear;

	[HideInInspector]public float CompletionTime; // to determine score based on time
	[HideInInspector]public int CrowdSize; // to determine final score based on crowd size
	[HideInInspector]public int CopsBeaten; // to determine final score based on cops beaten

	/// <summary>
	/// The frame's up direction in its parent's space, scaled by 1.1 and set in Start. Both
	/// containers slide along twice this vector.
	/// </summary>
	Vector3 framevector = Vector3.zero;
	Material MatBack;
	Color BackOriginalColor;

	MeshFilter HeadFilter;

	float screenshake;

	/// <summary>
	/// 0 continues on to the next level or the menu and 1 reloads the current level, as routed in
	/// Conclude.
	/// </summary>
	int choice;
	
	/// <summary>
	/// 0 is the score reveal, 1 is head unlocks and 2 is the choice screen; Update checks the steps
	/// in order, so a step changed mid-frame runs its next step in the same frame.
	/// </summary>
	internal int Step;

	/// <summary>
	/// Slide progress, rising at 0.5 per second: containershift moves Container1 out along
	/// -framevector, and containershift2 moves Container2 in.
	/// </summary>
	float containershift;
	float containershift2;
	
	[HideInInspector]public Animator coinrioter;
	[HideInInspector]public Transform Coin;

	/// <summary>
	/// Progress from 0 to 1 of the reward rioter walking in and of the coin rising above it, both
	/// driven by UpdateRioterCoin.
	/// </summary>
	float rioterPos;
	float coinpos;

	/// <summary>
	/// Indexed by a rank from 0 to 5 for the main colour and the shadow or outline colour.
	/// </summary>
	[HideInInspector]public Color[] Color1_Rank;
	[HideInInspector]public Color[] Color2_Rank;

	/// <summary>
	/// Save values read in Start; Play writes completion as 2 only if it is neither 1 nor 2 yet,
	/// and only grants a reward when MenuPlayInt is not 1.
	/// </summary>
	int LevelCompletion;
	int MenuPlayInt;
	int CoinsHave;
	int GaugeEditorInt;

	/// <summary>
	/// Glossary keys indexed by rank, with index 6 used for a perfect score. The fourth character
	/// of each key (Substring(3,1)) is shown as the line's rank letter, so keys 0 to 5 need at
	/// least four characters.
	/// </summary>
	[HideInInspector]public string[] RankNames;

	/// <summary>
	/// Per-category grades from 0 (best) to 5, set in Play.
	/// </summary>
	float timescore;
	float crowdscore;
	float copscore;
	
	/// <summary>
	/// Set in Play when this run earns a reward; UpdateRioterCoin then shows the coin and the
	/// carrying pose.
	/// </summary>
	bool GetCoin;
	
	[HideInInspector]public ScoreHeadplaceTest headRange;

	[HideInInspector]public Transform[] choices;
	
	[HideInInspector]public TextMesh reward;
	[HideInInspector]public TextMesh rewarddesc;

	int totalrank = 0;

	bool threecoins;
	/// <summary>
	/// When set, Conclude sends the player to the menu whatever the choice.
	/// </summary>
	bool MustComeBackToMenu = false;
	bool SendToFakeCredits = false;

	[HideInInspector]public Renderer HeadRenderer;
	[HideInInspector]public Renderer BodyRenderer;

	[HideInInspector]public Color DiscreteHighlight;
	
	// Text to be translated currently
	[HideInInspector]public TextMesh[] TextToTranslate;
	
	// Objects with a scale of null
	[HideInInspector]public Transform[] ScaleToNull;

	/// <summary>
	/// True when the whole crowd survived; the crowd line then types out InvulnerableText instead
	/// of a count.
	/// </summary>
	bool NoRioterLost;
	bool BlurDisabledAfterPreload;
	/// <summary>
	/// Set by LoadMenu after the menu scene is ready, so Update stops fetching the blur from the
	/// old camera.
	/// </summary>
	bool InMenuAfterTransition;

	[HideInInspector]public GameObject HudCamera;
	/// <summary>
	/// Set by Conclude. It releases LoadMenu to load the menu and freezes UpdateRioterCoin.
	/// </summary>
	internal bool CanGoToMenuWhenLoaded;

	[HideInInspector]public Transform FrontFrame;
	[HideInInspector]public GameObject[] DisableOnTransition;
	/// <summary>
	/// Rest positions and decaying bump amounts (1 down to 0) for each choice button.
	/// </summary>
	Vector3[] ChoiceOrigPos;
	float[] ChoiceBump;
	/// <summary>
	/// Set by GiveRioterMat in LevelAnarlandBoss_Phase1. It replaces the normal choice behaviour
	/// with the breaking-buttons sequence.
	/// </summary>
	bool PlayDramaticMonkey;

	[HideInInspector]public Transform[] ParallaxFast;
	Vector3 OriginalParallaxPos;

	Blur blur;
	/// <summary>
	/// Ramps from 0 to 1 over one second during Step 0; the blur size is 1.5 times this.
	/// </summary>
	float blursize;
	[HideInInspector]public Shader blurshader;
	
	public UnityEngine.UI.Image AutoSkipFill;
	public AnimationCurve AutoSkipAppearCurve;

	float OriginalAutoSkipSize;
	public Transform AutoSkipButton;

	bool MenuLoadingStarted;
	/// <summary>
	/// Counts presses during the monkey sequence. Presses 1 and 2 jolt the buttons, press 3 blows
	/// them away, and later presses do nothing.
	/// </summary>
	int MonkeyErrorLevel;
	
	public Sprite Button_A;
	public Sprite Mouse_LeftClick;
	public Sprite Button_White;
	public Sprite Mouse_White;
	
	// In the level :
	public SpriteRenderer Button_1;
	public SpriteRenderer Button_2;
	public SpriteRenderer Button_3;
	
	/// <summary>
	/// Last controller type the prompt sprites were set for, so FixUISprites swaps them only when
	/// the type changes.
	/// </summary>
	ControllerInterface.ControllerType myControlType;

	public UnityEngine.UI.Image CursorEndGame;
	string PacifistText = "";
	string InvulnerableText = "";
	/// <summary>
	/// False only during the monkey sequence until SendButtonsFlying finishes; the reward rioter
	/// does not move while it is false.
	/// </summary>
	bool RioterCanShowup = true;
	/// <summary>
	/// -1 is idle. Play sets it to 0.2, and Update counts it down and starts the victory theme on
	/// the frame it reaches 0.
	/// </summary>
	float AlarmWaitForVictoryTheme = -1f;
	/// <summary>
	/// Starts at -0.2 and rises by 1/8 per second once the rank is placed. The skip button stays
	/// hidden while the value is negative, so it appears after 1.6 s and the screen advances by
	/// itself at 1, after 9.6 s.
	/// </summary>
	float AutoSkip = -0.2f;
	
	/// <summary>
	/// Hides every animated element at zero scale, or collapsed or faded out, so the Step 0
	/// animation can grow them from nothing. Rest values are captured first.
	/// </summary>
	void Awake()
	{
		if(!CutsceneUsage)
		{
			// The button's full size is kept so Step 0 can scale it back up with
			// AutoSkipAppearCurve.
			OriginalAutoSkipSize = AutoSkipButton.localScale.x;
			AutoSkipButton.localScale = Vector3.zero;

			// A render queue of 9000 makes the front frame draw after almost everything else, so
			// it covers the screen during LoadMenu.
			for(int i = 0; i < FrontFrame.childCount; i++)
				FrontFrame.GetChild(i).GetComponent<Renderer>().material.renderQueue = 9000;

			for(int i = 0; i < ScaleToNull.Length; i ++)
				ScaleToNull[i].localScale = Vector3.zero;

			fullFrameScale = Frame.localScale;
			// Only the width is collapsed; Step 0 grows it back towards fullFrameScale.x.
			Frame.localScale = new Vector3(0,Frame.localScale.y,1);
			DistrictLiberated.localScale = Vector3.zero;
			FinalScore.localScale = Vector3.zero;
			FinalValue.localScale = Vector3.zero;

			for(int i = 0; i < 3; i++)
			{
				originalScoreLinePos[i] = ScoreLines[i].localPosition;
				ScoreLines[i].localPosition += Vector3.right * 2f;
			}

			// Works on a material copy so fading the tint alpha only affects this background. The
			// alpha starts at 0 and Step 0 raises it to the original alpha.
			MatBack = Instantiate(Back.GetComponent<Renderer>().material) as Material;
			Back.GetComponent<Renderer>().material = MatBack;
			BackOriginalColor = MatBack.GetColor("_TintColor");
			MatBack.SetColor("_TintColor", new Color(BackOriginalColor.r, BackOriginalColor.g, BackOriginalColor.b, 0));
		}
	}

	/// <summary>
	/// Fills the localized labels, reads save progress and records the rest positions that Update
	/// and LoadMenu animate from.
	/// </summary>
	void Start()
	{
		if(!CutsceneUsage)
		{
			for(int i = 0; i < 3; i++)
			{
				Text TextChosen = ScoreLines[i].GetChild(0).GetComponent<Text>();

				// The lookup gives the line text its glossary entry, but the text is cleared at
				// once because Step 0 types the values in.
				Glossary.GetWithFont("UI_Resume", TextChosen, Glossary.GlossaryEntry.Any);
				TextChosen.text = "";
			}

			LevelCompletion = SaveLoad.GetInt(MainMenu.CompletionString, 0);
			MenuPlayInt = SaveLoad.GetInt(MainMenu.LevelPlayingKey, -1);
			CoinsHave = SaveLoad.GetInt("Progress_Coins", 0);
			GaugeEditorInt = SaveLoad.GetInt("Progress_GaugeEditor", -1);

			Glossary.GetWithFont("UI_Liberated", UI_DistrictLiberated, Glossary.GlossaryEntry.Any);
			// Replaces the "[LevelName]" placeholder in the translated line with the level name
			// followed by a line break.
			UI_DistrictLiberated.text = UI_DistrictLiberated.text.Replace("[LevelName]", MainMenu.LevelName+"\n");
			
			// Both parallax layers in LoadMenu are offset from this single position.
			OriginalParallaxPos = ParallaxFast[0].localPosition;
			
			PacifistText = Glossary.GetTradOnly("UI_Pacifist", Glossary.GlossaryEntry.Any);
			InvulnerableText = Glossary.GetTradOnly("UI_NoRioterLost", Glossary.GlossaryEntry.Any);
			Glossary.GetWithFont("UI_FinalRank", UI_FinalRank, Glossary.GlossaryEntry.Any);
			Glossary.GetWithFont("UI_Time", TextToTranslate[2], Glossary.GlossaryEntry.Any);
			Glossary.GetWithFont("UI_CrowdSize", TextToTranslate[3], Glossary.GlossaryEntry.Any);
			Glossary.GetWithFont("UI_CopsDown", TextToTranslate[4], Glossary.GlossaryEntry.Any);
			Glossary.GetWithFont("UI_Resume", UI_Resume, Glossary.GlossaryEntry.Any);
			Glossary.GetWithFont("UI_Restart", UI_Restart, Glossary.GlossaryEntry.Any);

			ChoiceOrigPos = new Vector3[choices.Length];
			ChoiceBump = new float[choices.Length];
			for(int i = 0; i < choices.Length; i++)
			{
				ChoiceBump[i] = 0;
				ChoiceOrigPos[i] = choices[i].transform.localPosition;
			}

			Container1.localScale = Vector3.one;

			framevector = Frame.parent.InverseTransformDirection(Frame.up)*1.1f;

			// Uses the same formula as Step 2, so Container2 starts exactly where Step 2 resumes
			// animating it.
			Container2.localPosition = framevector*2f * (1-FrameScaleCurve.Evaluate(containershift2));
		}
	}

	/// <summary>
	/// Switches the skip fill and the three prompt sprites between gamepad and mouse art when the
	/// active controller type changes.
	/// </summary>
	void FixUISprites()
	{
		if(ControllerInterface.Instance.controllerType != myControlType)
		{
			myControlType = ControllerInterface.Instance.controllerType;
			
			if(myControlType == ControllerInterface.ControllerType.GamePad)
			{
				AutoSkipFill.sprite = Button_White;
				Button_1.sprite = Button_A;
				Button_2.sprite = Button_A;
				Button_3.sprite = Button_A;
			}
			else
			{
				AutoSkipFill.sprite = Mouse_White;
				Button_1.sprite = Mouse_LeftClick;
				Button_2.sprite = Mouse_LeftClick;
				Button_3.sprite = Mouse_LeftClick;
				
			}
		}
	}
	
	/// <summary>
	/// Selects a choice and bumps it only if it differs from the current one. newchoice must be a
	/// valid index into ChoiceBump (0 or 1).
	/// </summary>
	public void ChangeChoice(int newchoice)
	{
		if(choice != newchoice)
		{
			choice = newchoice;
			ChoiceBump[choice] = 1;
		}
	}
	void Update()
	{
		if(!CutsceneUsage)
		{
			// On the first frame, finds the Blur on the camera and enables it. The next frame
			// takes the else branch once, disables it and sets the flag, so neither branch changes
			// it again.
			if(!blur && !InMenuAfterTransition)
			{
				blur = AnarCam.instance.gameObject.GetComponent<Blur>();
				blur.enabled = true;
			}
			else if(!BlurDisabledAfterPreload)
			{
				blur.enabled = false;
				BlurDisabledAfterPreload = true;
			}
		}
		
		// Nothing below runs until Play has set Active.
		if(Active && !CutsceneUsage)
		{
			if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
			{
				CursorEndGame.enabled = true;
				RectTransform rt = CursorEndGame.GetComponent<RectTransform>();
				// Maps the mouse pixel position to an anchored position from -1.75 to 1.75 across
				// and -1 to 1 up; a mouse at the screen centre gives (0, 0).
				rt.anchoredPosition = new Vector3(Mathf.Lerp(-1.75f,1.75f, Input.mousePosition.x/Screen.width), Mathf.Lerp(-1f,1f, Input.mousePosition.y/Screen.height), 7f);
			}
			else
			{
				CursorEndGame.enabled = false;
			}

			FixUISprites();
			
			if(AlarmWaitForVictoryTheme > 0)
			{
				AlarmWaitForVictoryTheme = Mathf.Max(0, AlarmWaitForVictoryTheme-Time.deltaTime);

				if(AlarmWaitForVictoryTheme == 0)
					Sound.Manager.VictoryTheme.Play();
			}
			
			// Jitters the frame's parent by up to 0.05 times screenshake. Shake decays by 1 per
			// second, so Shake(0.4f) lasts 0.4 s.
			Frame.parent.localPosition = Random.insideUnitCircle*0.05f*screenshake;
			screenshake = Mathf.Max(0, screenshake - Time.deltaTime);

			// Step 0
			if(Step == 0)
			{
				PlayerController.instance.canControl = false;

				// The value before this frame's advance lets thresholds (0.1, 0.4, 0.8) fire once,
				// on the frame they are crossed.
				float before = frameAnim;
				if(frameAnim < 1f)
				{
					float beforeanim = frameAnim;
					frameAnim = Mathf.Min(1f, frameAnim + Time.deltaTime/1.2f);

					// LoadMenu starts at 40% of the frame opening, but it does nothing until
					// Conclude sets CanGoToMenuWhenLoaded.
					if(frameAnim >= 0.4f && beforeanim < 0.4f && !MenuLoadingStarted)
					{
						MenuLoadingStarted = true;
						StartCoroutine(LoadMenu());
					}

					MatBack.SetColor("_TintColor", new Color(BackOriginalColor.r, BackOriginalColor.g, BackOriginalColor.b, FrameScaleCurve.Evaluate(frameAnim)*BackOriginalColor.a));
					
					// Frame children 4 and 5 fade in with FrameScalePos, both reusing child 4's
					// RGB.
					Color col = Frame.GetChild(4).GetComponent<SpriteRenderer>().color;
					Frame.GetChild(4).GetComponent<SpriteRenderer>().color = new Color(col.r,col.g,col.b, FrameScalePos.Evaluate(frameAnim));
					Frame.GetChild(5).GetComponent<SpriteRenderer>().color = new Color(col.r,col.g,col.b, FrameScalePos.Evaluate(frameAnim));
				}

				// At 80% the character animation starts, unless the monkey sequence is on, and the
				// score lines begin below.
				if(before < 0.8f && frameAnim >= 0.8f)
				{
					CuteAnimation.transform.localPosition = new Vector3( -0.75f, CuteAnimation.transform.localPosition.y, CuteAnimation.transform.localPosition.z);
					CuteAnimation["Anim_SprayCroco"].speed = 1.2f;

					if(!PlayDramaticMonkey)
						CuteAnimation.Play();
				}

				if(before < 0.1f && frameAnim >= 0.1f)
				{
					DistrictLiberated.GetChild(1).GetComponent<ParticleSystem>().Play();
					Shake(0.4f);
				}

				ScoreRays.localScale = Vector3.one * 5f * FrameScalePos.Evaluate(frameAnim);
				ScoreRays.Rotate(Vector3.forward * 50f * Time.deltaTime);

				// The width first grows from 0 to full width with FrameScaleCurve, then
				// FrameScalePos pulls it towards 2 while the frame moves 1.3 units to the side.
				Frame.localScale = new Vector3(Mathf.Lerp( Mathf.Lerp(0, fullFrameScale.x, FrameScaleCurve.Evaluate(frameAnim)), 2f, FrameScalePos.Evaluate(frameAnim)), fullFrameScale.y, fullFrameScale.z);
				Frame.localPosition = new Vector3(FrameScalePos.Evaluate(frameAnim)*1.3f, 0, Frame.localPosition.z);

				DistrictLiberated.localScale = Vector3.Lerp(new Vector3(1f,Mathf.Pow(FrameScaleCurve.Evaluate(frameAnim),4),1f), new Vector3(.8f,.8f,.8f) , FrameScalePos.Evaluate(frameAnim));
				DistrictLiberated.localPosition = Vector3.Lerp(new Vector3(-0.06f,0,7.5f), new Vector3(0.8f,0.75f,7.5f) , FrameScalePos.Evaluate(frameAnim));
				UI_DistrictLiberated.color = Color.Lerp(Color.white, DiscreteHighlight, FrameScalePos.Evaluate(frameAnim));

				// The fourth power keeps the camera recentering near zero until FrameScalePos is
				// close to 1.
				AnarCam.instance.scoreCamRecenter = Mathf.Pow(FrameScalePos.Evaluate(frameAnim),4);

				if(blursize < 1f)
				{
					blursize = Mathf.Min(1f, blursize + Time.deltaTime)	;
					blur.blurSize =  blursize * 1.5f;
				}

				if(frameAnim >= 0.8f)
				{
					float before2 = lineAnim;

					if(lineAnim < 1f)
					{
						// The lines fill over 1.5 s, and Attack or a left click on keyboard jumps
						// straight to the end.
						lineAnim = Mathf.Min(1f, lineAnim + Time.deltaTime/1.5f);

						if(Input.GetButtonDown("Attack") || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Input.GetMouseButtonDown(0)))
							lineAnim = 1;

						for(int i = 0; i < 3; i ++)
						{
							float thisprog = GetProgressSub(0.4f, lineAnim, i, 3);
							float thisbefore = GetProgressSub(0.4f, before2, i, 3);

							// Plays the hit sound on the one frame where the line's entrance curve
							// first reaches 1.
							if(LineEntrance.Evaluate(thisprog) == 1f && LineEntrance.Evaluate(thisbefore) != 1)
								Sound.Manager.MeleeFight.Play();

							ScoreLines[i].localPosition = Vector3.Lerp(originalScoreLinePos[i] + Vector3.right * 1.8f, originalScoreLinePos[i] , LineEntrance.Evaluate(thisprog));
							if(LineEntrance.Evaluate(thisprog) >= 1f)
								ScoreLines[i].GetChild(5).localScale += (Vector3.one - ScoreLines[i].GetChild(5).localScale)/2f;

							Text UITextLineChoice = ScoreLines[i].GetChild(0).GetComponent<Text>();
							// The first 30% of a line's progress is its slide-in, and the value
							// counts up over the remaining 70%. For example, a progress of 0.65
							// gives (0.65-0.3)/0.7 = 0.5.
							if(thisprog <= 0.3f)
							{
								UITextLineChoice.text = "";
							}
							else
							{
								float progress = ((thisprog-0.3f)/0.7f);
								float before3 = ((thisbefore-0.3f)/0.7f);

								// Exact equality with 1 works because lineAnim and GetProgressSub
								// both clamp to 1.
								if(progress == 1f && before3 != 1f)
								{
									ScoreLines[i].GetChild(4).GetComponent<ParticleSystem>().Play();
									Shake(0.4f);
									Sound.Manager.Dash.Play(1f+i/4f, 0.4f);
								}

								// Ticks the gauge sound each time progress crosses a fifth.
								if(Mathf.Floor(progress*5) != Mathf.Floor(before3*5))
									Sound.Manager.GaugeFill.Play(1f,0.2f);

								if(progress == 1f)
									ScoreLines[i].GetChild(6).localScale = Vector3.one;

								// The time line counts up from 0:00.00 to CompletionTime.
								if(i==0)
								{
									if(progress == 1f)
										UITextLineChoice.text = IntTimeToString(progress*CompletionTime);
									else
										UITextLineChoice.text = IntTimeToString(progress*CompletionTime);
								}

								if(i==1)
								{
									// A crowd with no losses types out InvulnerableText; otherwise
									// the survivor count counts up, rounded up.
									if(NoRioterLost)
										UITextLineChoice.text = GetTypedText(InvulnerableText, progress);
									else
									{
										if(progress == 1f)
											UITextLineChoice.text = Mathf.Ceil(CrowdSize*progress).ToString();
										else
											UITextLineChoice.text = Mathf.Ceil(CrowdSize*progress).ToString();
									}
								}

								if(i==2)
								{
									// With no cops beaten, the line types out PacifistText instead
									// of the number 0.
									if(CopsBeaten > 0)
									{
										if(progress == 1f)
											UITextLineChoice.text = Mathf.Ceil(CopsBeaten*progress).ToString();
										else
											UITextLineChoice.text = Mathf.Ceil(CopsBeaten*progress).ToString();
									}
									else
									{
										UITextLineChoice.text = GetTypedText(PacifistText, progress);
									}
								}
							}
						}
					}
					else if(finalanim < 1)
					{
						float beforeFinalAnim = finalanim;
						// The rank reveal takes about 1.43 s at 0.7 per second, and a press jumps
						// to the end.
						finalanim += Time.deltaTime*0.7f;
						finalanim = Mathf.Min(1, finalanim);


						if(Input.GetButtonDown("Attack") || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Input.GetMouseButtonDown(0)))
							finalanim = 1;

						// Claps at each quarter except the last, with the pitch rising as the
						// reveal goes on.
						if(Mathf.Floor(finalanim*4f) != Mathf.Floor(beforeFinalAnim*4f) && finalanim != 1)
							Sound.Manager.Clap.Play(1f+finalanim/4f, 0.5f);

						if(Mathf.Floor(finalanim*4f) != 0)
						{
							// The quarter index (capped at 3) gives base scales of 1.4, 1.8 and
							// 2.2, and each is pulsed by ShakeScore over the fraction within that
							// quarter.
							FinalScore.localScale = Vector3.one*Mathf.Lerp( 1f, 2.6f, Mathf.Floor(Mathf.Min(finalanim*4f,3))/4f) * (1+ShakeScore.Evaluate(finalanim*4f - Mathf.Floor(finalanim*4f)));
							// The tilt alternates in sign each quarter (+20° at quarter 1, -20° at
							// quarter 2), scaled by the same pulse.
							FinalScore.localRotation = Quaternion.Euler((-1 + Mathf.Floor(finalanim*4f)%2*2 )*Vector3.forward*20f * ShakeScore.Evaluate(finalanim*4f - Mathf.Floor(finalanim*4f)));
						}

						if(finalanim == 1)
						{
							Sound.Manager.ExplosionLight.Play();

							// The cheer only plays for ranks 0 to 3.
							if(totalrank <= 3)
								Sound.Manager.RioterWahou.Play();
							
							ParticlesScoreFinal.GetComponent<ParticleSystem>().Play();
							Shake(0.7f);
						}
					}
					else
					{
						// In 0.2 s, shrinks the rank from 2.6 to 1, moves it into place and shifts
						// the title to the highlight colour.
						scoreplaceanim = Mathf.Min(1f, scoreplaceanim + Time.deltaTime*5);
						FinalScore.localScale = Mathf.Lerp(2.6f, 1f, scoreplaceanim) * Vector3.one;
						FinalScore.localPosition = new Vector3(0.6f, Mathf.Lerp(-0.74f, -0.6f, scoreplaceanim), 7.5f);
						UI_FinalRank.color = Color.Lerp(Color.white, DiscreteHighlight, scoreplaceanim);
						UI_FinalRank.GetComponent<UnityEngine.UI.Shadow>().effectColor = Color.Lerp(DiscreteHighlight, Color.Lerp(DiscreteHighlight, Color.black, 0.5f), scoreplaceanim);
						FinalValue.localScale = (1+3*(1-scoreplaceanim)) * Vector3.one;

						if(scoreplaceanim == 1f)
						{
							AutoSkip = Mathf.Min(1f, AutoSkip+Time.deltaTime/8f);
							
							if(AutoSkip >= 0f)
							{
								AutoSkipButton.localScale = OriginalAutoSkipSize * Vector3.one * AutoSkipAppearCurve.Evaluate(AutoSkip);
								AutoSkipFill.fillAmount = AutoSkip;
							}
						}
						
						// Moves on when the rank is placed and either a press comes in or AutoSkip
						// reaches 1.
						if(scoreplaceanim == 1f && ((Input.GetButtonDown("Attack") || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Input.GetMouseButtonDown(0)) || AutoSkip >= 1f)))
 	 	  	  	  	  	  	  	  	  	  	  	  	  	Step = 1;
					}
				}
			}
			if(Step == 1)
			{
				// With no head unlocks, Step 2 follows at once. Otherwise Container1 slides out
				// and headRange is started once; its Active flag stops a restart on later frames.
				if(headRange.headunlocks.Count <= 0)
				{
					Step = 2;
				}
				else
				{
					containershift = Mathf.Min(1, containershift + Time.deltaTime*0.5f);
					Container1.localPosition = -framevector*2f * FrameScaleCurve.Evaluate(containershift);

					if(containershift > 0f && !headRange.Active && headRange.headunlocks.Count > 0)
						headRange.Play(this);
				}
			}
			if(Step == 2)
			{
				// Edge-triggered against last frame's stick value with a 0.3 threshold: up selects
				// choice 0, down selects choice 1, and each change bumps the new choice.
				if(PlayerController.instance.AxisY_Left >= 0.3f && PlayerController.instance.PrevY_Left < 0.3f && choice > 0)  
				{
					choice = Mathf.Max(0, choice - 1);
					ChoiceBump[choice] = 1;
				}

				if(PlayerController.instance.AxisY_Left <= -0.3f && PlayerController.instance.PrevY_Left > -0.3f && choice < 1) 
				{
					choice = Mathf.Min(1, choice + 1);
					ChoiceBump[choice] = 1;
				}

				// Presses only count once Container2 is halfway in; the monkey sequence needs it
				// 60% in.
				if(scoreplaceanim == 1f && containershift2 >= 0.5f)
				{
					if(Input.GetButtonDown("Attack") || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Input.GetMouseButtonDown(0)))
					{
						if(!PlayDramaticMonkey || (PlayDramaticMonkey && containershift2 >= 0.6f))
						{
							if(!PlayDramaticMonkey)
							{
								Conclude();
							}
							else
							{
								// Monkey sequence: press 1 scratches and stops the music, and
								// presses 1 and 2 tilt both buttons by up to ±2° times the level.
								// Press 3 explodes and sends the buttons flying. Conclude is
								// reached later through MonkeyFinalScream.
								MonkeyErrorLevel++;
								if(MonkeyErrorLevel < 3)
								{
									if(MonkeyErrorLevel == 1)
									{
										Sound.Manager.Scratch.Play();
										Music.Manager.StopAllMusic();
									}
									for(int i = 0; i < 2; i ++)
									{
										choices[i].localRotation = Quaternion.Euler(Vector3.forward*Random.Range(-2f,2f)*MonkeyErrorLevel);
										choices[i].GetChild(6).GetComponent<ParticleSystem>().Play();
									}

									Shake(1f);

									Sound.Manager.BuildingOnGround.Play();
									Sound.Manager.ElectricShock.Play();
									Sound.Manager.Electricity.Play();
								}
								else if(MonkeyErrorLevel == 3)
								{
									Sound.Manager.ExplosionHeavy.Play();
									Shake(2f);
									ButtonBreakExplosion.Play();
									StartCoroutine( SendButtonsFlying() );
								}
							}
						}
					}
				}

				// The highlight and bump stop after the third press, so SendButtonsFlying alone
				// moves the buttons.
				if(MonkeyErrorLevel < 3)
				{
					for(int i = 0; i < 2; i ++)
					{
						choices[i].GetChild(2).GetComponent<Renderer>().enabled = (choice == i);
						choices[i].GetChild(0).GetComponent<Text>().color = new Color(1,1,1, choice == i ? 1f : 0.4f);
						choices[i].GetChild(5).GetComponent<SpriteRenderer>().color = new Color(1,1,1, choice == i ? 1f : 0.4f);
						choices[i].transform.localScale = Vector3.Lerp(choices[i].transform.localScale, Vector3.one*(choice == i ? 1f : 0.9f), Time.deltaTime*15f);

						ChoiceBump[i] = Mathf.Max(0, ChoiceBump[i] - Time.deltaTime*2f);
						// A bump moves choice 0 up and choice 1 down by up to 0.05 units, decaying
						// over 0.5 s.
						choices[i].transform.localPosition = ChoiceOrigPos[i] + ChoiceBumpCurve.Evaluate(ChoiceBump[i])*Vector3.up*0.05f*(i == 0 ? 1 : -1);
					}
				}

				// The reward rioter only starts once the rank has been placed.
				if(scoreplaceanim == 1f)
					UpdateRioterCoin();

				containershift = Mathf.Min(1, containershift + Time.deltaTime*0.5f);
				Container1.localPosition = -framevector*2f * FrameScaleCurve.Evaluate(containershift);

				containershift2 = Mathf.Min(1, containershift2 + Time.deltaTime*0.5f);
				Container2.localPosition = framevector*2f * (1-FrameScaleCurve.Evaluate(containershift2));

			}
		}
	}
	
	/// <summary>
	/// Over one second, moves button 0 one unit left and button 1 one unit right
	/// (Mathf.Lerp(-1,1,i)) along a FlyButtonCurve arc of 0.5 units. One second later it lets the
	/// monkey walk in.
	/// </summary>
	IEnumerator SendButtonsFlying()
	{
		float Fly = 0;
		
		Vector3[] origpos = new Vector3[2];
		
		for(int i = 0; i < 2; i ++)
		{
			origpos[i] = choices[i].localPosition;
		}
		
		while(Fly < 1)
		{
			Fly = Mathf.Min(1, Fly+Time.deltaTime);
			
			for(int i = 0; i < 2; i ++)
			{
				choices[i].localPosition = Vector3.Lerp(origpos[i], origpos[i]+Mathf.Lerp(-1,1, i)*Vector3.right, Fly) + Vector3.up * 0.5f * FlyButtonCurve.Evaluate(Fly);
			}
			
			yield return null;
		}
		
		yield return new WaitForSeconds(1f);
		RioterCanShowup = true;
	}

	/// <summary>
	/// Keeps the larger of the current and the requested shake, so overlapping shakes do not stack.
	/// </summary>
	public void Shake(float add)
	{
		screenshake = Mathf.Max(screenshake, add);
	}
	/// <summary>
	/// Formats seconds as m:ss.cc, padding seconds and hundredths to two digits but not minutes.
	/// For example, 75.5 gives minutes 1, seconds 15, hundredths 50, so "1:15.50".
	/// </summary>
	public string IntTimeToString(float time)
	{
		string final = "";

		float minutes = Mathf.Floor(time/60);
		float secondes = Mathf.Floor(time-minutes*60);
		float miliseconde= time-secondes-minutes*60;
		miliseconde = Mathf.Floor(miliseconde * 100);

		final= minutes.ToString() + ":" + (secondes.ToString().Length == 1 ? "0" : "") + secondes.ToString() + "." + (miliseconde.ToString().Length == 1 ? "0" : "") + miliseconde.ToString();

		return final;
	}

	/// <summary>
	/// Entry point at level end. referenceTime, totalRioters and totalCops set the grading scale,
	/// and scoreref can override the rioter total. HeadFilter is taken before the skin request so
	/// GiveRioterMat can assign the head mesh.
	/// </summary>
	public void Play(float time, int crowd, int copsdown, float referenceTime = 60f, int totalRioters = 60, int totalCops = 10, TimeScoreRef scoreref = null)
	{
		if(!CutsceneUsage)
		{
			PlayerController.instance.canControl = false;
			HeadFilter = HeadRenderer.GetComponent<MeshFilter>();
			
			if(Debug_UnlockAnimal)
				headRange.headunlocks.Add(3);
			
			PlayerController.instance.GetARioterSkinAndHead(this);
			
			string levelname = Application.loadedLevelName;
			// This level scores the rioters saved from lava instead of the crowd passed in.
			if(levelname == "LevelReykjavik05Apocalypse")
				crowd = AnarCam.instance.RiotersSavedFromLava;
			
			// In these boss levels, every cop counts as beaten.
			if(levelname == "LevelReykjavikBoss" || levelname == "LevelParisBoss")
				copsdown = totalCops;

				
			// When the main theme is not playing, the music is lowered and the victory theme is
			// queued 0.2 s later through Update.
			if(!Music.Manager.PlayingMainTheme)
			{
				AlarmWaitForVictoryTheme = 0.2f;
				Music.Manager.LowerMainMusic();
			}
			
			Sound.Manager.PaperTorn.Play();
			Sound.Manager.MissionComplete.Play(1.7f,0.4f);
			Sound.Manager.ExplosionHeavy.Play(1.3f,1);
			
			UI_DistrictLiberated.enabled = true;
			CompletionTime = time;
			CrowdSize = crowd;
			CopsBeaten = copsdown;
			
			transform.localPosition = Vector3.forward*-20f;
			PartFrameAppear.Play();
			
			Active = true;
		}
		
		// Completion is written as 2 only the first time. That first completion forces a return to
		// the menu, except for the "Anarland_Completion" key.
		if(MainMenu.CompletionString != "" && LevelCompletion != 2 && LevelCompletion != 1)
		{
			SaveLoad.SetInt(MainMenu.CompletionString, 2);
			
			if(MainMenu.CompletionString != "Anarland_Completion")
				MustComeBackToMenu = true;
		}
		
		// For Music on Victory
		if(MustComeBackToMenu && !SendToFakeCredits && Music.Victory != null)
		{
			GameObject victory = Music.Victory;
			victory.transform.parent = null;
			DontDestroyOnLoad(victory);
			FadeTransitionScript.ToUse.mutewhenfade = false;
		}
		
		string levelnamemenu = Application.loadedLevelName;
		
		// A reward is given only on the level's first play, outside cutscenes and outside these
		// three Anarland levels.
		if((MenuPlayInt != 1 && !CutsceneUsage && levelnamemenu != "LevelAnarlandBoss_Phase1" && levelnamemenu != "LevelAnarlandBoss_Phase2" && levelnamemenu != "LevelAnarland07FightMansion" )
		  	|| Debug_UnlockCoin) // wasn't played before + not a cutscene (important because of the background level)
		{
			// These two keys unlock the gauge editor instead of a coin and send the player back to
			// the menu on the GaugeCusto screen.
			if(MainMenu.LevelPlayingKey == "Tokyo_5" || MainMenu.LevelPlayingKey == "Event_5")
			{
				GetCoin = true;
				
				Coin.GetChild(0).GetComponent<Renderer>().enabled = false;
				Coin.GetChild(0).GetChild(0).GetComponent<Renderer>().enabled = true;
				
				SaveLoad.SetInt("Progress_GaugeEditor", 1);
				Glossary.GetWithFont("Menu_Dispenser", UI_Reward, Glossary.GlossaryEntry.Any);
				Glossary.GetWithFont("UI_DispenserInMenu", UI_RewardDesc, Glossary.GlossaryEntry.Any);

				MustComeBackToMenu = true;
				MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.GaugeCusto;
			}
			else
			{
				GetCoin = true;
				// Adds one coin to the count read in Start. The description depends on whether the
				// gauge editor is already unlocked.
				SaveLoad.SetInt("Progress_Coins", CoinsHave+1);
				
				if(!threecoins)
				{
					Glossary.GetWithFont("UI_WonOneCoin", UI_Reward, Glossary.GlossaryEntry.Any);
				}
				else
				{
					Glossary.GetWithFont("UI_WonThreeCoin", UI_Reward, Glossary.GlossaryEntry.Any);
					
					// 3 coins
					Coin.GetChild(0).GetComponent<Renderer>().enabled = false;
					Coin.GetChild(0).GetChild(1).GetComponent<Renderer>().enabled = true;
					Coin.GetChild(0).GetChild(2).GetComponent<Renderer>().enabled = true;
					Coin.GetChild(0).GetChild(3).GetComponent<Renderer>().enabled = true;
				}
				
				if(GaugeEditorInt != 1)
				{
					Glossary.GetWithFont("UI_HintAtDispenser", UI_RewardDesc, Glossary.GlossaryEntry.Any);
				}
				else
				{
					Glossary.GetWithFont("UI_SpendOnDispenser", UI_RewardDesc, Glossary.GlossaryEntry.Any);
				}
			}
		}
		
		if(!GetCoin && !CutsceneUsage)
		{
			UI_Reward.enabled = false;
			UI_RewardDesc.enabled = false;
			Coin.GetChild(0).GetComponent<Renderer>().enabled = false;
		}
		
		// Marks the level as played, so later runs earn no reward.
		SaveLoad.SetInt(MainMenu.LevelPlayingKey, 1);
		
		if(!CutsceneUsage)
		{
			//// SCORES !!!
			/// time
			if(time < referenceTime+10)
				timescore = 0;
			else if(time < referenceTime+60)
				timescore = 1;
			else if(time < referenceTime+120)
				timescore = 2;
			else if(time < referenceTime+240)
				timescore = 3;
			else if(time < referenceTime+360)
				timescore = 4;
			else
				timescore = 5;
			
			/// cops
			if(copsdown == 0)
			{
				copscore = 0;
			}
			else
			{
				// For example, 7 cops out of 10 is 70%, which is at least 50 but under 75, so it
				// scores 3.
				float percCops = (float)copsdown/(float)totalCops*100;
				
				if(percCops >= 95)
					copscore = 0;
				else if(percCops >= 90)
					copscore = 1;
				else if(percCops >= 75)
					copscore = 2;
				else if(percCops >= 50)
					copscore = 3;
				else if(percCops >= 35)
					copscore = 4;
				else
					copscore = 5;
			}
			
			/// crowd
			if(crowd == totalRioters)
				NoRioterLost = true;
			
			if(scoreref != null && scoreref.OverrideNumberMaxOfRioter != -1)
				totalRioters = scoreref.OverrideNumberMaxOfRioter;
			
			float percCrowd = (float)crowd/(float)totalRioters*100;
			
			if(percCrowd >= 90)
				crowdscore = 0;
			else if(percCrowd >= 75)
				crowdscore = 1;
			else if(percCrowd >= 50)
				crowdscore = 2;
			else if(percCrowd >= 35)
				crowdscore = 3;
			else if(percCrowd >= 10)
				crowdscore = 4;
			else
				crowdscore = 5;
			
			/// actual total score
			totalrank = (int)Mathf.Clamp(Mathf.Round((timescore+copscore+crowdscore) /3),0,5);
			
			// Two or more perfect categories force rank 0. For example, grades 0, 0 and 5 average
			// to 1.67, which rounds to 2, and become 0.
			if(totalrank > 0)
			{
				int total=0;
				if(timescore == 0)
					total++;
				if(copscore == 0)
					total++;
				if(crowdscore == 0)
					total++;
				if(total >= 2)
					totalrank = 0;
			}
			
			// Times are saved as whole hundredths of a second. The rank default of 20 means any
			// first result replaces it.
			int LevelActualTotalScore = SaveLoad.GetInt(MainMenu.LevelPlayingKey+"_Rank", 20);
			int LevelActualTotalTime = SaveLoad.GetInt(MainMenu.LevelPlayingKey+"_Time", 10*60*1000);
			int LevelBestTime = SaveLoad.GetInt(MainMenu.LevelPlayingKey+"_BestTime", 10*60*1000);

			// Replaces the saved rank and time with a better rank, with an equal or better rank
			// and a faster time, or when the stored rank is -1.
			if(totalrank < LevelActualTotalScore || (totalrank <= LevelActualTotalScore && (int)(CompletionTime*100) < LevelActualTotalTime) || LevelActualTotalScore == -1)
			{
				SaveLoad.SetInt(MainMenu.LevelPlayingKey+"_Rank", totalrank);
				SaveLoad.SetInt(MainMenu.LevelPlayingKey+"_Time", (int)(CompletionTime*100));
			}
			
			// The best time is tracked on its own, regardless of rank.
			if((int)(CompletionTime*100) < LevelBestTime)
				SaveLoad.SetInt(MainMenu.LevelPlayingKey+"_BestTime", (int)(CompletionTime*100));
			
			Glossary.GetWithFont(RankNames[totalrank], UI_FinalRankValue, Glossary.GlossaryEntry.Any);
			string fulltext = UI_FinalRankValue.text;
			
			UI_FinalRankValue.color = Color1_Rank[totalrank];
			UI_FinalRankValue.GetComponent<UnityEngine.UI.Shadow>().effectColor = Color2_Rank[totalrank];
			
			// With all three grades at 0, the text uses RankNames[6] with "#" turned into spaces
			// and adds "!", keeping rank 0's colours.
			if(timescore == 0 && copscore == 0 && crowdscore == 0)
			{
				fulltext = Glossary.GetTradOnly(RankNames[6].Replace("#"," "), Glossary.GlossaryEntry.Any);
				
				UI_FinalRankValue.text= fulltext+"!";
				UI_FinalRankValue.color = Color1_Rank[totalrank];
				UI_FinalRankValue.GetComponent<UnityEngine.UI.Shadow>().effectColor = Color2_Rank[totalrank];
			}
			
			FinalValue.GetChild(1).GetComponent<SpriteRenderer>().color = UI_FinalRankValue.GetComponent<UnityEngine.UI.Shadow>().effectColor;
			
			int ActualTimeScore = (int)Mathf.Round(timescore);
			int ActualCopScore = (int)Mathf.Round(copscore);
			int ActualCrowdScore = (int)Mathf.Round(crowdscore);

			string[] fillSentences = new string[4];

			for (int i = 0; i < 3; i++)
			{
				// This local choice hides the field of the same name. It picks the grade for line
				// i: time, crowd, then cops.
				int choice = ActualTimeScore;
				if(i == 0)
					choice = ActualTimeScore;
				if(i == 1)
					choice = ActualCrowdScore;
				if(i == 2)
					choice = ActualCopScore;

				// The rank letter and its shadow copy are the fourth character of the grade's
				// glossary key.
				ScoreLines[i].GetChild(6).GetComponent<TextMesh>().text = RankNames[choice].Substring(3,1);
				ScoreLines[i].GetChild(6).GetChild(0).GetComponent<TextMesh>().text = RankNames[choice].Substring(3,1);
				ScoreLines[i].GetChild(6).GetComponent<TextMesh>().color = Color1_Rank[choice];
				ScoreLines[i].GetChild(6).GetChild(0).GetComponent<TextMesh>().color = Color2_Rank[choice];
				ScoreLines[i].GetChild(6).GetChild(1).GetComponent<SpriteRenderer>().color = Color2_Rank[choice];

				// The first letter of each translated grade name is kept for the analytics call
				// below.
				fillSentences[i] = Glossary.GetTradOnly(RankNames[choice], Glossary.GlossaryEntry.Any).Substring(0,1);
			}
			// Sends run statistics only when both singletons exist and analytics is active. Lost
			// rioters are the total minus the alive and the sleeping ones, and the letters are
			// passed in crowd, cops, time order.
			if(VersionGame.instance && AnarLytics.instance.active)
			{
				int SleepingRioters = 0;
				
				SleepMode[] allsleeper = FindObjectsOfType<SleepMode>();
				
				foreach(SleepMode sleeper in allsleeper)
					if(sleeper.isSleeping)
						SleepingRioters++; 
				
				AnarLytics.instance.SendData(VersionGame.instance.version, Application.loadedLevelName, 
				                             0, 
				                             AnarCam.instance.ForScore_RiotersAlive, 
				                             SleepingRioters, 
				                             AnarCam.instance.Total_Rioter-AnarCam.instance.ForScore_RiotersAlive-SleepingRioters, 
				                             AnarCam.instance.Total_Cops-AnarCam.instance.ForScore_CopsDown,
				                             AnarCam.instance.ForScore_CopsDown,
				                             (int)AnarCam.instance.ForScore_TimePlayed, 
				                             Glossary.GetTradOnly(RankNames[totalrank], Glossary.GlossaryEntry.Any).Substring(0,1), 
				                             fillSentences[1], 
				                             fillSentences[2], 
				                             fillSentences[0],
				                             PlayerController.meanPointRioters.x,
				                             PlayerController.meanPointRioters.z);
			}

			// Finishing with one rioter counts only if the crowd was ever bigger than one.
			if(crowd == 1 && PlayerController.instance.CrowdWasEverMoreThanOne)
				AchievementsSystem.SendStat(AchievementsSystem.Achievement.ONE_RIOTER, 1, false);
			
			if(Application.loadedLevelName == "LevelTokyo01")
			{
				AchievementsSystem.SendStat(AchievementsSystem.Achievement.FINISH_FIRST_LEVEL, 1, false);
			}
		}
		else
		{
			// The cutscene path skips scoring and moves on at once.
			Conclude(true);
		}
	}
	
	/// <summary>
	/// Chooses and starts the exit transition. It does nothing while FadeTransitionScript.Instance
	/// is set, and it creates the fade prefab if none exists to use.
	/// </summary>
	public void Conclude(bool Cutscene = false)
	{
		if(FadeTransitionScript.Instance == null)
		{
			if(FadeTransitionScript.ToUse == null)
				Instantiate( Resources.Load("Prefabs/Divers/FadeTransition", typeof(GameObject)));
			
			// Returns to district select unless the GaugeCusto screen was already requested in
			// Play.
			if(MainMenu.MenuComeBackScreen != MainMenu.MenuScreen.GaugeCusto)
				MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.DistrictSelect;
			
			if(SendToFakeCredits)
				FadeTransitionScript.ToUse.PlayTransition("FakeCredits");
			else if(Cutscene)
				FadeTransitionScript.ToUse.PlayTransition("MenuFinal");
			else
			{
				// && binds tighter than ||, so the menu is used when (no levels are queued and
				// choice is 0) or when a return to the menu is forced.
				if(MainMenu.levelstoplay.Count == 0 && choice == 0 || MustComeBackToMenu)
				{
					if(!PlayDramaticMonkey)
					{
						if(MustComeBackToMenu)
						{
							// Every non-monkey branch here sets CanGoToMenuWhenLoaded, which
							// releases LoadMenu to load "MenuFinal". The middle branch also
							// targets "MenuFinal" when the cutscene key is not 1; its default is
							// 1337.
							CanGoToMenuWhenLoaded = true;
						}
						else if(SaveLoad.GetInt(MainMenu.CutsceneKeyCheck, 1337) != 1)
						{
							MainMenu.leveltarget = "MenuFinal";
							CanGoToMenuWhenLoaded = true;
						}
						else
						{
							CanGoToMenuWhenLoaded = true;
						}
					}
					else
					{
						MainMenu.ReadLevelToGo();
						FadeTransitionScript.ToUse.PlayTransition(MainMenu.leveltarget);
					}
				}
				else if(choice == 0 || PlayDramaticMonkey)
				{
					MainMenu.ReadLevelToGo();
					FadeTransitionScript.ToUse.PlayTransition(MainMenu.leveltarget);
				}
				else if (choice == 1)
				{
					FadeTransitionScript.ToUse.PlayTransition(Application.loadedLevelName);
				}
			}
		}
	}
	
	/// <summary>
	/// Waits for Conclude, saves, then slides the front frame over the screen in about 0.56 s while
	/// fading the audio out. It loads "MenuFinal" behind the frame, then slides the frame off while
	/// fading the audio back in.
	/// </summary>
	IEnumerator LoadMenu()
	{
		FadeTransitionScript.ToUse.mutewhenfade = false;
		
		while(!CanGoToMenuWhenLoaded)
			yield return null;
		
		SaveLoad.Save();
		
		float LerpFrame = 0;
		while(LerpFrame < 0.5f)
		{
			// LerpFrame is shared by both slides: 0 to 0.5 covers the frame coming in, and 0.5 to
			// 1 covers it going out.
			LerpFrame = Mathf.Min(0.5f, LerpFrame+Time.deltaTime*0.9f);
			
			AudioListener.volume = Mathf.Max(0, 1-LerpFrame*2f);
			
			FrontFrame.localPosition = new Vector3(Mathf.Lerp(-4.5f,0.18f,FastAndSlow.Evaluate(LerpFrame*2f)), 0, FrontFrame.localPosition.z);
			
			ParallaxFast[0].localPosition = OriginalParallaxPos + Vector3.right * Mathf.Lerp(-2f,0f,FastAndSlow.Evaluate(LerpFrame*2f));
			ParallaxFast[1].localPosition = OriginalParallaxPos + Vector3.right * Mathf.Lerp(-1f,0f,FastAndSlow.Evaluate(LerpFrame*2f));
			
			yield return null;
		}
		
		Music.Manager.StopNonDestructibleMusic();
		Music.Manager.StopAllMusic();
		
		float TimeRef = Time.time;
		
		CuteRioter.pickables.Clear();
		
		AsyncOperation asyncLoadLevel = Application.LoadLevelAsync("MenuFinal") as AsyncOperation;
		// With activation held back, Unity's progress stops at 0.9 when loading is done, so the
		// loop waits for that.
		asyncLoadLevel.allowSceneActivation = false;
		
		while (asyncLoadLevel.progress < 0.9f)
		{
			AudioListener.volume = 0f;
			yield return null;
		}
		
		// The HUD camera survives the switch so the front frame stays visible. It is destroyed
		// when the fade out ends.
		DontDestroyOnLoad(HudCamera);
		InMenuAfterTransition = true;
		
		asyncLoadLevel.allowSceneActivation = true;
		
		while(!asyncLoadLevel.isDone)
			yield return null;

		if(GameObject.Find("MusicToDestroy"))
			Destroy(GameObject.Find("MusicToDestroy"));
		
		foreach(GameObject go in DisableOnTransition)
			go.SetActive(false);
		
		// Holds the covered screen until at least 0.5 s have passed since loading started, then
		// waits 0.1 s more.
		yield return new WaitForSeconds(Mathf.Max(0f,0.5f-(Time.time-TimeRef)));
		
		// Fade out !
		yield return new WaitForSeconds(0.1f);
		
		while(LerpFrame < 1f)
		{
			LerpFrame = Mathf.Min(1f, LerpFrame+Time.deltaTime*0.9f);
			
			AudioListener.volume = (LerpFrame-0.5f)*2f;
			
			FrontFrame.localPosition = new Vector3(Mathf.Lerp(4.5f,0.18f,FastAndSlow.Evaluate(1f-(LerpFrame-0.5f)*2f)), 0, FrontFrame.localPosition.z);
			
			ParallaxFast[0].localPosition = OriginalParallaxPos + Vector3.right * Mathf.Lerp(2f,0f,FastAndSlow.Evaluate(1f-(LerpFrame-0.5f)*2f));
			ParallaxFast[1].localPosition = OriginalParallaxPos + Vector3.right * Mathf.Lerp(1f,0f,FastAndSlow.Evaluate(1f-(LerpFrame-0.5f)*2f));
			
			yield return null;
		}
		
		FadeTransitionScript.ToUse.mutewhenfade = true;
		
		Destroy(HudCamera);
	}
	
	/// <summary>
	/// Maps the overall progress to element id's share of it: each element takes a window of
	/// length, with starts spread evenly over 0 to 1-length. For example, length 0.4, id 2 of 3
	/// starts at 0.6. The last element is forced to exactly 1 once progress reaches 1.
	/// </summary>
	public float GetProgressSub(float length, float progress, float id, float total)
	{
		float individualstart = ((id)/ (total-1))*(1-length);
		
		if(progress >= 1 && id == total-1)
		{
			return 1;
		}
		else
		{
			return Mathf.Clamp01(((progress-individualstart)/length));
		}
	}
	
	/// <summary>
	/// Returns a prefix of ceil(length × progress) characters, so 0.5 of a 9-character string gives
	/// 5. progress must stay within 0 to 1.
	/// </summary>
	public string GetTypedText(string fullstring, float progress)
	{
		return fullstring.Substring(0, (int)Mathf.Ceil(fullstring.Length*progress));
	}
	
	public void UpdateRioterCoin()
	{
		// Once the menu transition is released, the rioter and coin freeze where they are.
		if(CanGoToMenuWhenLoaded)
		{

		}
		else
		{
			if(rioterPos < 1f)
			{
				coinrioter.SetBool("moving", true);

				// While walking, the hold pose is blended fully in when carrying; after arrival it
				// fades out at 1 per second.
				if(GetCoin || riotercarryprop != -1)
				{
					coinrioter.SetFloat("holdBlend", 1);
				}
			}
			else 
			{
				coinrioter.SetBool("moving", false);
				
				if(riotercarryprop == -1 ||GetCoin)
				{
					float curva =coinrioter.GetFloat("holdBlend");
					
					if(curva > 0f)
						coinrioter.SetFloat("holdBlend", Mathf.Max(0f, curva-Time.deltaTime));
				}
			}
				
			// The walk takes 1 s, or about 1.67 s for the monkey, which plays a step sound each
			// quarter. It waits while RioterCanShowup is false.
			if(rioterPos < 1f)
			{
				float before = rioterPos;
				if(RioterCanShowup)
				{
					if(PlayDramaticMonkey)
					{
						rioterPos = Mathf.Min(1f, rioterPos +Time.deltaTime*0.6f);

						if(Mathf.Floor(rioterPos*4f) != Mathf.Floor(before*4f))
							Sound.Manager.MonkeyWalk.Play();
					}
					else
					{
						rioterPos = Mathf.Min(1f, rioterPos +Time.deltaTime*1);
					}
				}
				
				// rioterPos is clamped to exactly 1, and the next frames take the other branches,
				// so the jump and the coin sound fire once.
				if(rioterPos == 1 && GetCoin && !PlayDramaticMonkey)
				{
					coinrioter.SetTrigger("joyjumpTrigger");
					Sound.Manager.CoinDrop.Play();
				}
			}
			else if(!PlayDramaticMonkey)
			{
				if(coinpos < 1)
				{
					// After arrival the coin rises in 1/3 s, with three bursts of particles when a
					// reward was earned.
					coinpos = Mathf.Min(1f, coinpos +Time.deltaTime*3);
					
					if(coinpos == 1 && GetCoin)
					{
						Coin.GetChild(1).GetComponent<ParticleSystem>().Play();
						Coin.GetChild(2).GetComponent<ParticleSystem>().Play();
						Coin.GetChild(3).GetComponent<ParticleSystem>().Play();
					}
				}
			}
			else
			{
				if(coinpos < 1)
				{
					// The monkey turns from 230° to 180° over 3 s, then screams; MonkeyFinalScream
					// calls Conclude one second later.
					coinpos = Mathf.Min(1f, coinpos +Time.deltaTime/3f);
					
					coinrioter.transform.localRotation = Quaternion.Euler(Vector3.up*Mathf.Lerp(230,180,MonkeyLookAtUsCurve.Evaluate(coinpos)));
					
					if(coinpos == 1)
					{
						coinrioter.SetTrigger("joyjumpTrigger");
						Sound.Manager.MonkeyDamage.Play();
						Sound.Manager.MonkeyScream.Play();
						StartCoroutine(MonkeyFinalScream());
					}
				}
			}
			
			Coin.localPosition = Vector3.up*(1.25f+CoinPosCurve.Evaluate(coinpos)*0.5f);
			// The coin spins only while CoinScaleCurve is above 1. With three coins, each one
			// orbits the group's centroid at 100° per second and spins at its own speed.
			if(CoinScaleCurve.Evaluate(coinpos) > 1f)
			{
				if(!threecoins)
				{
					Coin.GetChild(0).Rotate(Vector3.up*Time.deltaTime*300f);
				}
				else
				{
					Vector3 middle = Vector3.zero;
					middle += Coin.GetChild(0).GetChild(1).localPosition;
					middle += Coin.GetChild(0).GetChild(2).localPosition;
					middle += Coin.GetChild(0).GetChild(3).localPosition;
					middle /= 3f;
					
					for(int i = 1; i <= 3; i ++)
					{
						Coin.GetChild(0).GetChild(i).localPosition = Quaternion.Euler(Vector3.forward*Time.deltaTime*100)*(Coin.GetChild(0).GetChild(i).localPosition - middle) + middle;
						Coin.GetChild(0).GetChild(i).Rotate(Vector3.up*Time.deltaTime*(250 + i*30f));
					}
				}
			}
			
			// A carrying rioter stops at x 1.5; a rioter without a reward is shown at half scale
			// and walks further, to x 1.
			if(GetCoin)
				coinrioter.gameObject.transform.parent.localPosition = Vector3.Lerp(new Vector3(2,0,7),new Vector3(1.5f,0,7), rioterPos);
			else
			{
				coinrioter.transform.parent.localScale = Vector3.one*0.5f;
				coinrioter.gameObject.transform.parent.localPosition = Vector3.Lerp(new Vector3(2,0,7),new Vector3(1f,0,7), rioterPos);
			}
			
			Coin.localScale = Vector3.one*CoinScaleCurve.Evaluate(coinpos);
		}
	}
	
	IEnumerator MonkeyFinalScream()
	{
		yield return new WaitForSeconds(1);
		
		Conclude();	
	}
	
	/// <summary>
	/// Gives the reward rioter the player's look from one unshined material copy shared by body and
	/// head, with the head texture and mesh applied. HeadFilter must already be set, as Play does
	/// before its skin request.
	/// </summary>
	public void GiveRioterMat(Material mat, Mesh headmesh, Texture tex, Color col)
	{
		Material newmat = Instantiate(mat) as Material;
		
		newmat.SetFloat("_Shine", 0);
		
		BodyRenderer.material = newmat;
		HeadRenderer.material = newmat;
		
		HeadRenderer.material.SetTexture("_MainTex", tex);
		HeadFilter.mesh = headmesh;
		
		BodyRenderer.material.SetColor("_SkinColor", col);

		// In this boss phase the head becomes the monkey, the monkey sequence is enabled and the
		// rioter is held back until the buttons fly away.
		if(Application.loadedLevelName == "LevelAnarlandBoss_Phase1")
		{
			HeadRenderer.material = MonkeyMat;
			HeadFilter.mesh = MonkeyHeadMesh;
			PlayDramaticMonkey = true;
			RioterCanShowup = false;
			BodyRenderer.material.SetFloat("_Shirt", 15);
		}
	}
}
