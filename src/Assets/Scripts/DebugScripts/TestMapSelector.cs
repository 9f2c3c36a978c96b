/*
 * Builds one button per test map from a template button and wires each one to pick that map and
 * switch into benchmark gameplay.
 */
using System;
using UnityEngine;

public class TestMapSelector : MonoBehaviour
{

    /// <summary>
    /// Static, so the choice outlives this selector, which destroys itself on close.
    /// </summary>
    public static TestMapName SelectedTestMap = TestMapName.BENCHMARK;

    public Transform buttonPanel;
    public GameObject buttonZero;

    public ButtonScript closeButton;

    public enum TestMapName
    {
        TUTORIAL,
        BENCHMARK,
        TRAINING_ZONE1
    }

    void Start()
    {
        closeButton.OnClickMethod = () => Destroy(gameObject);

        // Detaching the template keeps it out of the panel, so only the clones end up there.
        buttonZero.transform.parent = null;

        foreach (TestMapName type in Enum.GetValues(typeof(TestMapName)))
        {
            var button = Instantiate(buttonZero);
            button.transform.parent = buttonPanel.transform;
            // A copy made in each loop pass, so each click handler keeps its own map value.
            TestMapName storedTmp = type;
            button.transform.GetChild(0).GetComponent<TextBoxWidthScript>().SetText(storedTmp.ToString());
            button.GetComponent<ButtonScript>().OnClickMethod = () =>
            {
                SelectedTestMap = storedTmp;
                GS_Events.RequestEvent(GS_Events.ChangeGameplayType, (object)GameplayType.Benchmark);
                ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
            };
        }
        // The template is no longer needed once every clone has been made.
        Destroy(buttonZero);
    }
}
