/*
 * On start, assigns OnClickMethod a handler that looks up the NameInput element and shows it.
 */
using UnityEngine;

public class RenameButtonScript : ButtonScript
{
	// Use this for initialization
	public override void Start ()
	{
		OnClickMethod = () => {
			ElementManager.Get<NameInput>("NameInput").Show();
		};
	}
}
