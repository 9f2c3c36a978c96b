/*
 * Turns Unity mouse and touch input into InputEvent objects keyed by mouse button index or finger
 * id, refreshing them once per Update call. Events that start while
 * ButtonScript.IsMouseOverAnyButton is true go to a separate list from the other new events.
 * Entries that get no input for a frame expire and are removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager
{
	private static InputManager instance = null;
	
	private Dictionary<int, InputEvent > events;
	private List<InputEvent > newEvents;
	/// <summary>
	/// These lists hold only events created during the latest Update, because both are cleared at
	/// its start.
	/// </summary>
	private List<InputEvent > secretEvents;
    //Always invalid to avoid "ifs"
    public static InputEvent alwaysInvalidEvent = new InputEvent().invalidate();

	/// <summary>
	/// This must run before Instance is read, because Instance returns null until it does.
	/// </summary>
	public static void CreateIfNullAndReset()
	{
		if(instance == null)
		{
			instance = new InputManager();
		}
		instance.Reset();
	}
	
	public static InputManager Instance
	{
		get
		{
			return instance;
		}
	}

	private InputManager ()
	{
		events = new Dictionary<int, InputEvent>();
		newEvents = new List<InputEvent>();
		secretEvents = new List<InputEvent>();
	}
	
	public void Reset()
	{
		events.Clear();
		newEvents.Clear();
		secretEvents.Clear();
	}

	public void Update ()
	{
		newEvents.Clear();
		secretEvents.Clear();
		bool touched = false;
		// With no touches, mouse buttons 0 and 1 are polled instead.
		int touches = 2;
		touched = Input.touchCount > 0;
		if(touched)
		{
			touches = Input.touchCount;
		}
		
		for(int i = 0; i < touches;i++)
		{
			InputEvent.EventType et = InputEvent.EventType.UNSET;
			Vector2 pos = Vector2.zero;
			if(!touched)
			{
				// The down check must come first, because GetMouseButton is also true on the frame
				// the button goes down. A button with no state skips the rest of the loop, so its
				// event is not refreshed and expires.
				if(Input.GetMouseButtonDown(i))
				{
					et = InputEvent.EventType.DOWN;
				}
				else if(Input.GetMouseButton(i))
				{
					et = InputEvent.EventType.MOVE;
				}
				else if(Input.GetMouseButtonUp(i))
				{
					et = InputEvent.EventType.UP;
				}
				else
				{
					continue;	
				}
				
				pos = Input.mousePosition;
			}
			else
			{
				switch(Input.GetTouch(i).phase)
				{
				case TouchPhase.Began:
					et = InputEvent.EventType.DOWN;
					break;
				case TouchPhase.Moved:
					et = InputEvent.EventType.MOVE;
					break;
				case TouchPhase.Stationary:
					et = InputEvent.EventType.HOLD;
					break;
				case TouchPhase.Ended:
				// Ended, Canceled and any other phase all count as a release.
				case TouchPhase.Canceled:
				default:
					et = InputEvent.EventType.UP;
					break;
				}
				
				pos = Input.GetTouch(i).position;
			}
			
			pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
			pos.y = Mathf.Clamp(pos.y, 0, Screen.height);
			
			// Mouse ids are button indexes and touch ids are finger ids, so mouse button 0 and
			// finger 0 share a key.
			int id = i;
			if(touched)
			{
				id = Input.GetTouch(i).fingerId;
			}

			InputEvent eventObj = null;
			if(!events.ContainsKey(id))
			{
                if (ButtonScript.IsMouseOverAnyButton)
                {
                    eventObj = new InputEvent();
                    events.Add(id, eventObj);
					secretEvents.Add(eventObj);
					eventObj._setInitialPosition(pos);
					eventObj._setDeltaToZero();
                }
                else
                {
					eventObj = new InputEvent();
					events.Add(id, eventObj);
					newEvents.Add(eventObj);
					eventObj._setInitialPosition(pos);
					eventObj._setDeltaToZero();
				}
			}
			else
			{
				eventObj = events[id];
			}
			
			if(eventObj != null)
			{
				eventObj._setEventType(et);
				eventObj._setPosition(pos);
				eventObj._revalidate();
			}
		}
		
		// Keys are gathered first and removed afterwards, because a Dictionary cannot be changed
		// while it is being enumerated.
		List<int> toRemove = null;
		foreach(KeyValuePair<int, InputEvent> pair in events)
		{
			pair.Value._update();
			if(!pair.Value.isValid())
			{
				if(toRemove == null)
				{
					toRemove = new List<int>();
				}
				toRemove.Add(pair.Key);
			}
		}
		
		if(toRemove != null)
		{
			foreach(int id in toRemove)
			{
				events.Remove(id);
			}
		}
	}
	
	public Dictionary<int, InputEvent > GetAllEvents()
	{
		return events;
	}
	
	public List<InputEvent> GetNewEvents()
	{
		return newEvents;
	}

	/// <summary>
	/// Instead of null, this returns alwaysInvalidEvent, so callers can query the result without a
	/// null check.
	/// </summary>
	public InputEvent GetNewEventByNumber(int number)
	{
		if(newEvents.Count > number)
		{
			return newEvents[number];
		}
		return alwaysInvalidEvent;
	}

	public InputEvent GetNewGUIEventByNumber(int number)
	{
		if(secretEvents.Count > number)
		{
			return secretEvents[number];
		}
		return alwaysInvalidEvent;
	}

	public List<InputEvent> GetAllSecretEvents()
	{
		return secretEvents;
	}
	
	/// <summary>
	/// Invalidated events stay in the dictionary. A pointer that is still active is revalidated on
	/// the next Update, and any other event is removed then.
	/// </summary>
	public void InvalidateAll()
	{
		foreach(KeyValuePair<int, InputEvent> pair in events)
		{
			pair.Value.invalidate ();
		}
	}
}
