/*
 * Lets the player pick one of two objects in a shared dialog instance, fetched from ElementManager
 * under CHOOSE_BETWEEN_ELEMENTS. The static Show fills in the description, binds both objects to
 * the host buttons, stores the callback and activates the dialog. Any button click hides the
 * dialog and passes the chosen object to the callback, or null when the close button is used.
 */
using System;
using UnityEngine;

class ChooseBetweenElementsDialog : MonoBehaviour
{
    // BindingContext
    public GameObject ChoosenObject{get; private set;}
    public string DescriptionText{get; private set;}
    GameObject ObjectA{ get{ return Objects[0];}}
    GameObject ObjectB{ get{ return Objects[1];}}
    GameObject[] Objects;

    // GUI-Componentes
    public TextBoxWidthScript lbTitle;
    public TextBoxWidthScript lbDescription;
    public TextBoxWidthScript lbOr;
    public ButtonScript btClose;
    public ButtonScript goHostA;
    public ButtonScript goHostB;

    // wires up the click handlers
    public void Awake()
    {
        btClose.OnClickMethod = btClose_Click;
        goHostA.OnClickMethod = goHostA_Click;
        goHostB.OnClickMethod = goHostB_Click;
    }

    // Sets the Source for comparing
    void SetBindingSource(GameObject[] t_Source)
    {
        Objects = t_Source;

        RefreshBindings();
    }

    // Refreshes all Content linked to Objects
    void RefreshBindings()
    {
        var lp_Title = Translate.Simple("ChooseBetweenElementsDialog.Title");

        lbTitle.SetText(lp_Title);
        lbDescription.SetText(DescriptionText);

        lbOr.SetText(Translate.Simple("Or"));

        // Each object is handed to its host button through ReplaceChildren, so Objects must hold
        // at least two entries.
        goHostA.gameObject.ReplaceChildren(ObjectA, false);
        goHostB.gameObject.ReplaceChildren(ObjectB, false);
    }

    public static void Show(GameObject t_ObjectA, GameObject t_ObjectB, string t_lp_DescitpionText, Action<GameObject> t_ChoosenCallback)
    {
        var lp_Obj = ElementManager.Get<ChooseBetweenElementsDialog>("CHOOSE_BETWEEN_ELEMENTS");
        // Set before SetBindingSource because RefreshBindings writes DescriptionText into the
        // label.
        lp_Obj.DescriptionText = t_lp_DescitpionText;
        lp_Obj.SetBindingSource(new GameObject[]{t_ObjectA, t_ObjectB});
        lp_Obj.ChoosenCallback = t_ChoosenCallback;
        lp_Obj.Show();
    }

    public Action<GameObject> ChoosenCallback {get; private set;}

    // Shows the Dialog.
    public void Show()
    {
        // Reset anything you need to reset here.
        ChoosenObject = null;

        // show
        gameObject.SetActive(true);
    }

    // Hide the dialog
    public void Hide()
    {
        gameObject.SetActive (false);
    }

    public static bool IsShowing()
    {
        return ElementManager.Get<ChooseBetweenElementsDialog>("CHOOSE_BETWEEN_ELEMENTS").gameObject.activeSelf;
    }

    /// <summary>
    /// The dialog is hidden before the callback runs, so the callback can show it again with new
    /// content.
    /// </summary>
    void btClose_Click()
    {
        Hide();
        ChoosenCallback(ChoosenObject);
    }

    /// <summary>
    /// Both option handlers store the choice first and then share the close path.
    /// </summary>
    void goHostB_Click()
    {
        ChoosenObject = ObjectB;
        btClose_Click();
    }

    void goHostA_Click()
    {
        ChoosenObject = ObjectA;
        btClose_Click();
    }
}
