/*
 * Button that reopens its configured window type, passing true to WindowManager.OpenWindow.
 */
using UnityEngine;

public class ButtonBackToWindow : ButtonScript
{
	public WindowType windowType;
	
	public override void Start()
	{
		OnClickMethod=()=>WindowManager.OpenWindow(windowType,true);
	}
}
