/*
 * Makes a held ButtonScript repeat its click. Start hooks the button's press and release
 * callbacks, ImplOnDown arms the timers, and Update fires OnClickMethod after a 0.75 s wind-up and
 * then every 0.1 s while the button is held; releasing or disabling the button stops it.
 */
using UnityEngine;

public class GatlingButtonMod : MonoBehaviour 
{
	private const float WIND_UP = 0.75f;	//	Time before button start spinning
	private const float BASIC_DELAY = 0.1f;	//	Time between subsequent executions of the method

	[Tooltip("If user holds the button for few sec it will accelerate to 1 execution per tick.")]
	public bool allowTurbo = true;

	[HideInInspector]
	public SimpleDelegate OnMegaClick;

	private const float MEGA_COOLDOWN = 3.0f;

	private ButtonScript buttonScript;

	private bool useGatling;
	private float currentCooldown;
	private float requestedDelay;

	private float megaCooldown;



	private void Start()
	{
		this.buttonScript = base.GetComponent<ButtonScript>();
		this.buttonScript.CustomOnDown = this.ImplOnDown;
		this.buttonScript.CustomOnUp = this.ImplOnUp;
	}

	private void ImplOnDown()
	{
		if (this.buttonScript.IsDisabled)
		{
			this.useGatling=false;
			return;
		}

		this.currentCooldown = WIND_UP;
		this.requestedDelay = BASIC_DELAY;

		megaCooldown = MEGA_COOLDOWN;

		this.useGatling = true;

	}

	private void ImplOnUp()
	{
		this.useGatling = false;
	}

	private void Update()
	{
		if (this.buttonScript.IsDisabled)
		{
			this.useGatling=false;
		}

		if (this.useGatling && this.buttonScript.OnClickMethod != null)
		{
			this.currentCooldown -= Time.deltaTime;
			megaCooldown -= Time.deltaTime;

			if (this.currentCooldown <= 0.0f)
			{
				// With turbo, each repeat cuts the delay by 0.005 s (0.095, 0.09, …), so after
				// about 20 repeats it reaches zero or below and a click fires every frame. Once
				// megaCooldown, started at 3 s on press, runs out, repeats call OnMegaClick
				// instead whenever it is set.
				if (this.allowTurbo && this.requestedDelay > 0.0f)
				{
					this.requestedDelay -= 0.005f;
				}
				this.currentCooldown = this.requestedDelay;

				if (megaCooldown <= 0.0f && this.OnMegaClick != null)
				{
					this.OnMegaClick();
				}
				else
				{
					this.buttonScript.OnClickMethod ();
				}
			}
		}
	}
}
