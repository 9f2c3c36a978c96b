/*
 * Shows a blocking screen shield for a queue of lock requests, one at a time in creation order.
 * Create enqueues a LockItem, which the caller configures and later releases. Each AutoUpdate
 * displays the head item's text, shield colour, spinner and depth and counts down its minimal
 * time. Once the item is both released and past that time, AutoUpdate dequeues it, fires its
 * callback and moves on. With nothing queued, the shield object is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class LockItem {
	
	public	Color			 textColor;
	public	Color			 shieldColor;
	public	string			 text;
	public	float			 minimalTime;
	public	float			 characterSize;
	public	bool			 showSnake;

	public	SimpleDelegate	 uponRelease;

	public 	float			 z;
	
	private bool			 locked;

	public LockItem() {
		textColor													= Color.white;
		shieldColor													= new Color( 0f, 0f, 0f, 0.8f );
		text														= string.Empty;
		minimalTime													= 1f;
		characterSize												= 0.08f;
		showSnake													= true;
		locked														= true;
		z															= 0.0101f;
	}

	// Release the lock
	public void Release() {
		locked														= false;
	}
	
	// Check if the lock has been released or didn't hit the minimal time
	public bool IsLocked() {
		// A lock lasts at least minimalTime: with the default 1 s, a lock released after 0.3 s
		// stays shown until the rest of that second has passed while it is current.
		return locked || minimalTime > 0f;
	}
}


public class GlobalLock : MonoBehaviour, IAutoUpdatable {

	public TextBox					label;
	public SpriteRenderer			shield;
	public GameObject				snake;

	private bool					isInitialized;

	private static					GlobalLock instance;
	private							Queue<LockItem> allLocks;
	private							LockItem currentLock;

	private void Start() {
		Init();
	}

	public void Init() {
		// The guard lets GUIScript's Awake and this Start both call Init without resetting the
		// queue.
		if( !isInitialized ) {
			instance												= this;
			allLocks												= new Queue<LockItem>();
			currentLock												= null;
			AutoUpdater.Register( this );
			isInitialized											= true;
		}
	}

	public void AutoUpdate() {

		// Check if a lock is created
		if( allLocks.Count == 0 ) {
			gameObject.SetActive( false );
			return;
		}

		// Get the first one lock
		if( currentLock == null ) 									currentLock = allLocks.Peek();

		// Apply a lock logic
		label.SetText( currentLock.text );
		label.RenderText();
		shield.color												= currentLock.shieldColor;
		snake.SetActive( currentLock.showSnake );
		gameObject.SetActive( true );
		transform.localPosition										= new Vector3( transform.localPosition.x, transform.localPosition.y, currentLock.z );

		currentLock.minimalTime										-= Time.deltaTime;

		// Apply a release logic
		if( !currentLock.IsLocked() ) {
			allLocks.Dequeue();
			if( currentLock.uponRelease != null )					currentLock.uponRelease();
			currentLock												=  null;
		}
	}

	// Try to craete a new lock
	public static LockItem Create() {

		LockItem lockItem											= new LockItem();
		// Create needs Init to have run first, so that instance and its queue exist.
		instance.allLocks.Enqueue( lockItem );

		return lockItem;
	}
}
