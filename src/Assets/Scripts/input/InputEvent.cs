/*
 * Tracks one pointer (a mouse button or a touch) across frames: where it started, its last two
 * positions, its current phase and how long it has existed. InputManager writes it through the
 * underscore methods once per frame, and game code reads it through the query methods.
 */
using UnityEngine;

public class InputEvent
{
	public enum EventType
	{
		DOWN,
		UP,
		HOLD,
		MOVE,
		UNSET,
	}
	
	/// <summary>
	/// Each refresh sets this counter back to 2 and every _update takes one off, so an event that
	/// gets no input for one frame reaches 0 and stops being valid.
	/// </summary>
	private const int EVENT_LIFE = 2;
	private const float TAP_TIME_DEFINITION = 0.5f;
	/// <summary>
	/// This is squared so that it can be compared with getDistanceSquared without a square root,
	/// which makes a tap allowed to drift up to 80 units.
	/// </summary>
	private const float TAP_MAX_DISTANCE = 80f*80f;

	private Vector2 initialPosition;
	private Vector2 lastPosition;
	private Vector2 position;
	private int lifeLeft;
	private EventType eventType;
	private EventType prevType;
	private float lifeTime;
	
	public InputEvent ()
	{
		position = Vector2.zero;
		lastPosition = Vector2.zero;
		initialPosition = Vector2.zero;
		lifeLeft = EVENT_LIFE;
		lifeTime = 0f;
	}
	
	public void _setInitialPosition(Vector2 initialPos)
	{
		initialPosition = initialPos;
	}
	
	public void _setPosition( Vector2 position )
	{
		lastPosition = this.position;
		this.position = position;
	}
	
	/// <summary>
	/// Setting both positions to the start point makes the first getDeltaPosition 0 rather than the
	/// distance from the origin.
	/// </summary>
	public void _setDeltaToZero()
	{
		lastPosition = position = initialPosition;
	}
	
	public void _revalidate()
	{
		lifeLeft = EVENT_LIFE;
	}
	
	/// <summary>
	/// An UP phase is reported for a single frame: after it has been seen, the next call clears the
	/// type to UNSET.
	/// </summary>
	public void _update()
	{
		lifeLeft--;
		lifeTime += Time.unscaledDeltaTime;
		if(prevType == EventType.UP)
		{
			eventType = EventType.UNSET;
		}
		prevType = eventType;
	}
	
	public void _setEventType(EventType newEventType)
	{
		eventType = newEventType;
	}
	
	public Vector2 getPosition()
	{
		return position;
	}
	
	public Vector2 getPreviousPosition()
	{
		return lastPosition;
	}
	
	public Vector2 getDeltaPosition()
	{
		return position - lastPosition;
	}
	
	public bool isValid()
	{
		return lifeLeft > 0;
	}
	
	public bool onDown()
	{
		return eventType == EventType.DOWN;	
	}
	
	public bool onUp()
	{
		return eventType == EventType.UP;
	}
	
	public bool onHold()
	{
		return eventType == EventType.HOLD || eventType == EventType.MOVE;
	}
	
	public bool onMove()
	{
		return eventType == EventType.MOVE;
	}
	
	/// <summary>
	/// A tap is a release less than 0.5 unscaled seconds after creation that lands within 80 units
	/// of the start point.
	/// </summary>
	public bool onTap()
	{
		return onUp() &&
			lifeTime < TAP_TIME_DEFINITION &&
			getDistanceSquared() < TAP_MAX_DISTANCE;
	}
	
	public float getDistanceSquared()
	{
		Vector2 diff = initialPosition - position;
		return diff.x * diff.x + diff.y * diff.y;
	}
	
	public bool isSet()
	{
		return eventType != EventType.UNSET;
	}
	
	public InputEvent invalidate()
	{
		lifeLeft = 0;
		eventType = EventType.UNSET;
		return this;
	}
}
