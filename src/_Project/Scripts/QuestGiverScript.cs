/*
 * Shows a party of a quest giver and two minions that walks between a cave point and set end
 * points, with a quest status marker that follows the giver. Start makes one step queue per member
 * and reads the saved party index from PlayerPrefs; it may place the party at once. OnQuestRoll
 * picks a new index. When Update sees that index differ from the one being shown and all three
 * queues are empty, it calls CreateAnimations. That queues the old party's exit and then
 * CreateParty, which builds the new party. Each frame the queues advance, and every two seconds
 * UpdateState refreshes the marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestGiverScript : ButtonScript {
	
	/// <summary>
	/// Indexes into the animations array, one slot per party member.
	/// </summary>
	public const int GIVER = 0;
	public const int LEFT_MINION = 1;
	public const int RIGHT_MINION = 2;

	/// <summary>
	/// Static, so it keeps its value across instances of this script. It is set to true once a
	/// party starts walking in, so a later Start can place the party at its end points right away.
	/// </summary>
	public static bool spawnQuestGiverInstantly = false;
	
	/// <summary>
	/// Depth used for each member in walk steps and in instant placement, so the three members sit
	/// at different z values.
	/// </summary>
	public const int GIVER_Z = 0;
	public const int LEFT_MINION_Z = 1;
	public const int RIGHT_MINION_Z = -1;

	public const string QUEST_GIVER_KEY = "QUEST_GIVER_PARTY";
		
	public Vector3 position;
	public QuestGiverParty[] possibleParties;
	public TutorialArrowAnimation tAnim;

	public CatlikeCoding.TextBox.TextBox infoLabel;

	public CatlikeCoding.TextBox.TextBox mightInfo;
	public GameObject cave;
	public GameObject mightIcon;
	public Vector3 cavePosition;
	public Vector2 cavePoint;

	[System.Serializable]
	public class QuestGiverParty {
		public string questGiver;
		public Vector2 questGiverEndPoint;
		public float questGiverScale;
		public string leftMinion;
		public Vector2 leftMinionEndPoint;
		public string rightMinion;
		public Vector2 rightMinionEndPoint;
		public Vector2 questOffset;
	}
	
	/// <summary>
	/// Filled by CreateParty. The entries stay null until a party has been created.
	/// </summary>
	private UnitsAnimation[] animations;
	private GameObject giver;
	private GameObject leftMinion;
	private GameObject rightMinion;
	/// <summary>
	/// The infoLabel's offset from the giver: x and y come from the party's questOffset, and z is
	/// -2.
	/// </summary>
	private Vector3 relativePos;
	private InfoState infoState;
	/// <summary>
	/// Starts at 0, so the first Update that gets past its early returns calls UpdateState.
	/// </summary>
	private float updateStateCooldown;


	/// <summary>
	/// Each queue is advanced every frame by AnimationSystemHelper.Update. All three must be empty
	/// before CreateAnimations may queue a new sequence.
	/// </summary>
	private Queue<AnimationSystem.AnimationStep> giverAnimations;
	private Queue<AnimationSystem.AnimationStep> leftMinionAnimations;
	private Queue<AnimationSystem.AnimationStep> rightMinionAnimations;

	/// <summary>
	/// -1 means no party has been created yet. Because it starts unequal to requestedQuestGiver,
	/// the first Update queues a CreateParty(false) unless Start already spawned the party
	/// instantly.
	/// </summary>
	private int animatingQuestGiver = -1;
	private int requestedQuestGiver;
	
	public override void Start() {

		giverAnimations = new Queue<AnimationSystem.AnimationStep>();
		leftMinionAnimations = new Queue<AnimationSystem.AnimationStep>();
		rightMinionAnimations = new Queue<AnimationSystem.AnimationStep>();
		animations = new UnitsAnimation[3];


		transform.position = position;

		if (cave) {
			cave.transform.position = cavePosition;
		}

		OnClickMethod = new SimpleDelegate(OnClick);
		infoLabel.SetText(string.Empty);
		infoLabel.RenderText();
		tAnim.enabled = false;

		// Defaults to party 0 when no index has been saved.
		requestedQuestGiver = PlayerPrefs.GetInt(QUEST_GIVER_KEY, 0);

		// The party is placed instantly only when the static flag is set and this requirement
		// check passes; if the check fails, the flag is cleared.
		if (!QuestManager.JustCompareRequirement()) {
			spawnQuestGiverInstantly = false;
		}
		if (spawnQuestGiverInstantly) {
			CreateParty(true);
		}
		
		mightInfo.SetTextWithRender(MightPanelScript.GetMightTier(1500).ToString());
		// Tapping the might icon shows a single helper bubble with the quest info text.
		mightIcon.GetComponent<ButtonScript>().OnClickMethod = delegate () {
			SpeechBubble.ShowHelper(null, true, 0.5f, null);
			SpeechBubble.AddBubble(Translate.Simple("VillageView.QuestInfo"), true);
			SpeechBubble.HideHelper();
		};
	}

	public void OnQuestRoll() {
		int oldRequestedQuestId = requestedQuestGiver;
		// With more than one party, this rerolls until the index differs from the old one. For
		// example, with 3 parties and old index 1, only 0 or 2 can come out. With one party the
		// index stays the same, so Update sees no change.
		do {
			requestedQuestGiver = Random.Range(0, possibleParties.Length);
		}
		while (oldRequestedQuestId==requestedQuestGiver && possibleParties.Length > 1);
		// Saved so the next Start creates the same party.
		PlayerPrefs.SetInt(QUEST_GIVER_KEY, requestedQuestGiver);
	}
	
	/// <summary>
	/// If a party is shown, this queues its exit and destruction. In every case it ends the giver
	/// queue with CreateParty(false).
	/// </summary>
	private void CreateAnimations() {

		if (giver!=null) {
			// Uses animatingQuestGiver, the party still on screen. Update only overwrites it after
			// this method returns.
			QuestGiverParty party = possibleParties[animatingQuestGiver];
			AnimationSystem.AnimationStepWalk aGiver = new AnimationSystem.AnimationStepWalk(giver, GIVER_Z, party.questGiverEndPoint, cavePoint);
			AnimationSystem.AnimationStepWalk aRight = new AnimationSystem.AnimationStepWalk(rightMinion, RIGHT_MINION_Z, party.rightMinionEndPoint, cavePoint);
			animations[GIVER].CurrentAnimationDirection = AUnitsAnimation.Direction.TopRight;
			giverAnimations.Enqueue(aGiver);

			// The left minion runs the longer routine about 20% of the time.
			bool leftMinionActions = Random.value>0.8f;
			if (leftMinionActions) {
				float wait0 = 3.0f;
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(wait0));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.FrontRight;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(1.0f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.Left;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(1.0f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.FrontRight;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(1.0f));
				// The left minion first walks from its own end point to the giver's end point,
				// then plays the turns below, then walks on to the cave at the final step.
				AnimationSystem.AnimationStepWalk aLeft = new AnimationSystem.AnimationStepWalk(leftMinion, LEFT_MINION_Z, party.leftMinionEndPoint, party.questGiverEndPoint);
				leftMinionAnimations.Enqueue(aLeft);
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(0.25f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.TopLeft;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(0.25f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.FrontRight;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(0.25f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.TopLeft;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(0.25f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.TopRight;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(1.0f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWalk(leftMinion, LEFT_MINION_Z, party.questGiverEndPoint, cavePoint));


				// This wait comes after the giver's walk and delays the Destroy step further. Its
				// length is 3.0 - 0.5 + 1.5 + 3.0 = 7.0 seconds plus aLeft's duration, so if aLeft
				// takes 2 s the giver waits 9 s.
				giverAnimations.Enqueue(new AnimationSystem.AnimationStepWait(wait0-.5f+1.5f+3.0f+aLeft.DurationInSec));
			} else {
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(0.5f));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
					animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.TopRight;
				}));
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWalk(leftMinion, LEFT_MINION_Z, party.leftMinionEndPoint, cavePoint));
			}
			 
			rightMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(0.7f));
			rightMinionAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
				animations[RIGHT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.TopRight;
			}));
			rightMinionAnimations.Enqueue(aRight);



			// The old party is destroyed from the giver queue only, 1.5 s after that queue's
			// earlier steps finish. The minion queues are not waited on.
			giverAnimations.Enqueue(new AnimationSystem.AnimationStepWait(1.5f));
			giverAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {

				Destroy(giver);
				Destroy(leftMinion);
				Destroy(rightMinion);

			}));

		}

		// Queued after the destroy step, so the old objects are gone before the new party is
		// built. When no party existed, this is the only step queued.
		giverAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
			CreateParty(false);
		}));

		

	}
	
	/// <summary>
	/// Sets the z of each direct child named unit_shadow, in any letter case, to 60. Other children
	/// are left alone.
	/// </summary>
	private void UpdateShadowPosition(GameObject partyMember) {
		foreach (Transform t in partyMember.transform) {
			if (t.gameObject.name.ToLower()=="unit_shadow") {
				t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, 60f);
			}
		}
	}
	
	private void CreateParty(bool instant) {
		
		// Builds the party chosen by requestedQuestGiver.
		QuestGiverParty party = possibleParties[requestedQuestGiver];
		relativePos.x = party.questOffset.x;
		relativePos.y = party.questOffset.y;
		relativePos.z = -2f;
		
		// Marking it as the one being shown stops Update from queuing another rebuild.
		animatingQuestGiver = requestedQuestGiver;
		#region QuestGiver
		giver = Instantiate(Resources.Load<GameObject>(party.questGiver)) as GameObject;
		giver.transform.parent = transform;
		giver.transform.localScale = new Vector3(party.questGiverScale, party.questGiverScale, 1f);
		
		animations[GIVER] = giver.GetComponentInChildren<UnitsAnimation>();
		#endregion QuestGiver
		#region Left Minion
		leftMinion = Instantiate(Resources.Load<GameObject>(party.leftMinion)) as GameObject;
		leftMinion.transform.parent = transform;
		animations[LEFT_MINION] = leftMinion.GetComponentInChildren<UnitsAnimation>();
		#endregion Left Minion
		#region Right Minion
		rightMinion = Instantiate(Resources.Load<GameObject>(party.rightMinion)) as GameObject;
		rightMinion.transform.parent = transform;
		animations[RIGHT_MINION] = rightMinion.GetComponentInChildren<UnitsAnimation>();
		#endregion Right Minion

		// Every slot is filled just above, so each member's animation is started before its
		// direction is set.
		foreach (UnitsAnimation ua in animations) {
			ua.LocalStart();
		}
		
		// Instant mode puts the members straight at their end points and facing their resting
		// directions. Otherwise they start inactive at z 100000 and get walk steps from the cave
		// point.
		if (instant) {

			giver.SetActive(true);
			leftMinion.SetActive(true);
			rightMinion.SetActive(true);

			animations[GIVER].CurrentAnimationDirection = AUnitsAnimation.Direction.FrontLeft;
			animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.Left;
			animations[RIGHT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.Front;


			giver.transform.localPosition = new Vector3(party.questGiverEndPoint.x, party.questGiverEndPoint.y, GIVER_Z);
			leftMinion.transform.localPosition = new Vector3(party.leftMinionEndPoint.x, party.leftMinionEndPoint.y, LEFT_MINION_Z);
			rightMinion.transform.localPosition = new Vector3(party.rightMinionEndPoint.x, party.rightMinionEndPoint.y, RIGHT_MINION_Z);


		} else {
			giver.SetActive(false);
			leftMinion.SetActive(false);
			rightMinion.SetActive(false);

			giver.transform.localPosition = new Vector3(party.questGiverEndPoint.x, party.questGiverEndPoint.y, 100000f);
			leftMinion.transform.localPosition = new Vector3(party.leftMinionEndPoint.x, party.leftMinionEndPoint.y, 100000f);
			rightMinion.transform.localPosition = new Vector3(party.rightMinionEndPoint.x, party.rightMinionEndPoint.y, 100000f);

			animations[GIVER].CurrentAnimationDirection = AUnitsAnimation.Direction.FrontLeft;
			animations[LEFT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.FrontLeft;
			animations[RIGHT_MINION].CurrentAnimationDirection = AUnitsAnimation.Direction.FrontLeft;



			AnimationSystem.AnimationStepWalk giverWalkCreate = new AnimationSystem.AnimationStepWalk(giver, GIVER_Z, cavePoint, party.questGiverEndPoint);
			AnimationSystem.AnimationStepWalk leftMinionWalkCreate = new AnimationSystem.AnimationStepWalk(leftMinion, LEFT_MINION_Z, cavePoint, party.leftMinionEndPoint, AUnitsAnimation.Direction.Left);
			AnimationSystem.AnimationStepWalk rightMinionWalkCreate = new AnimationSystem.AnimationStepWalk(rightMinion, RIGHT_MINION_Z, cavePoint, party.rightMinionEndPoint, AUnitsAnimation.Direction.Front);

			// The longest of the three walk-in durations.
			float maxDuration = Mathf.Max(new float[]{ giverWalkCreate.DurationInSec, leftMinionWalkCreate.DurationInSec, rightMinionWalkCreate.DurationInSec });

			// The walk steps are queued only when this execute step runs, which is after any
			// earlier steps in the giver queue.
			giverAnimations.Enqueue(new AnimationSystem.AnimationStepExecute(delegate() {
				// Once the walk-in has begun, a later Start places this party instantly.
				spawnQuestGiverInstantly = true;

				float waitBeforeX = 0.0f;
				// Runs only while the quest unlock tutorial is at 0. It moves the progress to 1,
				// scrolls the camera here, shows three tutorial bubbles, and adds a 0.5 s delay
				// before the walk.
				if (TutorialManager.GetProgress(TutorialType.UNLOCK_QUESTS) == 0) {
					TutorialManager.SetProgress(TutorialType.UNLOCK_QUESTS, 1, true);
					DraggableCamera.ScrollCameraToPosition(gameObject.transform.position, true);
					waitBeforeX = 0.5f;

					SpeechBubble.ShowHelper(null, true, 0.5f, null);
					SpeechBubble.AddBubble(Translate.Simple("QuestWindow.Tutorial1"), true);
					SpeechBubble.AddBubble(Translate.Simple("QuestWindow.Tutorial2"), true);
					SpeechBubble.AddBubble(Translate.Simple("QuestWindow.Tutorial3"), true);
					SpeechBubble.HideHelper();
				}

				// Each member first waits maxDuration minus its own walk time, so all three arrive
				// together. With walks of 2, 3 and 4 s, the waits are 2, 1 and 0 s plus
				// waitBeforeX, and all walks end at 4 s.
				giverAnimations.Enqueue(new AnimationSystem.AnimationStepWait(waitBeforeX + maxDuration-giverWalkCreate.DurationInSec));
				giverAnimations.Enqueue(giverWalkCreate);
				leftMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(waitBeforeX + maxDuration-leftMinionWalkCreate.DurationInSec));
				leftMinionAnimations.Enqueue(leftMinionWalkCreate);
				rightMinionAnimations.Enqueue(new AnimationSystem.AnimationStepWait(waitBeforeX + maxDuration-rightMinionWalkCreate.DurationInSec));
				rightMinionAnimations.Enqueue(rightMinionWalkCreate);

			}));
			
		}
		
		
		
		UpdateShadowPosition(leftMinion);
		UpdateShadowPosition(rightMinion);
		UpdateShadowPosition(giver);

		// The might icon is hidden once a party exists.
		mightIcon.SetActive(false);
	}
	
	private void Update() {
		// Nothing moves or updates while the game is loading or quests are locked.
		if (Main.Loading) {
			return;
		}
		if (QuestManager.AreQuestsLocked()) {
			return;
		}

		if (requestedQuestGiver != animatingQuestGiver) {
			// A new sequence is queued only when all three queues are empty, so a walk already
			// running is never cut short.
			if (giverAnimations.Count==0 && leftMinionAnimations.Count==0 && rightMinionAnimations.Count==0) {
				CreateAnimations();
				// Set at once so the sequence is not queued again on the next frame. CreateParty
				// sets the same value later.
				animatingQuestGiver = requestedQuestGiver;
			}
		}

		AnimationSystem.AnimationSystemHelper.Update(giverAnimations, animations[GIVER]);
		AnimationSystem.AnimationSystemHelper.Update(leftMinionAnimations, animations[LEFT_MINION]);
		AnimationSystem.AnimationSystemHelper.Update(rightMinionAnimations, animations[RIGHT_MINION]);

		if (giver!=null) {
			// Keeps the status label at a fixed offset from the giver.
			infoLabel.transform.localPosition = giver.transform.localPosition + relativePos;
		}
		
		updateStateCooldown -= CoreScript.DynamicDelta;
		if (updateStateCooldown<=0) {
			UpdateState();
		}
		
		// In ALL_DONE the label shows the quest reset time and is rewritten every frame. The other
		// states set their text only once, in UpdateState.
		if (infoState==InfoState.ALL_DONE) {
			infoLabel.SetText("<silver>" + SpecialMath.FormatNoZeros((int) QuestManager.ResetTime));
			infoLabel.RenderText();
		}
	}
	
	/// <summary>
	/// Chooses one state in priority order: a reward to collect, then quests on the board, then
	/// active quests, then all done. The label and arrow change only when the state changes. The
	/// cooldown is reset to 2 s on every call.
	/// </summary>
	private void UpdateState() {
		if (QuestManager.CanCollectAny()) {
			if (infoState!=InfoState.REWARD_PENDING) {
				infoState = InfoState.REWARD_PENDING;
				infoLabel.SetText("<yellow>?");
				infoLabel.RenderText();
				tAnim.enabled = true;
				tAnim.transform.localScale = StaticDefinition.Vector3One;
			}
		} else if (QuestManager.QuestsOnBoard.Count>0) {
			if (infoState!=InfoState.NEW_QUESTS) {
				infoState = InfoState.NEW_QUESTS;
				infoLabel.SetText("<yellow>!");
				infoLabel.RenderText();
				tAnim.enabled = true;
				tAnim.transform.localScale = StaticDefinition.Vector3One;
			}
		} else if (QuestManager.GetActiveQuests.Count>0) {
			if (infoState!=InfoState.IN_PROGRESS) {
				infoState = InfoState.IN_PROGRESS;
				infoLabel.SetText("<silver>?");
				infoLabel.RenderText();
				tAnim.enabled = false;
				tAnim.transform.localScale = StaticDefinition.Vector3One;
			}
		} else {
			if (infoState!=InfoState.ALL_DONE) {
				infoState = InfoState.ALL_DONE;
				tAnim.enabled = false;
				// When all quests are done, the arrow is shown at half size and does not animate.
				tAnim.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			}
		}
		updateStateCooldown = 2.0f;
	}

	private enum InfoState {
		/// <summary>
		/// The default value, so the first UpdateState always counts as a state change.
		/// </summary>
		UNSET,
		REWARD_PENDING,
		NEW_QUESTS,
		IN_PROGRESS,
		ALL_DONE
	}
	
	/// <summary>
	/// Tapping the party opens the quest window, except while quests are locked.
	/// </summary>
	private void OnClick() {
		if (!QuestManager.AreQuestsLocked()) {
			WindowManager.OpenWindow(WindowType.QUESTS);
		}
	}

}
