/*
 * Shows a clickable map marker that offers training when any unit can be upgraded, or hiring when
 * the mercenary has expired. Refresh picks the view, and its check order gives training priority.
 * While visible, the marker copies the shared generator marker scale on rare updates. Clicking
 * opens the window for the current view and does nothing when hidden.
 */
using UnityEngine;

public class TrainingHallMarkerScript : MonoBehaviour
{
    public Sprite hireIcon;
    public Sprite trainIcon;

    public ButtonScript button;
    public Transform scalableObject;

    public SpriteRenderer icon;
    public GameObject upgradeIcon;

    private enum MarkerView
    {
        Hire,
        Train,
        None
    }

    /// <summary>
    /// Starts as None, so a click before Refresh opens nothing.
    /// </summary>
    private MarkerView currentView = MarkerView.None;
    public bool Active { get; private set; }

    private void Start()
    {
        button.OnClickMethod = () => {
            switch (currentView) {
                case MarkerView.Train: WindowManager.OpenWindow(WindowType.TRAINING_DETAILS);
                    break;
                case MarkerView.Hire: WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT);
                    break;
            }
        };
    }

    private void ShowHire()
    {
        ShowIcon(hireIcon);
        currentView = MarkerView.Hire;
        upgradeIcon.SetActive(false);
    }

    private void ShowTrain()
    {
        ShowIcon(trainIcon);
        upgradeIcon.SetActive(true);
        currentView = MarkerView.Train;
    }

    private void ShowIcon(Sprite iconSprite)
    {
        gameObject.SetActive(true);
        icon.sprite = iconSprite;
        Active = true;
    }

    public void Hide()
    {
        icon.sprite = null;
        gameObject.SetActive(false);
        // Resets the scale, since Update stops copying it while hidden.
        scalableObject.localScale = StaticDefinition.Vector3One;
        currentView = MarkerView.None;
        Active = false;
    }

    private void Update()
    {
        if (CoreScript.DoRareUpdate && currentView != MarkerView.None)
            scalableObject.localScale = GeneratorMarkerScript.scale;
    }

    public void Refresh()
    {
        // The marker shows only at tutorial progress exactly 14. Any other value hides it.
        if (TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) != 14)
        {
            Hide();
            return;
        }

        if (TrainingManager.CanUpgradeAnyUnit())
        {
            ShowTrain();
            return;
        }

        // Reached only when no unit can be upgraded.
        if (MercenaryManager.MercenaryExpired)
        {
            ShowHire();
            return;
        }

        Hide();
    }
}
