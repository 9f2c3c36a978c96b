/*
 * Shows the player's mail and bonus-event messages as a scrolling, filterable list of panels.
 * OnWindowManagerStart must run first, because it creates the scroll manager, the panel list, the
 * prefabs and the per-category counters that every other method uses. BeforeWindowIsShown and
 * every Update call RefreshGUI, which acts only when MailManager's refresh ID has changed. When it
 * acts, it adds panels for new mail and events, removes expired ones, sorts the list newest first
 * and hands off to RepositionAndFilterMessages for layout and scroll limits. The filter buttons
 * set selectedCategory and lay the list out again. Update also moves the container with the scroll
 * value and passes click permission on to the panels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MailboxWindow : GenericWindow
{
    public GameObject scrollableContainer;
    public GameObject shaderClippingArea;

    /// <summary>
    /// Vertical gap added below each visible panel's height when RepositionAndFilterMessages stacks
    /// the panels.
    /// </summary>
    private const float SPACING = 0.21f;

    public TextBoxWidthScript noMailLabel;

    //Filters
    public ButtonScript filterAllBtn;
    public ButtonScript filterCombatBtn;
    public ButtonScript filterVillageBtn;
    public ButtonScript filterGuildBtn;
    public ButtonScript filterEventBtn;
    public TextBoxWidthScript filterAllLabel;
    public TextBoxWidthScript filterCombatLabel;
    public TextBoxWidthScript filterVillageLabel;
    public TextBoxWidthScript filterGuildLabel;
    public TextBoxWidthScript filterEventLabel;
    public GameObject filterAllGlow;
    public GameObject filterCombatGlow;
    public GameObject filterVillageGlow;
    public GameObject filterGuildGlow;
    public GameObject filterEventGlow;

    public ButtonScript deleteAllButton;
    public CatlikeCoding.TextBox.TextBox deleteAllMails;

    /// <summary>
    /// Last MailManager.GUIRefreshID that RefreshGUI handled; RefreshGUI does nothing while the two
    /// values are equal.
    /// </summary>
    private long lastRefreshID = 0;

    /// <summary>
    /// Panels built so far, re-sorted newest first after each change; panels outside the selected
    /// category stay in the list with an inactive GameObject.
    /// </summary>
    private List<MailMessageScript> mailMessages;
    private GameObject mailMessagePrefab;
    private GameObject eventMessagePrefab;

    private ScrollingManagerY scrollManagerY;
    private MailManager.MailCategory selectedCategory;

    /// <summary>
    /// Panel counts shown in the filter labels; every add or remove changes both ALL and the
    /// panel's own category.
    /// </summary>
    private Dictionary<MailManager.MailCategory, int> mailsPerCategory;

    /// <summary>
    /// When true, the next Update sends the scroll manager's click permission to every panel even
    /// if it did not change; it is set each time the window is shown.
    /// </summary>
    private bool reloadBan = false;
    /// <summary>
    /// True only while a filter switch lays out the panels, so read panels jump to their slots
    /// instead of animating.
    /// </summary>
    private bool skipAnimation = false;
    /// <summary>
    /// Makes the list scroll to the top only on the first showing.
    /// </summary>
    private bool scrollOnce = true;

    /// <summary>
    /// Easing IDs of the position animations started by the last layout; the next layout finishes
    /// them all before starting new ones.
    /// </summary>
    private List<ulong> finishableIDS;

    private const float REFRESH_NOTIFICATION_TIME = 1f;

    public MailboxWindow()
        : base()
    {
        // Left empty on purpose
    }

    //MONOBEHAVIOUR

    /// <summary>
    /// Only happens once, place here things you want to have happen once
    /// ex.: Translation happens once, translation is language decendent
    /// Window Manager has to be manually called!
    /// </summary>
    public override void OnWindowManagerStart()
    {
        finishableIDS = new List<ulong>();

        //Create Scrolling Manager Y
        scrollManagerY = new ScrollingManagerY(shaderClippingArea, gameObject);

        mailMessages = new List<MailMessageScript>();
        mailMessagePrefab = Resources.Load<GameObject>("GUI/Prefabs/MailMessage");
        eventMessagePrefab = Resources.Load<GameObject>("GUI/Prefabs/EventMessage");

        noMailLabel.SetText(Translate.Simple("Mailbox.NoMail"));

        //Button Init
        filterAllBtn.OnClickMethod = delegate { SelectCategory(MailManager.MailCategory.ALL, filterAllGlow, filterAllBtn); };
        filterCombatBtn.OnClickMethod = delegate { SelectCategory(MailManager.MailCategory.COMBAT, filterCombatGlow, filterCombatBtn); };
        filterVillageBtn.OnClickMethod = delegate { SelectCategory(MailManager.MailCategory.VILLAGE, filterVillageGlow, filterVillageBtn); };
        filterGuildBtn.OnClickMethod = delegate { SelectCategory(MailManager.MailCategory.GUILD, filterGuildGlow, filterGuildBtn); };
        filterEventBtn.OnClickMethod = delegate { SelectCategory(MailManager.MailCategory.EVENTS, filterEventGlow, filterEventBtn); };

        // Every category key has to exist before RefreshGUI increments it with ++, because the
        // dictionary indexer throws KeyNotFoundException on a missing key.
        mailsPerCategory = new Dictionary<MailManager.MailCategory, int>() {
            { MailManager.MailCategory.ALL, 0},
            { MailManager.MailCategory.COMBAT, 0},
            { MailManager.MailCategory.VILLAGE, 0},
            { MailManager.MailCategory.GUILD, 0},
            { MailManager.MailCategory.EVENTS, 0}
        };

        // Calls the ALL filter's handler directly so the window opens on ALL; with no panels yet,
        // the layout shows the no-mail label and sets both scroll limits to 0.
        filterAllBtn.OnClickMethod();
        deleteAllButton.OnClickMethod = DeleteAllMails;

        // Every label shows a count of 0 until a refresh adds panels.
        RefreshLables();
    }

    public override void OnWindowClose()
    {
        foreach (MailMessageScript message in mailMessages)
        {
            message.OnWindowClose();
        }
    }

    /// <summary>
    /// Sets all filter buttons back to enabled with no glow, then lights and disables the chosen
    /// one. It then lays out the list for the new category and scrolls back to the top.
    /// </summary>
    private void SelectCategory(MailManager.MailCategory category, GameObject glow, ButtonScript button)
    {
        //Disable Filter glow on all buttons.
        filterAllGlow.SetActive(false);
        filterCombatGlow.SetActive(false);
        filterVillageGlow.SetActive(false);
        filterGuildGlow.SetActive(false);
        filterEventGlow.SetActive(false);

        //Enable buttons
        filterAllBtn.Enable();
        filterCombatBtn.Enable();
        filterVillageBtn.Enable();
        filterGuildBtn.Enable();
        filterEventBtn.Enable();

        //Filter mails with that category
        selectedCategory = category;

        glow.SetActive(true);
        button.Disable(Color.white);

        // Read panels snap into place on a filter switch; unread panels still play their grow-in
        // animation, because that branch does not check this flag.
        skipAnimation = true;
        RepositionAndFilterMessages();
        skipAnimation = false;

        this.scrollManagerY.SetScrollToSoftLimitTop();
    }

    /// <summary>
    /// Happens before a Window is shown.
    /// DO NOT PLACE BUSY METHODS HERE!
    /// </summary>
    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("Mailbox.Title");

        RefreshGUI();

        //ONLY ONCE
        if (scrollOnce)
        {
            this.scrollManagerY.SetScrollToSoftLimitTop();
            scrollOnce = false;
        }
        // Makes the next Update apply click permission to all panels, including any that
        // RefreshGUI has just created.
        reloadBan = true;

        // Updates the scroll manager's shader properties for each of the five clip material keys.
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);

        RefreshDeleteText();

        // Each showing adds 1 progress to TASK70 if that task is present, then the tasks are
        // synchronized.
        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK70, 1, 0, false, null);
        TasksManager.Synchronize();

        // The delete-all button's x becomes -5.259 when the top stack type is BASE and -4.15
        // otherwise; y and z stay the same.
        Vector3 pos = deleteAllButton.gameObject.transform.localPosition;
        deleteAllButton.gameObject.transform.localPosition = new Vector3(
            WindowManager.TopStackType == StackType.BASE ? -5.259f : -4.15f, 
            pos.y, 
            pos.z);

        GUIIconManager.DestroyMailTutorialArrow();
    }

    /// <summary>
    /// The shield tutorial bubbles appear only when shield progress is 0, a REPORT mail exists and
    /// at least one shield bottle size is in the stack. Setting progress to 1 afterwards stops them
    /// from appearing again.
    /// </summary>
    public override void AfterWindowIsShown()
    {
        //Only do this once.
        if (TutorialManager.GetProgress(TutorialType.SHIELD) == 0 && MailManager.ContainsMailOfType(MailManager.MailType.REPORT))
        {
            if (BottleManager.BottleInStack(Bottle.SHIELD_S) || BottleManager.BottleInStack(Bottle.SHIELD_M) || BottleManager.BottleInStack(Bottle.SHIELD_L))
            {
                SpeechBubble.ShowHelper(null, false, 0.5f, null);
                SpeechBubble.AddBubble(Translate.Simple("UseShields1.Tutorial"), false);
                SpeechBubble.AddBubble(Translate.Simple("UseShields2.Tutorial"), false);
                SpeechBubble.AddBubble(Translate.Simple("UseShields3.Tutorial"), false);

                SpeechBubble.HideHelper(false);

                TutorialManager.SetProgress(TutorialType.SHIELD, 1, true);
            }
        }
    }

    private void RefreshDeleteText()
    {
        // With nothing deletable, the button is disabled and the count badge is hidden; otherwise
        // the badge shows the count, so 3 deletable mails render "3".
        if (MailManager.GetDeletableMailCount() == 0)
        {
            deleteAllButton.Disable();
            deleteAllMails.gameObject.SetActive(false);
        }
        else
        {
            deleteAllButton.Enable();
            deleteAllMails.gameObject.SetActive(true);
            deleteAllMails.SetText(MailManager.GetDeletableMailCount().ToString());
            deleteAllMails.RenderText();
        }
    }

    public void RefreshGUI()
    {
        // All work happens only when the ID differs from the last one handled, so the per-frame
        // call from Update returns at once while nothing has changed.
        if (lastRefreshID != MailManager.GUIRefreshID)
        {
            lastRefreshID = MailManager.GUIRefreshID;
            RefreshDeleteText();

            bool refresh = false;

            //Check for event messages
            foreach (var evt in BonusEventManager.GetAllData())
            {
                // Checking against the existing panels keeps an event or mail from getting a
                // second panel on later refreshes.
                if (!RelatedPanelAlreadyExists(evt))
                {
                    refresh = true;
                    MailMessageScript mailMessage = Object.Instantiate(eventMessagePrefab).GetComponent<MailMessageScript>();
                    mailMessage.transform.parent = scrollableContainer.transform;
                    mailMessage.SetEvent(evt, this);
                    mailMessages.Add(mailMessage);

                    // Counts rise with each new panel so the filter labels stay in step with the
                    // list.
                    mailsPerCategory[MailManager.MailCategory.ALL]++;
                    mailsPerCategory[MailManager.MailCategory.EVENTS]++;
                }
            }
            //Check for normal mail
            foreach (MailManager.Mail mail in MailManager.GetMails())
            {
                if (!RelatedPanelAlreadyExists(mail))
                {
                    refresh = true;
                    MailMessageScript mailMessage = Object.Instantiate(mailMessagePrefab).GetComponent<MailMessageScript>();
                    mailMessage.transform.parent = scrollableContainer.transform;
                    mailMessage.SetMail(mail, this);
                    mailMessages.Add(mailMessage);

                    mailsPerCategory[MailManager.MailCategory.ALL]++;
                    // mail.MailCategory indexes the counter dictionary, so it has to be one of its
                    // five keys.
                    mailsPerCategory[mail.MailCategory]++;
                }
            }

            //Check for expired mails
            for (int i = mailMessages.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so that RemoveAt does not shift panels that have not
                // been checked yet.
                if (mailMessages[i].IsMailExpired())
                {
                    mailsPerCategory[MailManager.MailCategory.ALL]--;
                    mailsPerCategory[mailMessages[i].GetMailCategory()]--;

                    if (skipAnimation)
                    {
                        Object.Destroy(mailMessages[i].gameObject);
                    }
                    else
                    {
                        // Outside a filter switch, the panel collapses instead of vanishing.
                        // Earlier easings on it are dropped and it scales to (0.8, 0, 1) over 0.4
                        // s. Its buttons lose their script and collider, its z moves to -0.01, and
                        // the GameObject is destroyed after 0.45 s, once the scale easing has
                        // ended.
                        EasingManager.BatchProcessing(EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(mailMessages[i].gameObject));
                        EasingManager.Add(SpecialMath.EasingQuadIn, mailMessages[i].gameObject, EasingManager.EasingTargetVector3.SCALE, Vector3.one, new Vector3(0.8f, 0f, 1f), 0.4f);
                        if (mailMessages[i].attackButton != null)
                            mailMessages[i].attackButton.DestroyScriptAndCollider();
                        if (mailMessages[i].deleteButton != null)
                            mailMessages[i].deleteButton.DestroyScriptAndCollider();
                        if (mailMessages[i].viewButton != null)
                            mailMessages[i].viewButton.DestroyScriptAndCollider();

                        Vector3 pos = mailMessages[i].transform.localPosition;
                        pos.z = 0f - 0.01f;
                        mailMessages[i].transform.localPosition = pos;

                        Object.Destroy(mailMessages[i].gameObject, 0.45f);
                    }

                    // The panel leaves the list right away, even while it animates, so layout and
                    // counts no longer include it.
                    mailMessages.RemoveAt(i);
                    refresh = true;
                }
            }

            //If something changed, refresh window.
            if (refresh)
            {
                // Newest first by mail date; this order decides each panel's y position in the
                // layout that follows.
                mailMessages = mailMessages.OrderByDescending(m => m.GetMailDate()).ToList();
                RepositionAndFilterMessages();
                RefreshLables();
            }

            MailManager.MarkMailsAsRead();
        }
    }

    private void RefreshLables()
    {
        // Each label reads the translated filter name followed by the count in brackets, such as "
        // [4]" for four panels.
        filterAllLabel.SetText(Translate.Simple("Mailbox.Filter.All") + " [" + mailsPerCategory[MailManager.MailCategory.ALL] + "]");
        filterCombatLabel.SetText(Translate.Simple("Mailbox.Filter.Battle") + " [" + mailsPerCategory[MailManager.MailCategory.COMBAT] + "]");
        filterVillageLabel.SetText(Translate.Simple("Mailbox.Filter.Village") + " [" + mailsPerCategory[MailManager.MailCategory.VILLAGE] + "]");
        filterGuildLabel.SetText(Translate.Simple("Mailbox.Filter.Guild") + " [" + mailsPerCategory[MailManager.MailCategory.GUILD] + "]");
        filterEventLabel.SetText(Translate.Simple("Mailbox.Filter.Events") + " [" + mailsPerCategory[MailManager.MailCategory.EVENTS] + "]");
    }

    public void DeleteAllMails()
    {
        // The lambda passed to the dialog does the deleting: it calls OnClickDelete on each panel
        // that reports it can be deleted, then plays the delete sound once.
        DialogWindow.AddMessage(
            Translate.WithParams("Mail.DeleteAll.Title", MailManager.GetDeletableMailCount()),
            Translate.Simple("Mail.DeleteAll.Body"),
            () =>
            {
                foreach (MailMessageScript message in mailMessages)
                {
                    if (message.CanBeDeleted())
                        message.OnClickDelete();
                }

                SoundManager.PlaySound(SoundName.MAILBOX_DELETE);
            });
    }

    /// <summary>
    /// Stacks the visible panels downward from y = 0, each at -yPos, with yPos growing by the
    /// panel's height plus SPACING; panels of other categories are deactivated. For example, two
    /// visible panels 1.0 high land at y 0 and -1.21, leaving yPos at 2.42. The scroll limits are
    /// then set from yPos and the clip area.
    /// </summary>
    private void RepositionAndFilterMessages()
    {
        float yPos = 0f;

        float lastReadYPos = 0f;

        //Clear objects from object pool queing meaning finish instantly
        EasingManager.BatchProcessing(EasingManager.FinishAndRemove, finishableIDS);
        finishableIDS.Clear();

        //Place them
        foreach (MailMessageScript mailMessage in mailMessages)
        {
            if (selectedCategory == MailManager.MailCategory.ALL || selectedCategory == mailMessage.GetMailCategory())
            {
                mailMessage.gameObject.SetActive(true);

                //Unread mail
                if (mailMessage.IsMailRead() == false)
                {
                    // Unread panels grow from zero height and slide from z -0.01 to -0.1 at their
                    // slot over 0.5 s; only the position easing is tracked for early finishing.
                    Vector3 startScale = new Vector3(0.95f, 0f, 1f);
                    mailMessage.gameObject.transform.localScale = startScale;

                    Vector3 startPos = new Vector3(0f, -yPos, -0.01f);
                    mailMessage.gameObject.transform.localPosition = startPos;

                    EasingManager.Add(SpecialMath.EasingQuadOut, mailMessage.gameObject, EasingManager.EasingTargetVector3.SCALE, startScale, Vector3.one, 0.5f);
                    finishableIDS.Add(
                        EasingManager.Add(SpecialMath.EasingQuadOut, mailMessage.gameObject, EasingManager.EasingTargetVector3.LOCAL_POSITION, startPos, new Vector3(0f, -yPos, -0.1f), 0.5f)
                    );

                    // This records the y of the most recent unread panel, which sets where new
                    // read panels below it start.
                    lastReadYPos = yPos;
                }
                else
                {
                    //not over animation when swithing tabs
                    if (skipAnimation)
                    {
                        mailMessage.transform.localPosition = new Vector3(0f, -yPos, -0.1f);
                    }
                    else
                    {
                        //If i came from unread mail, start animation from there
                        Vector3 startPos = mailMessage.justCreated ? new Vector3(0f, -(yPos - lastReadYPos), -0.1f) : mailMessage.gameObject.transform.localPosition;
                        Vector3 endPos = new Vector3(0f, -yPos, -0.1f);
                        // A panel that starts below its slot rises with a 1.2 s bounce; one that
                        // starts at or above it eases down in 0.5 s. A new read panel starts at
                        // -(yPos - lastReadYPos): with an unread panel at 1.21 and this one at
                        // 2.42, it starts at -1.21 and eases down to -2.42.
                        if (startPos.y < endPos.y)
                        {
                            finishableIDS.Add(EasingManager.Add(SpecialMath.EasingBounceOut, mailMessage.gameObject, EasingManager.EasingTargetVector3.LOCAL_POSITION, startPos, endPos, 1.2f));
                        }
                        else
                        {
                            finishableIDS.Add(EasingManager.Add(SpecialMath.EasingQuadOut, mailMessage.gameObject, EasingManager.EasingTargetVector3.LOCAL_POSITION, startPos, endPos, 0.5f));
                        }
                    }
                }

                // Only visible panels add height, so yPos ends up as the total stacked height of
                // the filtered list.
                yPos += mailMessage.sizeScript.Height + MailboxWindow.SPACING;
            }
            else
            {
                mailMessage.gameObject.SetActive(false);
            }
            // Cleared for every panel, shown or not, so the new-panel start offset applies in one
            // layout only.
            mailMessage.justCreated = false;
        }
        skipAnimation = false;

        // yPos of 0 means no panel is visible, so the no-mail label shows and scrolling is pinned
        // at 0.
        if (yPos == 0f)
        {
            noMailLabel.gameObject.SetActive(true);

            scrollManagerY.SetSoftScrollLimitTop = 0f;
            scrollManagerY.SetSoftScrollLimitBot = 0f;
        }
        else
        {
            noMailLabel.gameObject.SetActive(false);

            // Example: a clip area 4 high at y 0 with yPos 2.42 gives a top limit of 2 and a
            // bottom limit of 0.42. The bottom is then raised to 2, so a list shorter than the
            // area cannot scroll.
            scrollManagerY.SetSoftScrollLimitTop = (scrollManagerY.GetShaderAreaHeight / 2f) + scrollManagerY.GetShaderAreaY;
            scrollManagerY.SetSoftScrollLimitBot = -(scrollManagerY.GetShaderAreaHeight / 2f) + yPos + scrollManagerY.GetShaderAreaY;

            //make sure bottom is bigger than top
            if (scrollManagerY.GetSoftScrollLimitBot < scrollManagerY.GetSoftScrollLimitTop)
            {
                scrollManagerY.SetSoftScrollLimitBot = scrollManagerY.GetSoftScrollLimitTop;
            }
        }
    }

    /// <summary>
    /// Linear scan that uses each panel's own equality check; the overload below does the same for
    /// events.
    /// </summary>
    private bool RelatedPanelAlreadyExists(MailManager.Mail mail)
    {
        foreach (MailMessageScript panel in mailMessages)
        {
            if (panel.IsMailEqual(mail))
                return true;
        }
        return false;
    }

    private bool RelatedPanelAlreadyExists(BonusEventManager.EventData evt)
    {
        foreach (MailMessageScript panel in mailMessages)
        {
            if (panel.IsEventEqual(evt))
                return true;
        }
        return false;
    }

    void Update()
    {
        // Called every frame; it returns at once unless MailManager's refresh ID has changed.
        RefreshGUI();

        foreach (MailMessageScript mail in mailMessages)
        {
            mail.UpdateCustomMaterials(scrollManagerY);
        }

        if (scrollManagerY.IsScrollChanged)
        {
            // The container follows the scroll value, offset by -0.1, and moves only on frames
            // where the scroll changed.
            scrollableContainer.transform.localPosition = new Vector3(0f, scrollManagerY.Scroll - 0.1f, 0f);
        }

        // Button permission is sent again when the scroll manager's ban state changes or after a
        // showing; event panels are skipped and keep their button states.
        if (scrollManagerY.IsClickBanChanged || reloadBan)
        {
            foreach (MailMessageScript mailMessage in mailMessages)
            {
                //Ignore event messages
                if (mailMessage.GetMailCategory() != MailManager.MailCategory.EVENTS)
                {
                    mailMessage.deleteButton.SetClickAllowed = scrollManagerY.IsClickAllowed;
                    mailMessage.attackButton.SetClickAllowed = scrollManagerY.IsClickAllowed;
                    mailMessage.viewButton.SetClickAllowed = scrollManagerY.IsClickAllowed;

                    mailMessage.SetSpecialClickAllowed(scrollManagerY.IsClickAllowed);
                }
            }
            reloadBan = false;
        }
    }

    #region GameSparks
    public void ClickAttack(string playerID)
    {
        // The sync indicator is shown before the AttackCheck request, which passes this window
        // along with the player ID.
        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();

        GS_Events.RequestEvent(GS_Events.AttackCheck, playerID, this);
    }
    #endregion
}
