/*
 * Shows the worker count as current/max, e.g. 3/5, and re-renders the text box.
 */
using UnityEngine;

public class WorkerPanelScript : MonoBehaviour {
	public CatlikeCoding.TextBox.TextBox textBox;
	public void refreshText(int currentWorkers, int maxWorkers)
	{
		textBox.SetText(currentWorkers.ToString() + "/" + maxWorkers.ToString());
		textBox.RenderText();
	}
}
