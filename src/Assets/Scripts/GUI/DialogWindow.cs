/*
 * A developer dialog collects custom new-game settings through linked sliders and sends them as a
 * custom new-game event once the player confirms. A singleton window shows queued messages one at
 * a time, in the order they were added, in one of four layouts: slider, password, item or plain
 * text. Each message is a MessageStructure with its own accept and cancel callbacks. Closing a
 * message runs its callback first and then pulls the next queued message, or hides the window if
 * none is left. Static helpers build premium-currency purchase and info dialogs on top of this
 * queue, and keep a LastAction that can be replayed after a shop visit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lets a developer pick hero count, level, rarity, stars, attributes, talent, skill and skin for a
/// new game. Some slider ranges depend on other sliders.
/// </summary>
public class DevNewGameDialog : MonoBehaviour
{
	public ButtonScript okButton;
	public ButtonScript cancelButton;

	public SliderScript heroCountSlider;
	public CatlikeCoding.TextBox.TextBox heroCountLabel;

	public SliderScript heroLevelSlider;
	public CatlikeCoding.TextBox.TextBox heroLevelLabel;

	public SliderScript heroRaritySlider;
	public CatlikeCoding.TextBox.TextBox heroRarityLabel;

	public SliderScript heroStarsSlider;
	public CatlikeCoding.TextBox.TextBox heroStarsLabel;

	public SliderScript heroAttributesSlider;
	public CatlikeCoding.TextBox.TextBox heroAttributesLabel;

	public SliderScript heroTalentSlider;
	public CatlikeCoding.TextBox.TextBox heroTalentLabel;

	public SliderScript heroSkillSlider;
	public CatlikeCoding.TextBox.TextBox heroSkillLabel;

	public SliderScript heroSkinSlider;
	public CatlikeCoding.TextBox.TextBox heroSkinLabel;

	/// <summary>
	/// The slider index selects the name: rarity slider value 2 gives "EPIC", which is later
	/// converted to the Rarity enum.
	/// </summary>
	string[] rarityNames;
	string[] skinNames;

	/// <summary>
	/// The prefab is loaded and instantiated from Resources. Init must run right after
	/// instantiation because the sliders have no delegates until then.
	/// </summary>
	public static void Show ()
	{
		GameObject dialog = (GameObject)Instantiate (Resources.Load<GameObject> ("GUI/Prefabs/DevNewGameDialog"));
		dialog.transform.position = new Vector3 (0, 0, -23.6f);
		dialog.GetComponent<DevNewGameDialog> ().Init ();
	}

	/// <summary>
	/// Order matters here: PrepareSlider calls its delegate immediately. The attributes, talent and
	/// skill sliders must have their OnDecrease set before the level, rarity and stars delegates
	/// call it. rarityNames must also be filled before the rarity slider is prepared.
	/// </summary>
	private void Init ()
	{
		okButton.OnClickMethod = ClickOk;
		cancelButton.OnClickMethod = ClickClose;

		PrepareSlider (heroCountSlider, 0, 24, (SliderScript s) => {heroCountLabel.SetTextWithRender ("Hero Count: " + s.CurrentValue);});
		PrepareSlider (heroAttributesSlider, 0, 200, (SliderScript s) => {heroAttributesLabel.SetTextWithRender ("Attribute Level: " + s.CurrentValue);});
		PrepareSlider (heroTalentSlider, 1, 7, (SliderScript s) => {heroTalentLabel.SetTextWithRender ("Talent Level: " + s.CurrentValue);});
		// Changing the level narrows the dependent sliders. At level 50, attributes range 0–50 and
		// talent ranges 1–Hero.CalcMaxTalentLevel(50). Each keeps its current value as the initial
		// value.
		PrepareSlider (heroLevelSlider, 1, 200, (SliderScript s) => {heroLevelLabel.SetTextWithRender ("Hero Level: " + s.CurrentValue);
			heroAttributesSlider.Prepare (new DialogSliderConfig { minValue = 0, maxValue = s.CurrentValue, initialValue = heroAttributesSlider.CurrentValue });
			// OnDecrease here is the label updater installed by PrepareSlider, so calling it
			// redraws the label with the slider's value after the re-prepare.
			heroAttributesSlider.OnDecrease (heroAttributesSlider);

			heroTalentSlider.Prepare (new DialogSliderConfig { minValue = 1, maxValue = Hero.CalcMaxTalentLevel (s.CurrentValue), initialValue = heroTalentSlider.CurrentValue });
			heroTalentSlider.OnDecrease (heroTalentSlider);
		});

		rarityNames = new string[] {"COMMON", "RARE", "EPIC", "LEGEND"};
		skinNames = new string[] {"NONE", "From Arena"};

		PrepareSlider (heroSkillSlider, 0, 15, (SliderScript s) => {heroSkillLabel.SetTextWithRender ("Skill Level: " + s.CurrentValue);});
		// Recomputes the skill slider's upper bound from the current rarity name and star count,
		// plus one. It is shared by the rarity and stars sliders.
		SimpleDelegate refreshSkillLevel = () =>
		{
			heroSkillSlider.Prepare (new DialogSliderConfig { minValue = 0, 
				maxValue = Hero.FindMaxSkillLevelForHero(SpecialMath.ToEnum<Rarity>(rarityNames[heroRaritySlider.CurrentValue]), heroStarsSlider.CurrentValue) + 1,
				initialValue = heroSkillSlider.CurrentValue});
			heroSkillSlider.OnDecrease (heroSkillSlider);
		};

		PrepareSlider (heroRaritySlider, 0, 3, (SliderScript s) => {heroRarityLabel.SetTextWithRender ("Hero Rarity: " + rarityNames[s.CurrentValue]); refreshSkillLevel();});
		PrepareSlider (heroStarsSlider, 0, 3, (SliderScript s) => {heroStarsLabel.SetTextWithRender ("Hero Stars: " + s.CurrentValue); refreshSkillLevel();});

		// After rarity and stars have run refreshSkillLevel, the skill slider is set to 15 and its
		// label is redrawn.
		heroSkillSlider.CurrentValue = 15;
		heroSkillSlider.OnDecrease (heroSkillSlider);

		PrepareSlider (heroSkinSlider, 0, 1, (SliderScript s) => {heroSkinLabel.SetTextWithRender ("Apply Skins: " + skinNames[s.CurrentValue]);});
	}

	/// <summary>
	/// Every slider starts at its maximum. The same delegate handles both directions, and it is
	/// called once so the label shows the initial value.
	/// </summary>
	private void PrepareSlider (SliderScript slider, int min, int max, SliderDelegate del)
	{
		slider.Prepare (new DialogSliderConfig { minValue = min, maxValue = max, initialValue = max });
		slider.OnIncrease = slider.OnDecrease = del;
		del (slider);
	}

	private void ClickClose ()
	{
		GameObject.Destroy (gameObject);
	}

	/// <summary>
	/// Nothing happens until the player accepts the confirmation; the cancel button is visible. On
	/// accept, this dialog is destroyed before the new-game events are requested.
	/// </summary>
	private void ClickOk ()
	{
		DialogWindow.AddMessage (
			"Skasowanie save", "Zrobić New Game tymi ustawieniami?",
			delegate
		{
			ClickClose ();

			QuestGiverScript.spawnQuestGiverInstantly = false;
			Main.CurrView = ViewType.Normal;
			GS_Events.RequestEvent (GS_Events.DevInvadeReset, false);
			// Rarity is sent as its name string; all other settings are sent as raw slider
			// integers.
			GS_Events.RequestEvent (GS_Events.NewGameExtra, "CUSTOM", new Dictionary<string, object>
				{
					{ "COUNT", heroCountSlider.CurrentValue},
					{ "LEVEL", heroLevelSlider.CurrentValue},
					{ "RARITY", rarityNames[heroRaritySlider.CurrentValue]},
					{ "STARS", heroStarsSlider.CurrentValue},
					{ "ATTRIBUTES", heroAttributesSlider.CurrentValue},
					{ "TALENT", heroTalentSlider.CurrentValue},
					{ "SKILL", heroSkillSlider.CurrentValue},
					{ "SKIN", heroSkinSlider.CurrentValue}
				});
			SpecialOffersManager.ResetOffers ();
		}, true);
	}
}
/// <summary>
/// All static members reach the scene object through instance, so Awake must have run before any of
/// them is called.
/// </summary>
public class DialogWindow : GenericWindow, IAutoUpdatable {

    /// <summary>
    /// Set once by Awake. The guard in Awake keeps a second call from reinitialising the queue.
    /// </summary>
    private static DialogWindow instance;
    /// <summary>
    /// A FIFO queue: messages are added at the end and taken from index 0.
    /// </summary>
    private List<MessageStructure> messages;
    public TextBoxWidthScript title;
    public ButtonScript[] accept;
    public ButtonScript[] cancel;
    public ButtonScript[] misc;
    public GameObject buttonsNormalOk;
    public GameObject buttonsNormalCancelable;
    public GameObject buttonsSliderOk;
    public GameObject buttonsSliderCancelable;
    public GameObject bodyNormal;
    public GameObject bodySlider;
    public GameObject bodyItem;
    public GameObject bodyPassword;
    public CatlikeCoding.TextBox.TextBox bodyTextNormal;
    public CatlikeCoding.TextBox.TextBox bodyTextSlider;
    public CatlikeCoding.TextBox.TextBox bodyTextItem;
    public CatlikeCoding.TextBox.TextBox bodyTextPassword;
    public CatlikeCoding.TextBox.TextBox passwordPreviewText;
    public EasingComponent wrongPasswordAnimation;
    public InputFieldScript passwordInput;
    public SliderScript slider;
    public TextBoxWidthScript miscLabelOk;
    public TextBoxWidthScript miscLabelCancelable;
    public ReplacePlaceholderScript replacePlaceholderScript;
    /// <summary>
    /// Null whenever no message is on screen. Button handlers and OnTapBackButton read it without a
    /// null check, so they rely on a message being shown.
    /// </summary>
    private MessageStructure currentMessage;
    /// <summary>
    /// Holds the slider value picked by the user, by dragging or by keyboard entry. It remains
    /// readable after the dialog closes.
    /// </summary>
    private int lastKnownSliderValue;
    private bool awaken;
    private TouchScreenKeyboard currentKeyboard;
    /// <summary>
    /// Created lazily on the first item dialog and then reused for later item dialogs.
    /// </summary>
    private BottleButtonScript itemIcon;

    #region general

    public static bool ShowingMessage {
        get {
            if (instance.currentMessage != null) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Can be called explicitly as well as by Unity. The awaken flag makes repeat calls no-ops.
    /// Each accept, cancel and misc button is wired to the shared handlers before the window hides
    /// itself.
    /// </summary>
    public void Awake ()
    {
        if (awaken) return;

        awaken = true;
        instance = this;

        messages = new List<MessageStructure> ();
        currentMessage = null;

        foreach (ButtonScript script in accept) {
            script.OnClickMethod = OnClickAccept;
        }
        foreach (ButtonScript script in cancel) {
            script.OnClickMethod = OnClickCancel;
        }
        foreach (ButtonScript script in misc) {
            script.OnClickMethod = OnClickMisc;
        }

        // Registration keeps AutoUpdate running while the GameObject is inactive. That is how
        // queued messages get displayed.
        AutoUpdater.Register (this);
        gameObject.SetActive (false);
    }

    /// <summary>
    /// A wrong password plays the shake animation and leaves the dialog open without calling
    /// onAccept. The check is an exact string comparison.
    /// </summary>
    private void OnClickAccept ()
    {
        if (currentMessage.dialogPasswordConfig != null && currentMessage.dialogPasswordConfig.requiredPassword != passwordInput.Text) {
            wrongPasswordAnimation.ResetAndPlay ();
            SoundManager.PlaySound (SoundName.DIALOG_CANCEL);
            return;
        }
        // onAccept runs while currentMessage is still set. A message that the callback queues is
        // therefore shown right away by GetNewIfPossible below.
        if (currentMessage.onAccept != null) {
            currentMessage.onAccept ();
        }
        currentMessage = null;
        if (!GetNewIfPossible ()) {
            gameObject.SetActive (false);
        }
        SoundManager.PlaySound (SoundName.DIALOG_CONFIRM);
    }

    private void OnClickCancel ()
    {
        if (currentMessage.onCancel != null) {
            currentMessage.onCancel ();
        }
        currentMessage = null;
        if (!GetNewIfPossible ()) {
            gameObject.SetActive (false);
        }
        SoundManager.PlaySound (SoundName.DIALOG_CANCEL);
    }

    /// <summary>
    /// Only slider dialogs react. A number pad opens with the last value, and its placeholder text
    /// shows the range, for example "1-10". The typed result is handled in AutoUpdate.
    /// </summary>
    private void OnClickMisc ()
    {
        if (currentMessage.dialogSliderConfig != null) {
            currentKeyboard = TouchScreenKeyboard.Open (lastKnownSliderValue.ToString (), TouchScreenKeyboardType.NumberPad, false, false, false, false, currentMessage.dialogSliderConfig.minValue + "-" + currentMessage.dialogSliderConfig.maxValue);
        }
    }

    /// <summary>
    /// Only queues the message and returns its ID; it appears later, in AutoUpdate or after the
    /// current message closes. The cancel button is hidden by default.
    /// </summary>
    public static ulong AddMessage (string title, string msg, SimpleDelegate onAccept = null, bool isCancelVisible = false, SimpleDelegate onCancel = null, DialogSliderConfig dialogSliderConfig = null, Bottle? bottle = null)
    {
        MessageStructure messageStructure = new MessageStructure (title, msg, onAccept, onCancel, isCancelVisible, dialogSliderConfig, bottle);
        instance.messages.Add (messageStructure);
        return messageStructure.MessageID;
    }

    /// <summary>
    /// The password constructor always makes the cancel button visible.
    /// </summary>
    public static ulong AddPasswordProtectedMessage (string title, string msg, DialogPasswordConfig passwordSliderConfig, SimpleDelegate onAccept = null, SimpleDelegate onCancel = null)
    {
        MessageStructure messageStructure = new MessageStructure (title, msg, onAccept, onCancel, passwordSliderConfig);
        instance.messages.Add (messageStructure);
        return messageStructure.MessageID;
    }

    public static ulong AddTranslatedMessage (
        string titleKey, string messageKey, SimpleDelegate onAccept = null, bool isCancelVisible = false, 
	SimpleDelegate onCancel = null, DialogSliderConfig dialogSliderConfig = null, Bottle? bottle = null)
    {
        return AddMessage (Translate.Simple(titleKey), Translate.Simple(messageKey), onAccept, isCancelVisible, onCancel, dialogSliderConfig, bottle);
    }

    /// <summary>
    /// Empties the queue and shows this message at once, moved forward to z -4.97. A message
    /// already on screen is replaced without its callbacks being run. Accepting restores the
    /// position before calling onAccept.
    /// </summary>
    public static ulong DisplayVersionErrorMessage (SimpleDelegate onAccept)
    {
        ClearAllMessages ();
        instance.gameObject.transform.localPosition = new Vector3(0, 0, -4.97f);
        MessageStructure messageStructure = new MessageStructure (Translate.Simple("Dialog.MaintenanceTitle"), Translate.Multiline("Dialog.MaintenanceBody", "\n"), 
			delegate {
				instance.gameObject.transform.localPosition = StaticDefinition.Vector3Zero;
				onAccept();
		}, null, false, null, null);
        instance.messages.Add (messageStructure);
        instance.GetNewIfPossible ();
        return messageStructure.MessageID;
    }

    /// <summary>
    /// Lets a caller holding an ID from AddMessage check whether that message is the one on screen.
    /// </summary>
    public static bool IsCurrent (ulong messageID)
    {
        if (instance.currentMessage != null && instance.currentMessage.MessageID == messageID) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the body text box by the same priority as GetNewIfPossible: slider, then password,
    /// then item, then normal. The text is also stored in currentMessage.body. A null msg changes
    /// nothing.
    /// </summary>
    public static void ModifyCurrentBody (string msg)
    {
        if (instance.currentMessage == null) {
            return;
        }
        if (msg != null) {
            if (instance.currentMessage.dialogSliderConfig != null) {
                instance.bodyTextSlider.SetText (instance.currentMessage.body = msg);
                instance.bodyTextSlider.RenderText ();
            } else if (instance.currentMessage.dialogPasswordConfig != null) {
                instance.bodyTextPassword.SetText (instance.currentMessage.body = msg);
                instance.bodyTextPassword.RenderText ();
            } else if (instance.currentMessage.bottle.HasValue) {
                instance.bodyTextItem.SetText (instance.currentMessage.body = msg);
                instance.bodyTextItem.RenderText ();
            } else {
                instance.bodyTextNormal.SetText (instance.currentMessage.body = msg);
                instance.bodyTextNormal.RenderText ();
            }
        }
    }

    public static void ModifyCurrentTitle (string title)
    {
        if (instance.currentMessage == null) {
            return;
        }
        if (title != null) {
            instance.title.SetText (instance.currentMessage.title = title);
        }
    }

    #endregion

    #region AutoUpdate

    /// <summary>
    /// Runs every update, even while the window is hidden. When the window is inactive it tries to
    /// show the next queued message, then it checks any open number-pad keyboard.
    /// </summary>
    public void AutoUpdate ()
    {
        if (!gameObject.activeSelf) {
            GetNewIfPossible ();
        }
        if (currentKeyboard != null) {
            if (currentKeyboard.wasCanceled) {
                currentKeyboard = null;
            } else if (currentKeyboard.done) {
                // Text that cannot be parsed becomes 0, which is then range-checked like any other
                // value.
                int sliderNewValue = SpecialMath.TryToInt (currentKeyboard.text, 0);
                // The range is inclusive. With range 1–10, an entry of 25, or "abc" read as 0,
                // queues an error message and cancels the slider dialog; the error then appears at
                // once through OnClickCancel.
                if (currentMessage.dialogSliderConfig.minValue > sliderNewValue || currentMessage.dialogSliderConfig.maxValue < sliderNewValue) {
                    AddMessage (Translate.Simple("DialogWindow.SliderValueError.Title"), Translate.WithParams ("DialogWindow.SliderValueError.Body", sliderNewValue, currentMessage.dialogSliderConfig.minValue, currentMessage.dialogSliderConfig.maxValue));
                    OnClickCancel ();
                } else {
                    slider.CurrentValue = sliderNewValue;
                    // The value is read back from the slider so the stored value matches what the
                    // slider accepted.
                    lastKnownSliderValue = slider.CurrentValue;
                }
                currentKeyboard = null;
            }
        }
    }

    /// <summary>
    /// Returns false when the queue is empty and changes nothing. Otherwise it dequeues the front
    /// message, shows the window, and hides all four button groups before enabling exactly one that
    /// fits the layout.
    /// </summary>
    private bool GetNewIfPossible ()
    {
        if (messages.Count > 0) {
            currentMessage = messages [0];
            messages.RemoveAt (0);
            title.SetText (currentMessage.title);
            ModifyCurrentBody (currentMessage.body);
            gameObject.SetActive (true);

            buttonsNormalCancelable.SetActive (false);
            buttonsSliderCancelable.SetActive (false);
            buttonsNormalOk.SetActive (false);
            buttonsSliderOk.SetActive (false);

            if (currentMessage.dialogSliderConfig != null) {
                bodyNormal.SetActive (false);
                bodySlider.SetActive (true);
                bodyItem.SetActive (false);
                bodyPassword.SetActive (false);

                if (currentMessage.isCancelVisible) {
                    buttonsSliderCancelable.SetActive (true);
                    miscLabelCancelable.SetText (Translate.Simple("SliderDialog.MiscButton"));
                } else {
                    buttonsSliderOk.SetActive (true);
                    miscLabelOk.SetText (Translate.Simple("SliderDialog.MiscButton"));
                }

                slider.OnDecrease = OnSliderChange;
                slider.OnIncrease = OnSliderChange;
                slider.Prepare (currentMessage.dialogSliderConfig);
                // Starts from the config's initial value so that accepting without touching the
                // slider still reports a value.
                lastKnownSliderValue = currentMessage.dialogSliderConfig.initialValue;
                slider.gameObject.SetActive (true);
            } else if (currentMessage.dialogPasswordConfig != null) {
                bodyNormal.SetActive (false);
                bodySlider.SetActive (false);
                bodyItem.SetActive (false);
                bodyPassword.SetActive (true);

                if (currentMessage.isCancelVisible) {
                    buttonsNormalCancelable.SetActive (true);
                } else {
                    buttonsNormalOk.SetActive (true);
                }

                slider.OnDecrease = null;
                slider.OnIncrease = null;
                slider.gameObject.SetActive (false);

                // The preview shows the required password in gray and also fills the input
                // placeholder. Otherwise both are cleared. The input text is always reset.
                if (currentMessage.dialogPasswordConfig.displayRequiredPassword) {
                    passwordPreviewText.SetText ("<gray>" + currentMessage.dialogPasswordConfig.requiredPassword);
                    passwordPreviewText.RenderText ();
                    passwordPreviewText.gameObject.SetActive (true);
                    passwordInput.placeholder = currentMessage.dialogPasswordConfig.requiredPassword;
                } else {
                    passwordPreviewText.gameObject.SetActive (false);
                    passwordInput.placeholder = string.Empty;
                }
                passwordInput.keyboardType = currentMessage.dialogPasswordConfig.keyboardType;
                passwordInput.characterLimit = currentMessage.dialogPasswordConfig.maxInputLength;
                passwordInput.Text = string.Empty;
            } else {
                if (currentMessage.bottle.HasValue) {
                    bodyNormal.SetActive (false);
                    bodyItem.SetActive (true);
                    // The first item dialog builds the icon from the placeholder. Its background
                    // sprite, stack text and collider are turned off so it only displays the
                    // bottle.
                    if (itemIcon == null) {
                        BottleButtonReferenceScript bottleButtonReferenceScript = replacePlaceholderScript.ManualExecution<BottleButtonReferenceScript> ();
                        bottleButtonReferenceScript.GetComponent<SpriteRenderer> ().enabled = false;
                        itemIcon = bottleButtonReferenceScript.childScript;
                        itemIcon.stackText.gameObject.SetActive (false);
                        itemIcon.SetColliderEnable (false);
                    }
                    itemIcon.SetBottle (currentMessage.bottle.Value, 0);
                    itemIcon.nameBG.gameObject.SetActive (false);
                } else {
                    bodyNormal.SetActive (true);
                    bodyItem.SetActive (false);
                }
                bodySlider.SetActive (false);
                bodyPassword.SetActive (false);

                if (currentMessage.isCancelVisible) {
                    buttonsNormalCancelable.SetActive (true);
                } else {
                    buttonsNormalOk.SetActive (true);
                }

                slider.OnDecrease = null;
                slider.OnIncrease = null;
                slider.gameObject.SetActive (false);
            }
            return true;
        }
        return false;
    }

    private void OnSliderChange (SliderScript slider)
    {
        lastKnownSliderValue = slider.CurrentValue;
    }

    #endregion

    #region powerups

    /// <summary>
    /// Stays at the last value until the next slider dialog resets it from its initial value.
    /// </summary>
    public static int GetLastKnownSliderValue {
        get {
            return instance.lastKnownSliderValue;
        }
    }

    private static SimpleDelegate lastAction;

    /// <summary>
    /// Setting the action also snapshots the window stack, so DoLastAction can run the action and
    /// then restore those windows.
    /// </summary>
    public static SimpleDelegate LastAction {
        get {
            return lastAction;
        }
        set {
            lastAction = value;
            WindowManager.SnapshotStack();
        }
    }

    public static SimpleDelegate LastActionKnowledge { get; set;}

    public static SimpleDelegate LastActionTrophies { get; set;}

    /// <summary>
    /// Runs the stored action, clears it through the field so no new snapshot is taken, and then
    /// restores the window snapshot.
    /// </summary>
    public static void DoLastAction ()
    {
        if (LastAction != null) {
            LastAction ();
            lastAction = null;
            WindowManager.RestoreSnapshot();
        }
    }
    
    /// <summary>
    /// Drops both the action and its window snapshot without running anything.
    /// </summary>
    public static void ClearLastAction()
    {
        lastAction = null;
        WindowManager.ClearSnapshot();
    }

    #endregion

    /// <summary>
    /// Back acts as cancel when a cancel button is visible, and as accept otherwise. It skips the
    /// password check, then advances the queue like the buttons do.
    /// </summary>
    public static void OnTapBackButton ()
    {
        if (instance.currentMessage.isCancelVisible) {
            if (instance.currentMessage.onCancel != null) {
                instance.currentMessage.onCancel ();
            }
        } else {
            if (instance.currentMessage.onAccept != null) {
                instance.currentMessage.onAccept ();
            }
        }
        instance.currentMessage = null;
        if (!instance.GetNewIfPossible ()) {
            instance.gameObject.SetActive (false);
        }

        AutoUpdater.Register (instance);
    }

    public static void UsePremiumToBuyDialog(int cost, int availableResources, int resourcesDiff, bool primary, SimpleDelegate action)
    {
        UsePremiumToBuyDialog(cost, availableResources, resourcesDiff, primary, action, null);
    }

    /// <summary>
    /// With too little premium, this goes to the buy-premium dialog. By default it retries this
    /// same call after the shop visit. With enough premium, a confirmation is queued.
    /// </summary>
    public static void UsePremiumToBuyDialog(int cost, int availableResources, int resourcesDiff, bool primary, SimpleDelegate action, SimpleDelegate lastActionToSet)
    {
        if (GameData.Premium < cost)
        {
			UsePremiumBuyDialog(cost, lastActionToSet == null ? 
				delegate{UsePremiumToBuyDialog(cost, availableResources ,resourcesDiff, primary, action);} : lastActionToSet);
        }
        else
        {
			// The body names the missing amount with the primary (P) or secondary (S) symbol, and
			// the premium cost.
			AddMessage(Translate.Simple("Dialog.SpendPremiumTitle"), string.Format(Translate.Simple("Dialog.NotEnoughResources"), SpecialMath.FormatNumber(resourcesDiff) + " " + (primary ? "<symbols>P</>" : "<symbols>S</>"), SpecialMath.FormatNumber(cost)), delegate
			{
			    // Premium is charged first. Only if that succeeds are availableResources spent and
			    // the action run; otherwise the message under the HackedPremium keys is shown.
			    if (GameData.SpendPremium(cost))
			    {
			        if (primary)
			        {
			            GameData.SpendPrimary(availableResources);
			        }
			        else
			        {
			            GameData.SpendSecondary(availableResources);    
			        }
			        action();    
			    }
			    else
			    {
						AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody", "\n"));
			    }
			}, true);
        }
    }

	/// <summary>
	/// Example: cost 50 with 30 premium shows 20 lacking. Accepting stores the retry action, which
	/// snapshots the windows, and opens the shop.
	/// </summary>
	public static void UsePremiumBuyDialog(int cost, SimpleDelegate lastActionToSet)
	{
		int lackingPremium = cost - GameData.Premium;
		AddMessage (Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline ("Dialog.NoPremiumBody", SpecialMath.FormatNumber (lackingPremium)), 
				    delegate {
						LastAction = lastActionToSet;
						WindowManager.OpenShopAtPremium ();
				    },
					true);
	}

    public static void UsePremiumToBuyDialogWithoutShop(int cost, int availableResources, bool primary, SimpleDelegate action)
    {
        if (GameData.Premium < cost)
        {
			// Title and body both use the NoPremiumTitle key. The accept handler is empty, so the
			// dialog only informs.
			AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.Simple("Dialog.NoPremiumTitle"), delegate
			{
			    
			});
        }
        else
        {
			AddMessage(Translate.Simple("Dialog.SpendPremiumTitle"), Translate.VarMultiline("Dialog.SpendPremiumBody", SpecialIcons.GetPremium(cost)), delegate
			{
			    if (GameData.SpendPremium(cost))
			    {
			        if (primary)
			        {
			            GameData.SpendPrimary(availableResources);
			        }
			        else
			        {
			            GameData.SpendSecondary(availableResources);    
			        }
			        action();    
			    }
			    else
			    {
						AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody", "\n"));
			    }
			}, true);
        }

    }

    /// <summary>
    /// Placeholders are replaced by position. With keys ["damage", "duration"], "{0}" gets the
    /// damage value and "{1}" gets the duration value. Other braces stay untouched.
    /// </summary>
    public static void ShowTalentInfo(Talent talent)
    {
        string infoBodyRaw = talent.GetTranslatedDescription("main");

        int backRefIndex = 0;
        foreach (string backRefKey in talent.GetKeys()) {
            infoBodyRaw = infoBodyRaw.Replace("{" + backRefIndex + "}", talent.GetVisualisedValue(backRefKey));
            backRefIndex++;
        }
        AddMessage(talent.GetTranslatedName(), infoBodyRaw);
    }

    public static void ShowSkillInfo(Skill skill)
    {
        AddMessage(skill.GetTranslatedName(), skill.ProcessTranslation());
    }

    /// <summary>
    /// Hides the window and drops queued messages without running their callbacks. currentMessage
    /// is left as it is.
    /// </summary>
    public static void ClearAllMessages ()
    {
        instance.messages.Clear();
        instance.gameObject.SetActive (false);
    }

}

/// <summary>
/// One queued dialog. The layout comes from which optional part is set: slider config, then
/// password config, then bottle.
/// </summary>
class MessageStructure {
    /// <summary>
    /// Starts at 1 and increases with every construction, Clone included, so IDs are unique while
    /// the counter does not wrap.
    /// </summary>
    private static ulong messageIDCounter = 1;
    private ulong messageID;
    public ulong MessageID {
        get{ return messageID; }
    }

    public string title;
    public string body;
    public SimpleDelegate onAccept;
    public SimpleDelegate onCancel;
    public bool isCancelVisible;
    public DialogSliderConfig dialogSliderConfig;
    public DialogPasswordConfig dialogPasswordConfig;
    public Bottle? bottle;

    public MessageStructure (string title, string body, SimpleDelegate onAccept, SimpleDelegate onCancel, bool isCancelVisible, DialogSliderConfig dialogSliderConfig, Bottle? bottle)
    {
        messageID = messageIDCounter++;
        this.title = title;
        this.body = body;
        this.onAccept = onAccept;
        this.onCancel = onCancel;
        this.isCancelVisible = isCancelVisible;
        this.dialogSliderConfig = dialogSliderConfig;
        this.bottle = bottle;
    }

    /// <summary>
    /// Password dialogs always show cancel, and never carry a slider config or bottle.
    /// </summary>
    public MessageStructure (string title, string body, SimpleDelegate onAccept, SimpleDelegate onCancel, DialogPasswordConfig dialogPasswordConfig)
    {
        messageID = messageIDCounter++;
        this.title = title;
        this.body = body;
        this.onAccept = onAccept;
        this.onCancel = onCancel;
        this.isCancelVisible = true;
        this.dialogPasswordConfig = dialogPasswordConfig;
        this.bottle = null;
    }

    /// <summary>
    /// A clone gets a new ID. A password config takes precedence over the slider config and bottle.
    /// </summary>
    public MessageStructure Clone()
    {
        if (dialogPasswordConfig != null)
        {
            return new MessageStructure(title, body, onAccept, onCancel, dialogPasswordConfig);
        }
        return new MessageStructure(title, body, onAccept, onCancel, isCancelVisible, dialogSliderConfig, bottle);
    }
}

/// <summary>
/// Bounds are inclusive, as checked for keyboard input in AutoUpdate.
/// </summary>
public class DialogSliderConfig {
    public int minValue;
    public int maxValue;
    public int initialValue;
}

/// <summary>
/// requiredPassword must match the input exactly. maxInputLength becomes the input's character
/// limit.
/// </summary>
public class DialogPasswordConfig {
    public string requiredPassword;
    public bool displayRequiredPassword;
    public int maxInputLength;
    public TouchScreenKeyboardType keyboardType;
}
