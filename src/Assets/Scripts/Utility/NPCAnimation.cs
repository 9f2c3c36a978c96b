/*
 * Base for NPCs whose sprite plays a per-state list of frames, each frame with its own time. Start
 * builds the state lookup from the serialized pairs and enters IDLE, which shows the first sprite.
 * Update advances frames, lets subclasses change state on rare updates through UpdateState, and
 * reports each wrap through OnLoop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class NPCAnimation : MonoBehaviour
{
	public enum NPCState
	{
		IDLE,
		ACTIVE,
		DANCE1,
		DANCE2,
		DANCE3,
		DANCE4
	}

	[Serializable]
	public class TimedFrame
	{
		public float time;
		public Sprite Sprite;
		public bool flip;
	}

	[Serializable]
	public class StatePair
	{
		public NPCState Key;
		public TimedFrame[] Value;
	}

	public List<StatePair> rawFrames;
	Dictionary<NPCState, TimedFrame[]> framesDict;
	public SpriteRenderer spriteRenderer;
	public Vector3 positionOnStart;
	NPCState currentState;
	public NPCState CurrentState
	{
		get{return currentState;}
		// Restarts at frame 0 of the new state; a state missing from the lookup throws here.
		set
		{
			currentState = value;
			floatingFrame = 0;
			currentFrame = 0;
			currentStateFrames = framesDict[currentState];
			spriteRenderer.sprite = currentStateFrames[currentFrame].Sprite;
		}
	}
	TimedFrame[] currentStateFrames;

	protected int currentFrame;
	protected float floatingFrame;

	void Start()
	{
		transform.localPosition = positionOnStart;
		
		framesDict = new Dictionary<NPCState, TimedFrame[]>();
		foreach (StatePair pair in rawFrames)
		{
			// A duplicate key in rawFrames throws here.
			framesDict.Add(pair.Key, pair.Value);
		}
		rawFrames = null;
		CurrentState = NPCState.IDLE;
		OnStart();
	}

	protected virtual void OnStart(){}

	protected void Update ()
	{
		if (CoreScript.DoRareUpdate)
			UpdateState();
		
		// Speed is the reciprocal of the current frame's time, so time 0.25 advances one frame
		// every 0.25 s.
		floatingFrame += Time.deltaTime * (1f / currentStateFrames[currentFrame].time);
		int frameNum = Mathf.FloorToInt(floatingFrame);
		if (frameNum >= currentStateFrames.Length)
		{
			floatingFrame -= currentStateFrames.Length;
			frameNum = 0;
			OnLoop();
		}
		
		if (currentFrame != frameNum)
		{
			currentFrame = frameNum;
			spriteRenderer.sprite = currentStateFrames[currentFrame].Sprite;
			
			spriteRenderer.transform.localRotation = currentStateFrames[currentFrame].flip ? Quaternion.Euler(0,-180,0) : Quaternion.Euler(0,0,0);
		}
	}

	protected abstract void UpdateState();

	protected virtual void OnLoop(){}
}
