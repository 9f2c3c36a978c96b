/*
 * Each instance is one numbered setup slot, and the static selectedSetup and activeSetup are
 * shared by all slots. Initialize must run first: it labels the slot and makes a click select it,
 * and Update adds a glow to the selected slot and removes it from the others. Only instances with
 * doInitButtons wire the save and load buttons, which act on whichever slot is selected when they
 * are clicked. A confirmed save sends SetupSet and makes that slot active; a confirmed load
 * requests SetupGet into the editor.
 */
using UnityEngine;

public class SetupReferenceScript : ButtonScript
{
    [HideInInspector]
    public int setupID = -1;

    private string setupName;

    /// <summary>
    /// Shared across all slots. activeSetup starts at 0 and changes only after a confirmed save.
    /// </summary>
    public static SetupReferenceScript selectedSetup;
    public static int activeSetup = 0;

    public ButtonScript save;
    public ButtonScript load;

    private EditConditionalScript ecScript;

    public CatlikeCoding.TextBox.TextBox setupText;
    public bool doInitButtons;

    public void Initialize(int setupID, EditConditionalScript ecScript)
    {
        this.setupID = setupID;
        this.ecScript = ecScript;

        // The first initialized slot whose ID equals activeSetup becomes selected, so the active
        // setup is highlighted when no slot is selected yet.
        if (selectedSetup == null && activeSetup == setupID)
            selectedSetup = this;

        // setupID is zero-based, and the display adds 1, so ID 0 is shown as "1".
        setupName = Translate.Simple("Label.Setup") + " " + (setupID + 1);

        setupText.SetText((setupID + 1).ToString());
        setupText.RenderText();

        OnClickMethod = delegate
        {
            selectedSetup = this;
        };

        if (doInitButtons)
        {
            // The handlers read selectedSetup at click time rather than this, so one pair of
            // buttons serves every slot.
            save.OnClickMethod = delegate()
            {
                if (ecScript.CanSaveSetup())
                {
                    string title;
                    string text;
                    // Overwriting the active setup shows a different prompt from saving into
                    // another slot.
                    if (activeSetup == selectedSetup.setupID)
                    {
                        title = Translate.Simple("Setup.SaveCurrentTitle");
                        text = Translate.Multiline("Setup.SaveCurrent", "\n");
                    }
                    else
                    {
                        title = Translate.Simple("Setup.SaveTitle");
                        text = Translate.VarMultiline("Setup.Save", selectedSetup.setupName);
                    }

                    DialogWindow.AddMessage(title, text, delegate()
                        {
                            Map.UnselectBuilding();

                            GS_Events.RequestEvent(GS_Events.SetupSet, selectedSetup.setupID, ecScript.GetConfig());
                            // After the request, the saved slot becomes the active one and the
                            // editor is marked as having no pending changes.
                            activeSetup = selectedSetup.setupID;
                            ecScript.changesDetected = false;
                        }, true);
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("Setup.CannotSaveTitle"), Translate.Multiline("Setup.CannotSave", "\n"));
                }
            };

            load.OnClickMethod = delegate()
            {
                string title;
                string text;
                if (activeSetup == selectedSetup.setupID)
                {
                    title = Translate.Simple("Dialog.RevertChanges");
                    text = Translate.Multiline("Dialog.RevertInfo", "\n");
                }
                else
                {
                    title = Translate.Simple("Setup.LoadTitle");
                    text = Translate.VarMultiline("Setup.Load", selectedSetup.setupName);
                }

                DialogWindow.AddMessage(title, text, delegate()
                {
                    GS_Events.RequestEvent(GS_Events.SetupGet, selectedSetup.setupID, ecScript);
                    // Unlike saving, a load leaves the editor flagged as having changes.
                    ecScript.changesDetected = true;
                }, true);
            };
        }
    }

    bool isSelected = false;

    private void Update()
    {
        // Until some slot is selected, no glow is created or removed.
        if (selectedSetup == null)
            return;

        if (setupID == selectedSetup.setupID)
        {
            // isSelected makes the glow get created or deleted once per change of selection, not
            // every frame.
            if (!isSelected)
            {
                GlowScript.CreateGlow(gameObject, GlowScript.GLOW_TYPE.SQUARE);
                isSelected = true;
            }
        }
        else
        {
            if (isSelected)
            {
                GlowScript.DeleteGlow(gameObject);
                isSelected = false;
            }
        }
    }
}
