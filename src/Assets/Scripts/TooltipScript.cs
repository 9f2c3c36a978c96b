/*
 * A single tooltip instance. Show attaches it to its parent, sizes the background to the rendered
 * text and line count, and clamps it horizontally to the GUI camera's width. It lives for TIMEOUT
 * seconds, which Refresh restarts and Expire cuts to almost nothing. When Update's countdown
 * reaches zero, it plays the shrink animation, unregisters from TooltipManager and destroys itself
 * a quarter second later.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class TooltipScript : MonoBehaviour {

	public const float TIMEOUT = 2f;

	public SpriteRenderer 		background;
	public TextBox 				textBox;
	public EasingComponent		outAnimation;

	private float 				hideTimeout = 0;
	private bool				alreadyBeingDestroyed = false;

	public void Show(GameObject parent, string text){
		this.gameObject.transform.parent = parent.transform;
		textBox.SetTextWithRender(text);
		Renderer rendererText   = SpecialMath.FindTextBoxRenderer(textBox,"main");
		Renderer rendererSymbol = SpecialMath.FindTextBoxRenderer(textBox,"symbols");
		Vector3 scaleBack = background.transform.localScale;
		// Width takes each renderer's bounds size plus centre on X, adds 1 for the symbols one,
		// and keeps the larger value.
		float lenX = Mathf.Max(rendererText.bounds.size.x + rendererText.bounds.center.x, rendererSymbol.bounds.size.x + rendererSymbol.bounds.center.x + 1);
		// Background X scale is the width times 100 plus 10, so a width of 0.5 gives 60.
		scaleBack.x = lenX * 100f + 10;
		int lineCount = 1;
		for (int i = 0; i < text.Length; i++) {
			if (text[i] == '\n') lineCount++;
		}
		// Height grows per line: text with two newlines counts 3 lines and triples the Y scale.
		scaleBack.y = scaleBack.y * lineCount;
		background.transform.localScale = scaleBack;
		hideTimeout = TIMEOUT;
		Vector3 parentPos = parent.transform.position;
		Vector3 myPos = this.gameObject.transform.position;
		myPos.x = parentPos.x;
		myPos.y = parentPos.y;
		//Stay in screen
		float halfScreen = CameraElement.GUICamera.GetWidth/2;
		float halfLen = lenX/2;
		// With half screen width 5 and half tooltip width 1, a parent at x 4.5 puts the tooltip at
		// x 4, keeping its right edge on screen.
		if (myPos.x+halfLen>halfScreen){
			myPos.x = halfScreen-halfLen;
		} else if (myPos.x-halfLen<-halfScreen){
			myPos.x = -halfScreen+halfLen;
		}

		this.gameObject.transform.position = myPos;
	}

	public void Refresh(){
		if (alreadyBeingDestroyed) return;
		hideTimeout = TIMEOUT;
	}

	public void Expire(){
		if (alreadyBeingDestroyed) return;
		// A tiny positive value rather than 0, because Update only counts down while hideTimeout
		// is above zero, so this still reaches the expiry branch on the next frame.
		hideTimeout = 0.0001f;
	}

	// Update is called once per frame
	void Update () {
		if (hideTimeout>0){
			hideTimeout -= Time.deltaTime;
			if (hideTimeout<=0){
				EasingComponent[] allEasings = outAnimation.gameObject.GetComponents<EasingComponent>();
				foreach (EasingComponent easing in allEasings){
					easing.enabled = false;
				}
				// The out animation's change is set to minus the current Y scale, so it shrinks
				// the tooltip down to zero height.
				outAnimation.actionData[0].change = new Vector3(0,-outAnimation.transform.localScale.y,0);
				outAnimation.enabled = true;
				//Mark as not showing
				TooltipManager.Unregister(this.gameObject.transform.parent.gameObject);
				GameObject.Destroy(this.gameObject,0.25f);
				// Blocks Refresh and Expire from reviving a tooltip that is already fading out.
				alreadyBeingDestroyed = true;
			}
		}
	}
}
