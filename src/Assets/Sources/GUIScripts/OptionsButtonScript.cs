/*
 * Opens the options window on click and manages a support counter badge that starts hidden.
 * SetNotificationCounter hides the badge at zero and otherwise shows the value. A coroutine wakes
 * every 100 seconds and, once the game load completes, looks up and caches the HelpshiftButton
 * element.
 */
using UnityEngine;
using System.Collections;
using GameSparks.Core;
using GameSparks.Api.Messages;

public class OptionsButtonScript : ButtonScript
{
	public GameObject supportCounter;
	public TextBoxWidthScript supportCounterTxt;

	private HelpshiftButton hsButton;

	// Use this for initialization
	public override void Start ()
	{
		OnClickMethod = () => {
			WindowManager.OpenWindow(WindowType.OPTIONS, true);
		};

		supportCounter.gameObject.SetActive(false);
		// Started by name, so the string must match the coroutine method's name exactly.
		StartCoroutine("NotifiactionRefresh");
	}

	public void SetNotificationCounter(int value) {
		if (value == 0) {
			supportCounter.gameObject.SetActive(false);
		} else {
			supportCounter.gameObject.SetActive(true);
			supportCounterTxt.SetText(value);
		}
	}

	IEnumerator NotifiactionRefresh() {

		while (true) {
			if (Main.GameLoadCompleted) {
				// The lookup repeats each pass until an element is found.
				if (hsButton == null) {
					hsButton = ElementManager.GetIfContains<HelpshiftButton>("HelpshiftButton");
				}
				if (hsButton != null) {
				}
			}
			yield return new WaitForSeconds(100f);
		}
	}
}
