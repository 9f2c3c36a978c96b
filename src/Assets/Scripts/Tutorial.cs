/*
 * Runs the main tutorial as one live instance that resumes from the saved MAIN_TUTORIAL step.
 * Create spawns it from a prefab, OnCreate registers it and subscribes it to the static click
 * event, and StartTutorial branches on the stored step. Button names sent through OnClickDelegate
 * move the attack, hero and nick stages forward, mostly by chaining speech bubbles and timed
 * coroutines. The static flags isTutorial, isAttack and allowAttack share state with other code,
 * and FinishTutorial clears the instance and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {
	/// <summary>
	/// isTutorial is set true in StartTutorial and false in FinishTutorial; click handling does
	/// nothing while it is false. isAttack picks which half of the ATTACK step runs. allowAttack
	/// becomes true once a nick is set and is not reset here.
	/// </summary>
	public static bool isTutorial = false;
	public static bool isAttack = false;
	public static bool allowAttack = false;

	/// <summary>
	/// Per instance, so the spawn finger appears only on the first unit counter click.
	/// </summary>
	private bool shownSpawnTutorial = false;

	private static Tutorial instance = null;
	
	public static Tutorial Instance
	{
		get
		{
			return instance;
		}
	}

	public delegate void OnClickEventHandler(string buttonName);
	/// <summary>
	/// The event is static and outlives instances, so each instance adds its handler in OnCreate
	/// and removes it in OnDestroy.
	/// </summary>
	public static event OnClickEventHandler onClickDelegate;

	public void OnClickDelegate(string buttonName) {
		// The event is null when nothing has subscribed, and calling it then would throw.
		if (onClickDelegate != null) {
			onClickDelegate(buttonName);
		}
	}

	public static void Create() {
		// Unity does not call OnCreate, so Create must call it after instantiating the prefab; the
		// object is placed at z -30.
		GameObject tut = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial"));
		tut.transform.position = new Vector3(0f, 0f, -30f);
		tut.GetComponent<Tutorial>().OnCreate();
	}

	public void OnCreate() {
		if (instance != null) {
			// This destroys only the old Tutorial component, not its GameObject, and its OnDestroy
			// unsubscribes the old handler.
			Destroy(instance);
		}
		instance = this;
		onClickDelegate += HandleonClickDelegate;
		StartTutorial();
	}

	void OnDestroy() {
		onClickDelegate -= HandleonClickDelegate;
	}

	void HandleonClickDelegate (string buttonName)
	{
		if (isTutorial) {
			switch (buttonName) {
			// On the first unit counter click, every spawner button is passed z 0, which removes
			// its glow and restores its saved depth. The arrow is hidden and the finger prefab is
			// spawned at a fixed position.
			case "UnitCounter(Clone)":if (!shownSpawnTutorial) {
					SpeechBubble.ForceHide();
					foreach (Transform child in ElementManager.Get<UnitSpawnerReferenceScript>("Attack.BottomLeft").Container.transform) {
						SetLayerToButton(child.gameObject, 0f);
					}
					ArrowManager.HideArrow();
					
					finger = (GameObject)Instantiate(Resources.Load<GameObject>("GUI/Prefabs/TutorialFinger"));
					finger.transform.position = new Vector3(25.4f, -0.54f, -9f);
					finger.SetActive(true);
					shownSpawnTutorial = true;
				}
				break;
			// Raises the summary window's back button to z -5 with a glow and points the arrow at
			// it.
			case "FinishCombat":Destroy(finger); 
				GameObject backButton = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).backButton.gameObject;
				SetLayerToButton(backButton, -5f, GlowScript.GLOW_TYPE.BUTTON_230x70);
				ArrowManager.ShowArrow(backButton, ArrowManager.ParentType.WINDOW, 0f, 0.15f, 0f, 1.5f);
				break;
			case "GotHeroTutorial":
				SpeechBubble.ForceHide();
				SpeechBubble.SetShieldActive(true);
				StartCoroutine(WaitForHeroBought(4f));
				break;
			case "SetHeroTutorial":
				ArrowManager.HideArrow();
				SpeechBubble.AlphaShield(0f);
				// Waits 2 s, closes the UI, and forces progress to SET_NICK. An invisible global
				// lock then blocks input for another 2 s before the nick check and polling start.
				StartCoroutine(WaitForSomething(2f, delegate {
					SpeechBubble.ForceHide();
					SpeechBubble.SetShieldActive(true);
					WindowManager.CloseWindow();
					Map.UnselectBuilding();
					TutorialManager.SetProgress(TutorialType.MAIN_TUTORIAL, (int)TutorialNumber.SET_NICK, true);
					LockItem li = GlobalLock.Create();
					li.shieldColor = new Color(0f,0f,0f,0f);
					li.text = string.Empty;
					li.minimalTime = 0f;
					li.showSnake = false;
					StartCoroutine(WaitForSomething( 2f, delegate { 
						li.Release();
						NameInput.CheckNick();
						StartCoroutine(WaitForNickSet());
					}));
				}));
				break;
			}
		}
	}

	private void StartTutorial() {
		isTutorial = true;
		CoreScript.disableBackButton = true;
		// An undefined stored value, such as 5, is forced to SET_NICK. The sequential ifs below
		// then reread it, so the SET_NICK branch runs in this same call.
		if (!System.Enum.IsDefined(typeof(TutorialNumber), TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL))) {
			TutorialManager.SetProgress(TutorialType.MAIN_TUTORIAL, (int)TutorialNumber.SET_NICK, true);
		}
		if (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) == (int)TutorialNumber.ATTACK) {
			Element hideElement = ElementManager.GetIfContains("SyncEventShield");
			// Outside battle, this shows the sync shield and requests the tutorial attack. Inside
			// battle, it clears unit and hero selection, hides the friend list, shows
			// Tutorial.Start.1 and Tutorial.Start.2, and then calls SetLastStep.
			if (!isAttack) {
				hideElement.GetComponent<ServerSyncScript>().Show();
				GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Attack, "TUTORIAL", Main.COMBAT_TYPE.RANKING);
			} else {
				UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
				UnitManager.Instance.heroSelected = null;
				Element friendListButton = ElementManager.GetIfContains("FriendListButton");
				friendListButton.GetGameObject.SetActive(false);
				isAttack = false;
				hideElement.IsEnabled = false;
				MultiTutorial("Start", 2, delegate {
					SetLastStep();
				}, false, 0.7f);
			}
		}

		if (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) == (int)TutorialNumber.CHOOSE_HERO) {
			isAttack = false;
				
			SpeechBubble.ShowHelper("SHIELDMAIDEN", false, 0.5f);
			SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.A1"));
			SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.A2"));
			SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.A3"), false, SetLastStep);
			SpeechBubble.HideHelper();
		}
		if (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) == (int)TutorialNumber.MERCENARY) {
			isAttack = false;
			OnHeroIsChoosen();
		}
		if (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) == (int)TutorialNumber.SET_NICK) {
			NameInput.CheckNick();
			StartCoroutine(WaitForNickSet());
		}
		if (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) == (int)TutorialNumber.FINISH) {
			StartCoroutine(WaitForFinish());
		}
	}

	/// <summary>
	/// Static, but it starts coroutines through Instance, so a live instance must exist. If the
	/// mercenary has expired, it goes straight to PostHeroChoose.
	/// </summary>
	public static void OnHeroIsChoosen() {
		WindowManager.CloseWindow();
		//Vrati na 2
		TutorialManager.SetProgress(TutorialType.MAIN_TUTORIAL, (int)TutorialNumber.MERCENARY);

		SpeechBubble.ShowHelper();
		SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.B1"), false, delegate {
			string choosenOnePedian = Translate.Simple("Hero." + Main.CHOOSEN_ONE);
			DialogWindow.AddMessage(choosenOnePedian, Translate.WithParamsMultiline("Tutorial.V2.B2", choosenOnePedian), delegate {
				if (MercenaryManager.MercenaryExpired) {
					PostHeroChoose();
				}else {
					SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.B3"));
					SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.B4"), false, delegate {
						Building b = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);
						DraggableCamera.ScrollCameraToTile((int)b.Position.x, (int)b.Position.y, true);

						// The transparent lock with no text blocks input while the camera scrolls
						// to the training camp, and is released after 2 s.
						LockItem li = GlobalLock.Create();
						li.shieldColor = new Color(0f,0f,0f,0f);
						li.text = string.Empty;
						li.minimalTime = 0f;
						li.showSnake = false;

						MercenaryManager.TutorialAllowsMercenarySpawn = true;
						Instance.StartCoroutine(Instance.WaitForSomething(2f, delegate { 
							li.Release();
							string heroPedian = Translate.Simple ("Hero." + MercenaryManager.HeroType);
							SpeechBubble.ShowHelper(MercenaryManager.HeroType.ToString(), true, 0f, BottleManager.DetectMaterial(MercenaryManager.FabricateSkinMetadata(MercenaryManager.HeroType), AutoClip.DISABLED));
							SpeechBubble.AddBubble(Translate.WithParams("Tutorial.V2.B5", heroPedian), true);
							SpeechBubble.ShowHelper();
							SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.B6"));
							
							SpeechBubble.HideHelper(true);
							SpeechBubble.HideHelper();
							
							PostHeroChoose();
						}));
						
					});
					SpeechBubble.HideHelper();
				}
			});
		});
	}

	/// <summary>
	/// Forces SET_NICK, runs the nick check, and starts polling on the current instance.
	/// </summary>
	private static void PostHeroChoose() {
		TutorialManager.SetProgress(TutorialType.MAIN_TUTORIAL, (int)TutorialNumber.SET_NICK, true);
		
		NameInput.CheckNick();
		Instance.StartCoroutine(Instance.WaitForNickSet());
	}

	void FinishTutorial() {
		// Coroutines are stopped first so pending waits cannot call back. Destroy takes effect
		// later in the frame, so the lines after it still run.
		StopAllCoroutines();
		Destroy(gameObject);
		isTutorial = false;
		instance = null;
		CoreScript.disableBackButton = false;
		SpeechBubble.Taptap.gameObject.SetActive(true);
		GUIIconManager.Refresh();
		// The closing bubble shows only while END is INIT; advancing END to UNTIL_LEVEL_7 keeps it
		// from showing again.
		if (TutorialManager.GetProgress(TutorialType.END) == (int)TutorialEnd.INIT) {
			TutorialManager.SetProgress(TutorialType.END, (int)TutorialEnd.UNTIL_LEVEL_7, true);
			SpeechBubble.ShowHelper();
			SpeechBubble.AddBubble(Translate.Simple("Tutorial.V2.B7"));
			SpeechBubble.HideHelper();
		}
	}

	System.Collections.IEnumerator WaitForNickSet() {
		// Polls once per second until the village owner has a nick, then saves FINISH and finishes
		// after another second.
		while (!GameData.VillageOwner.IsNickSet) {
			yield return new WaitForSeconds(1f);
		}
		allowAttack = true;
		SpeechBubble.ForceHide();
		TutorialManager.SetProgress (TutorialType.MAIN_TUTORIAL, (int)TutorialNumber.FINISH, true);
		
		TasksManager.CheckForTutorialArrow(TasksManager.TaskID.NONE);
		
		StartCoroutine(WaitForFinish());
	}
	
	System.Collections.IEnumerator WaitForFinish() {
		yield return new WaitForSeconds(1f);
		FinishTutorial();
	}
	
	/// <summary>
	/// Generic delay helper: waits the given seconds and then runs the callback.
	/// </summary>
	System.Collections.IEnumerator WaitForSomething(float time, SimpleDelegate something) {
		yield return new WaitForSeconds(time);
		something();
	}
	
	System.Collections.IEnumerator WaitForHeroBought(float time) {
		yield return new WaitForSeconds(time);
		// After the delay, the hero window's close button is raised with a close glow and the
		// window shows its arrow.
		SetLayerToButton(GenericWindowPrefabProperties.Instance.closeButton, -5f, GlowScript.GLOW_TYPE.CLOSE_WINDOW);
		ElementManager.Get<HeroForRunesWindow>("WindowType." + WindowType.HERO_FOR_RUNES.ToString()).ShowTutorialArrowOnCloseButton();
	}
	
	/// <summary>
	/// Shows one bubble for "Tutorial." + key and, unless lastStep is false, runs SetLastStep right
	/// away.
	/// </summary>
	void SimpleTutorial(string key, bool left = true, bool lastStep = true) {
		SpeechBubble.ShowHelper(null, left, 0.5f);
		SpeechBubble.AddBubble(Translate.Simple("Tutorial." + key), left);
		if (lastStep) {
			SetLastStep();
		}
	}
	
	/// <summary>
	/// With key "Start" and length 2, this adds the bubbles Tutorial.Start.1 and Tutorial.Start.2,
	/// and only the last one gets the action. With length 0 no bubble is added and the action never
	/// runs.
	/// </summary>
	void MultiTutorial(string key, int length, SimpleDelegate action, bool left = true, float darkness = 0.5f, string helper = null) {
		int i = 1;
		SpeechBubble.ShowHelper(helper, left, darkness);
		for(; i < length + 1; i++) {
			if (i == length) {
				SpeechBubble.AddBubble(Translate.Simple("Tutorial." + key + "." + i), left, action);
			}else{
				SpeechBubble.AddBubble(Translate.Simple("Tutorial." + key + "." + i), left);
			}
		}
	}
	
	void SetLastStep() {
		// Step 0 raises every spawner counter to z -8.5 with a miniature glow and points at the
		// first hero counter. Step 1 clears the shield and opens hero selection. Any other step
		// does nothing.
		switch (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL)) {
		case 0:
		{
			foreach (Transform child in ElementManager.Get<UnitSpawnerReferenceScript>("Attack.BottomLeft").Container.transform) {
				SetLayerToButton(child.gameObject, -8.5f, GlowScript.GLOW_TYPE.MINIATURE);
			}
			ArrowManager.ShowArrow(AttackConditionalScript.GetUnitCounterForHeroes[0].gameObject, ArrowManager.ParentType.ELEMENT, 0f, 1f, 0f, 1.25f);
		}
		break;
		case 1:
		{
			SpeechBubble.AlphaShield(0f);
			WindowManager.OpenWindow(WindowType.CHOOSE_HERO);
		}
		break;
		}
	}
	
	/// <summary>
	/// A z of 0 means restore: remove the glow and put back the saved depth. Any other z saves the
	/// current depth first, then applies z. One field holds the saved depth, so when several
	/// buttons are raised in turn, each restore uses the depth saved last.
	/// </summary>
	void SetLayerToButton(GameObject button, float z, GlowScript.GLOW_TYPE? glowType = null) {
		GameObject glowObject = GetGlowObjectByName(button);
		if (z == 0f) {
			GlowScript.DeleteGlow(glowObject);
		}else if(glowType.HasValue && !GlowScript.HasGlow(glowObject)) {
			GlowScript.CreateGlow(glowObject, (GlowScript.GLOW_TYPE)glowType);
		}
		Vector3 temp = button.transform.localPosition;
		if (z == 0f) {
			temp.z = buttonLastZPosition;
		}else {
			buttonLastZPosition = temp.z;
			temp.z = z;
		}
		button.transform.localPosition = temp;
	}
	
	private float buttonLastZPosition = 0f;
	/// <summary>
	/// Chooses which object glows: the first child for hero shop and platform buttons, the
	/// miniature frame for unit counters, and otherwise the button itself.
	/// </summary>
	private GameObject GetGlowObjectByName(GameObject gameObject) {
		switch (gameObject.name) {
		case "HeroShopButton":
		case "HeroPlatformButton":
			return gameObject.transform.GetChild(0).gameObject;
		case "UnitCounter(Clone)":
			return gameObject.GetComponent<UnitCounter>().miniatureScript.frame.gameObject;
		default:
			return gameObject;
		}
	}
	
	/// <summary>
	/// Stored as an int in MAIN_TUTORIAL progress; any int outside these values is reset in
	/// StartTutorial.
	/// </summary>
	public enum TutorialNumber {
		ATTACK = 0,
		CHOOSE_HERO = 1,
		MERCENARY = 2,
		SET_NICK = 12,
		FINISH = 14
	}

	private GameObject finger;

	void Update() {
		// The finger is removed once GetMaxUnit returns 0.
		if (finger != null && UnitManager.Instance.GetMaxUnit() == 0) {
			Destroy(finger);
		}
	}
}
