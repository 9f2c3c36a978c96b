/*
 * Shows one running quest as a list row. Init sets clip bounds on the labels, puts a hero
 * miniature where the placeholder was and wires up three buttons. After that, Update refreshes the
 * remaining time and the premium cost about once per second. The cancel, finish and info handlers
 * each check isClickAllowed first and then act on the activeQuest and parentWindow that Init
 * stored, so Init must run before the first Update or click. Cancelling or finishing removes the
 * quest from QuestManager's active list and asks the parent window to rebuild its entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CatlikeCoding.TextBox;

public class ActiveQuestEntryScript : MonoBehaviour
{
    public TextBox questTimeLabel;
    public TextBoxWidthScript questNameLabel;
    public TextBoxWidthScript premiumCostLabel;
    public ButtonScript cancelButton;
    public ButtonScript infoButton;
    public ButtonScript premiumButton;

    public GameObject heroPlaceholder;

    private QuestManager.ActiveQuest activeQuest;

    private float refreshTimer;

    private QuestStatusWindow parentWindow;

    private bool isClickAllowed = true;

    private GameObject infoObject;

    public AvatarMiniatureScript amScript { get; private set; }

    /// <summary>
    /// shaderTop and shaderDown are the vertical clip bounds. They are written into each label's
    /// "clipy" material properties and into the miniature. The premium cost label also gets them
    /// under "symbolsY", so its icons are clipped the same way as its text.
    /// </summary>
    public void Init(QuestManager.ActiveQuest activeQuest, QuestStatusWindow parentWindow, float shaderTop, float shaderDown)
    {
        SpecialMath.SetPropertyToTextBox(questTimeLabel, "clipy", "_CLIP_TOP", shaderTop);
        SpecialMath.SetPropertyToTextBox(questTimeLabel, "clipy", "_CLIP_DOWN", shaderDown);

        SpecialMath.SetPropertyToTextBox(questNameLabel.TextBox, "clipy", "_CLIP_TOP", shaderTop);
        SpecialMath.SetPropertyToTextBox(questNameLabel.TextBox, "clipy", "_CLIP_DOWN", shaderDown);

        SpecialMath.SetPropertyToTextBox(premiumCostLabel.TextBox, "clipy", "_CLIP_TOP", shaderTop);
        SpecialMath.SetPropertyToTextBox(premiumCostLabel.TextBox, "clipy", "_CLIP_DOWN", shaderDown);
        SpecialMath.SetPropertyToTextBox(premiumCostLabel.TextBox, "symbolsY", "_CLIP_TOP", shaderTop);
        SpecialMath.SetPropertyToTextBox(premiumCostLabel.TextBox, "symbolsY", "_CLIP_DOWN", shaderDown);

        this.activeQuest = activeQuest;
        this.parentWindow = parentWindow;

        // The hero supplies the miniature's type, rarity, stars, level and skin.
        Hero hero = HeroManager.DictionaryOfHeroes[activeQuest.HeroID];

        questNameLabel.SetText("<clipY>" + Translate.Simple(activeQuest.QuestName + ".Name"));

        cancelButton.OnClickMethod = OnClickCancel;
        premiumButton.OnClickMethod = OnClickFinish;
        infoButton.OnClickMethod = OnClickInfo;

        // The miniature is instantiated from a prefab, scaled to the placeholder's x scale and
        // given the placeholder's parent and local position, so it takes the placeholder's place
        // in the layout.
        GameObject character = Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature");

        GameObject clone = UnityEngine.Object.Instantiate(character) as GameObject;
        amScript = clone.GetComponent<AvatarMiniatureScript>();
        amScript.SetMaterials(
            ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y),
            "clipY");
        amScript.SetAvatar(hero.HeroType, hero.Rarity, hero.Stars);
        amScript.SetLevel(hero.Level);
        amScript.SetScale(heroPlaceholder.transform.localScale.x);
        amScript.Disable();
        amScript.SetShaderPropertiesY(shaderTop, shaderDown);

        amScript.transform.parent = heroPlaceholder.transform.parent;
        amScript.transform.localPosition = heroPlaceholder.transform.localPosition;


        amScript.SetMaterialSkin(hero.SkinMetaData, AutoClip.Y);

        // The placeholder is removed once the miniature has taken over its position and scale.
        Destroy(heroPlaceholder);
    }

    void Update()
    {
        // refreshTimer starts at 0, so the first Update fills the labels at once. After that the
        // labels refresh once per second of CoreScript.DynamicDelta time.
        refreshTimer -= CoreScript.DynamicDelta;

        if (refreshTimer <= 0)
        {
            refreshTimer = 1.0f;
            if (activeQuest.TimeRemaining > 0)
            {
                // Mathf.CeilToInt rounds up, so 12.3 seconds left is shown as 13 and a fraction of
                // a second still shows as 1 until TimeRemaining reaches 0.
                questTimeLabel.SetText("<clipY>" + SpecialMath.Format(Mathf.CeilToInt(activeQuest.TimeRemaining)));
                questTimeLabel.RenderText();
                // The displayed price is recomputed every refresh from the current remaining time.
                // OnClickFinish computes it again at click time.
                premiumCostLabel.SetText(SpecialIcons.GetPremiumY(GameData.TimeExchange(activeQuest.TimeRemaining)));
            }
            else
            {
                // Once time is up the labels switch to the done and collect texts, and the finish
                // button collects instead of buying.
                questTimeLabel.SetText("<clipY>" + Translate.Simple("QuestWindow.Done"));
                questTimeLabel.RenderText();
                premiumCostLabel.SetText("<clipY>" + Translate.Simple("QuestWindow.Collect"));
            }
        }
    }

    /// <summary>
    /// This property is write-only. Blocking clicks also turns off each button's press downscale,
    /// so a blocked button gives no press feedback.
    /// </summary>
    public bool SetClickAllowed
    {
        set
        {
            isClickAllowed = value;
            //pause buttons so daily reward tut is more intuitive
            cancelButton.IsDownscaleAllowed = value;
            infoButton.IsDownscaleAllowed = value;
            premiumButton.IsDownscaleAllowed = value;
        }
    }

    private void OnClickCancel()
    {
        if (!isClickAllowed)
            return;

        // The quest is removed only inside the confirmation callback. It is marked collected,
        // taken off the active list and the rows are rebuilt, and then QuestCancel is sent with
        // the quest.
        DialogWindow.AddTranslatedMessage("QuestWindow.CancelTitle", "QuestWindow.CancelBody", () =>
        {
            activeQuest.IsCollected = true;
            QuestManager.GetActiveQuests.Remove(activeQuest);

            parentWindow.ResetEntries();

            GS_Events.RequestEvent(GS_Events.QuestCancel, activeQuest);
        });
    }

    /// <summary>
    /// Finishing has three paths. If the reward bottles need more free slots than exist, a slot
    /// purchase is offered with OnClickFinish itself as the callback. If time remains, the quest is
    /// bought with premium currency after confirmation. Otherwise it is collected at once.
    /// </summary>
    private void OnClickFinish()
    {
        if (!isClickAllowed)
            return;
		
		QuestManager.QuestMetadata questMetaData = QuestManager.GetQuestMetadata (activeQuest.QuestName);
		// CountMissingSlots receives the bottle type of every reward bottle of this quest.
		int missingBottleSlotsCount = BottleManager.CountMissingSlots (questMetaData.RewardBottles.Select(b => b.Enum));
		if (missingBottleSlotsCount > 0)
		{
			BottleManager.BuySlot (OnClickFinish, missingBottleSlotsCount, WindowType.QUEST_DETAILS);
			return;
		}
		
        if (activeQuest.TimeRemaining > 0)
        {
            // The cost is fixed at click time, and the confirmation dialog shows this value.
            int premiumCost = GameData.TimeExchange(activeQuest.TimeRemaining);

            SimpleDelegate buyAction = () =>
            {
                DialogWindow.AddMessage(
                    Translate.Simple("QuestWindow.InstantTitle"),
                    Translate.WithParams("QuestWindow.InstantBody", SpecialIcons.GetPremium(premiumCost)),
                    () => {
                        activeQuest.IsCollected = true;
                        QuestManager.GetActiveQuests.Remove(activeQuest);

                        parentWindow.ResetEntries();

                        // The event carries GameData.Premium as read when the player confirms.
                        GS_Events.RequestEvent(GS_Events.QuestInstant, activeQuest, GameData.Premium);

                        parentWindow.ShowRewardWindow(activeQuest);
                    }
                );
            };

            // If the player has too little premium, the window stack is saved and the premium
            // purchase dialog is shown. Its callback restores the stack, reopens the quest status
            // window and then runs the same buyAction confirmation.
            if (premiumCost > GameData.Premium)
            {
                WindowManager.SnapshotStack();
                DialogWindow.UsePremiumBuyDialog(premiumCost, () => 
                {
                    WindowManager.RestoreSnapshot();
                    WindowManager.OpenWindow(WindowType.QUEST_STATUS);
					buyAction();
                });
            }
            else
            {
                buyAction();
            }
        }
        else
        {
			// With no time left the quest is collected straight away without a dialog. It goes
			// through the same removal and rebuild as the other paths but sends the QuestCollect
			// event.
			activeQuest.IsCollected = true;
			QuestManager.GetActiveQuests.Remove(activeQuest);

			parentWindow.ResetEntries();

			GS_Events.RequestEvent(GS_Events.QuestCollect, activeQuest);
            
			parentWindow.ShowRewardWindow(activeQuest);
        }
    }

    private void OnClickInfo()
    {
        if (!isClickAllowed)
            return;

        parentWindow.ShowInfoWindow(activeQuest);
    }
}
