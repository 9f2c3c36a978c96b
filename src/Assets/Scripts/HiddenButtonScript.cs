using JalleRia.Console;

public class HiddenButtonScript : ButtonScript
{
	/// <summary>
	/// Initialize.
	/// </summary>
	public override void Start()
	{
		OnClickMethod = delegate
		{
			// Enable Admin console only if player is an admin
			if (DevOptions.IsAdmin)
			{
				LORLEZASingleton<DebugConsole_Local>.Instance.IsOpen
					= !LORLEZASingleton<DebugConsole_Local>.Instance.IsOpen;
			}
		};
	}
}
