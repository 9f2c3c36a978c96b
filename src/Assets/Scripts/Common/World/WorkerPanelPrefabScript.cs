/*
 * Shows available and limit worker counts as "available/limit".
 */
using CatlikeCoding.TextBox;
using UnityEngine;

class WorkerPanelPrefabScript : MonoBehaviour
{
    public TextBox textBox;
    /// <summary>
    /// -1 differs from any real count, so the first Update always renders. After that the text is
    /// rebuilt only when a value changes, for example "3/5".
    /// </summary>
    private int LastAvailableWorkers = -1;
    private int LastWorkerLimit = -1;

    public void Update()
    {
        if (LastAvailableWorkers != GameData.AvailableWorkers || LastWorkerLimit != GameData.WorkerLimit)
        {
            LastAvailableWorkers = GameData.AvailableWorkers;
            LastWorkerLimit = GameData.WorkerLimit;
            textBox.SetTextWithRender("<clipX>" + LastAvailableWorkers + "/" + LastWorkerLimit);
        }
    }
}
