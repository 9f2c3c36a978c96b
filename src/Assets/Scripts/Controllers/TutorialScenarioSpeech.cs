/*
 * Shows queued dialogue messages one at a time in a panel pinned to the bottom of an orthographic
 * camera, typing the text out at a fixed letter rate. AddMessage only enqueues. Update dequeues
 * the next message once canGetNext is set, then fills in the avatar, name and text. A full-screen
 * click first completes the typing; a second click unlocks the next message and runs the finished
 * message's callback. The panel is laid out again whenever the camera's pixel size or aspect
 * changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class TutorialScenarioSpeech : MonoBehaviour 
{
	public Camera cam;

	public GameObject avatarContainer;
	public SpriteRenderer avatar;
	public GameObject noAvatar;
	public TextBox textContent;
	public TextBoxWidthScript speakerName;
	public AutoPanel autoPanel;

	public GameObject visibleGui;

	public ButtonScript fullScreenButton;

	private class TextActionData {
		public CommonReferences.EAvatar? Avatar;
		public string Text;
		public string Name;
		public SimpleDelegate Action;
	}
	private Queue<TextActionData> textQueue = new Queue<TextActionData>();

	/// <summary>
	/// At 50 letters per second a 100-character message takes 2 s to type out.
	/// </summary>
	private const float LETTERS_PER_SECOND = 50f;

	private int prevWidth;
	private int prevHeight;
	private float prevAspect;

	private string rawText;
	private string subText;
	private float timer;
	private float totalTime;

	/// <summary>
	/// Set at start and by a click on a fully shown message; lets Update take the next queued one.
	/// </summary>
	private bool canGetNext;
	private SimpleDelegate pendingAction;

	private float clickCooldown;

	private void Start()
	{
		OnResize();
		visibleGui.SetActive(false);
		this.canGetNext = true;
		
		fullScreenButton.OnClickMethod = OnClickFullScreenButton;
	}

	private void Update()
	{
		if(clickCooldown >0) clickCooldown -= Time.deltaTime;

		if(canGetNext)
		{
			if(textQueue.Count > 0)
			{
				canGetNext = false;

				visibleGui.SetActive(true);
				TextActionData tad = textQueue.Dequeue();

				if(tad.Avatar != null)
				{
					noAvatar.SetActive(false);
					avatar.sprite = CommonReferences.FindMiniature(tad.Avatar.Value);
				}
				else
				{
					noAvatar.SetActive(true);
					avatar.sprite = null;
				}

				SetText(tad.Text);
				speakerName.SetText(tad.Name);
				pendingAction = tad.Action;
			}
			else visibleGui.SetActive(false);
		}

		if(!visibleGui.activeSelf) return;

		// Layout is redone only when the camera changes, since it re-renders the text box.
		if(prevWidth != cam.pixelWidth || prevHeight != cam.pixelHeight || prevAspect != cam.aspect) OnResize();

		if(timer < totalTime)
		{
			timer += Time.deltaTime;
			float percent = timer / totalTime;

			int rawLength = rawText.Length;
			// The revealed length is the elapsed fraction of the text, rounded: 40 characters at
			// half the time shows 20.
			int subsLength = Mathf.RoundToInt(rawLength * percent);
			if(subsLength >= rawLength)
			{
				subText = rawText;
				textContent.SetText(rawText);
				textContent.RenderText();
				return;
			}

			subText = rawText.Substring(0,subsLength);
			textContent.SetText(subText);
			textContent.RenderText();
		}
	}

	private void OnResize()
	{
		#region Obliczamy rozmiary naszego GUI w Worldzie

		prevWidth = cam.pixelWidth;
		prevHeight = cam.pixelHeight;
		prevAspect = cam.aspect;

		float sizeHalfY = cam.orthographicSize;
		float sizeHalfX = sizeHalfY * cam.aspect;

		#endregion

		#region Zmiana pozycji i AutoPanela

		Vector3 pos = this.gameObject.transform.position;
		Vector2 camPos = cam.transform.position;
		pos.x = camPos.x;
		pos.y = camPos.y - sizeHalfY;
		this.gameObject.transform.position = pos;
		
		// The panel spans the camera's full width minus the sprite widths of its two end pieces,
		// plus 0.1.
		autoPanel.panelSize.x = (sizeHalfX*2f) - autoPanel.left.sprite.bounds.size.x - autoPanel.right.sprite.bounds.size.x + 0.1f;
		autoPanel.RefreshAll();

		pos = avatarContainer.transform.position;
		float texTransDist = pos.x;
		pos.x = camPos.x - sizeHalfX;
		texTransDist -= pos.x;
		avatarContainer.transform.position = pos;

		textContent.width = autoPanel.panelSize.x - 2;
		textContent.RenderText();

		#endregion

		if(!string.IsNullOrEmpty(rawText))
			RecalculateEffectiveScale();
	}

	public void AddMessage(CommonReferences.EAvatar? avatar, string name, string text, SimpleDelegate action = null)
	{
		TextActionData tad = new TextActionData();
		tad.Text = text;
		tad.Name = name;
		tad.Avatar = avatar;
		tad.Action = action;

		textQueue.Enqueue(tad);
	}

	private void SetText(string text)
	{
		rawText = text;
		int rawLength = rawText.Length;

		timer = 0;
		totalTime = (float)rawLength / LETTERS_PER_SECOND;
		subText = string.Empty;
		
		RecalculateEffectiveScale();
	}

	/// <summary>
	/// Renders the full text with shrink-to-fit at base scale 0.7 to find the scale that fits, then
	/// fixes that scale and redraws the partial text, so letters don't resize while typing
	/// proceeds.
	/// </summary>
	private void RecalculateEffectiveScale()
	{
		textContent.textScale = 0.7f;
		textContent.shrinkToFit = true;
		textContent.SetTextWithRender(this.rawText);
		textContent.textScale = textContent.EffectiveTextScale;
		textContent.shrinkToFit = false;
		textContent.SetTextWithRender(this.subText);
	}

	private void OnClickFullScreenButton()
	{
		if(clickCooldown > 0) return;

		if(timer < totalTime)
		{
			// Leaves one millisecond so the next Update's reveal step reaches the end and renders
			// the full text.
			timer = totalTime - 0.001f;
			clickCooldown = 0.5f;
			return;
		}
		else
		{
			canGetNext = true;
			clickCooldown = 0.5f;

			if(pendingAction != null)
			{
				pendingAction();
				pendingAction = null;
			}
		}
	}
}
