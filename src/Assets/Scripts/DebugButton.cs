/*
 * Button whose click opens the log if a "Log" element is registered.
 */
using UnityEngine;


public class DebugButton : ButtonScript
{
	public override void Start ()
	{
		OnClickMethod = () => {
			var log = ElementManager.GetIfContains<LogScript>("Log");
			if (log != null)
				log.Show();
		};

	}
}
