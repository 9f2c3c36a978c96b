/*
 * Base for sprite frame animations. Start settles whether to play, caches the SpriteRenderer,
 * shows frame 0 and then calls the subclass hook OnStart. Each frame, Update calls the subclass's
 * AnimationUpdate only while Play is true.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public abstract class AbstractAnimation : MonoBehaviour
{
	public bool Autostart = true;
	[Range(0f, 60f)]
	public float FramesPerSecond = 8f;

	public Sprite[] Frames;
	protected int currentFrame;
	protected float floatingFrame;
	private bool play;

	/// <summary>
	/// Set only through Play, so a value assigned before Start is kept instead of Autostart.
	/// </summary>
	private bool playSetByUser = false;

	public bool Play
	{
		get
		{
			return play;
		}
		set
		{
			play = value;
			playSetByUser = true;
		}
	}

	protected SpriteRenderer spriteRenderer;

	private void Start()
	{
		if (!this.playSetByUser)
		{
			this.play = this.Autostart;
		}
		this.spriteRenderer = this.GetComponent<SpriteRenderer>();
		// An empty Frames array stops start-up with an exception, before OnStart runs.
		if (this.Frames.Length == 0)
		{
			throw new UnityException("Frame count is zero. Add frames to this animation or remove it from game.");
		}
		this.currentFrame = 0;
		this.spriteRenderer.sprite = this.Frames[this.currentFrame];
		this.OnStart();
	}

	protected virtual void OnStart()
	{

	}

	protected abstract void AnimationUpdate();

	private void Update()
	{
		if (this.Play)
		{
			this.AnimationUpdate();
		}
	}
}
