/*
 * Builds the notifications settings dialog. Initialize hides the dialog, wires its close button,
 * and clones a hidden template row once for each notification key into the same scroll stack
 * panel. Each row's toggle writes a PlayerPrefs value under its key: 0 when on and 1 when off.
 * CanQueuePush reads the same key, so other code can skip a notification the player turned off.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class NotificationsDialogScript : MonoBehaviour
{
    public const string KEY_HEROES_RESS = "OptionsWindow.Notifications.HeroesResurrect";
    public const string KEY_STORAGE = "OptionsWindow.Notifications.StorageFull";
    public const string KEY_RECRUIT = "OptionsWindow.Notifications.UnitRecruitDone";
    public const string KEY_TRAINING = "OptionsWindow.Notifications.UnitTrainingDone";
    public const string KEY_MAGIC = "OptionsWindow.Notifications.MagicUpgradeDone";
    public const string KEY_BUILDING = "OptionsWindow.Notifications.BuildingUpgradeDone";

    public ButtonScript     closeButton;
    public TextBox          titleLabel;

    public GUIScrollBehaviour scrollBehav;

    public GameObject firstNotificationObject;

    // ------------------------------------------
    // Inicjalizacja
    // ------------------------------------------
    public void Initialize()
    {
        gameObject.SetActive(false);

        closeButton.OnClickMethod = () =>
        {
            gameObject.SetActive(false);                
        };

        titleLabel.SetTextWithRender(Translate.Simple("OptionsWindow.Notifications.Title"));

        GUIStackPanel stackPanel = this.scrollBehav.GetComponent<GUIStackPanel>();
        // Refresh from events is locked while the six rows are added, then released; a single
        // explicit Refresh of the stack panel and the scroll behaviour afterwards lays out all
        // rows.
        stackPanel.LockRefreshFromEvents = true;

        // The template row stays hidden and only its clones are shown.
        this.firstNotificationObject.SetActive(false);

        this.AddOption(KEY_HEROES_RESS);
        this.AddOption(KEY_STORAGE);
        this.AddOption(KEY_RECRUIT);
        this.AddOption(KEY_TRAINING);
        this.AddOption(KEY_MAGIC);
        this.AddOption(KEY_BUILDING);

        stackPanel.LockRefreshFromEvents = false;
        stackPanel.Refresh();
        this.scrollBehav.Refresh();
    }

    /// <summary>
    /// The key serves as the PlayerPrefs key, as the clone's name and as the translation key for
    /// the row label.
    /// </summary>
    private void AddOption(string toggleOption)
    {
        GameObject newObj = Instantiate(this.firstNotificationObject) as GameObject;
        newObj.transform.parent = this.firstNotificationObject.gameObject.transform.parent;
        newObj.transform.localPosition = Vector3.zero;
        newObj.name = toggleOption;
        newObj.SetActive(true);

        ToggleButtonScript ts = newObj.GetComponentInChildren<ToggleButtonScript>();
        ts.ManualCreate();

        BoxCollider2D bc2d = ts.GetComponent<BoxCollider2D>();

        // On and off keep the toggle's effective hit area constant. Off scales the object by 1.5
        // and divides the collider size by 1.5, and on restores scale 1 and multiplies the size
        // back. For example, a 40x20 collider becomes 26.7x13.3 at scale 1.5, which still covers
        // 40x20.
        ts.OnToggleOnMethod = () =>
        {
            PlayerPrefs.SetInt(toggleOption, 0);
            PlayerPrefs.Save();
            ts.gameObject.transform.localScale = new Vector3(1, 1, 1);            
            bc2d.size = new Vector2(bc2d.size.x * 1.5f, bc2d.size.y * 1.5f);
        };

        ts.OnToggleOffMethod = () =>
        {
            PlayerPrefs.SetInt(toggleOption, 1);
            PlayerPrefs.Save();
            ts.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1);            
            bc2d.size = new Vector2(bc2d.size.x / 1.5f, bc2d.size.y / 1.5f);            
        };

        // A missing key reads as 0, so every notification starts enabled. The off branch applies
        // the same scale and collider change as the off callback.
        if (PlayerPrefs.GetInt(toggleOption, 0) == 1)
        {
            ts.SetToggleOff();
            ts.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            bc2d.size = new Vector2(bc2d.size.x / 1.5f, bc2d.size.y / 1.5f);            
        }
        else
        {
            ts.SetToggleOn();
        }

        TextBoxWidthScript text = newObj.GetComponentInChildren<TextBoxWidthScript>();
        text.SetText("<clipY>" + Translate.Simple(toggleOption));
    }

    /// <summary>
    /// Returns true unless the player stored 1 for this key, so a key that was never written allows
    /// the notification.
    /// </summary>
    public static bool CanQueuePush(string key)
    {
        return (PlayerPrefs.GetInt(key, 0) == 0);
    }
}
