using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// This <c>TouchMiddleware</c> class filters out any touches that are over UI 
/// game objects.  Basicaly, if UI should receive the touch, block it here.
/// 
/// If you are not using the built-in Unity UI in your app, don't use this
/// <c>TouchMiddleware</c>.
/// </summary>
public class EventSystemMiddleware : TouchFixMiddleware
{
	/// <summary>
	/// Ids of touches that passed over UI at any point since their last StartTouch.
	/// </summary>
	readonly HashSet<int> modifiedTouches = new HashSet<int>();
	
	bool blockingCheck = true;
	EventSystem eventSystem;

	public EventSystemMiddleware(ITouchHandler target) : base(target)
	{
		
	}

	public EventSystemMiddleware(ITouchHandler target, EventSystem eventSystem) : base(target)
	{
		this.eventSystem = eventSystem;
	}

	public bool BlockingCheck
	{
		get { return blockingCheck; }
		set { blockingCheck = value; }
	}

	public EventSystem EventSystem
	{
		// Falls back to EventSystem.current when none is set or the one set has been destroyed.
		get { return eventSystem ? eventSystem : EventSystem.current; }
		set { eventSystem = value; }
	}

	protected override void HandleTouch (Vector3 screenPoint, int touchId, TouchState state)
	{
		// The base state is split from the extra flag bits so the flags pass through unchanged.
		TouchState baseState = state & TouchState.NormalStateMask;
		TouchState flags = state & ~TouchState.NormalStateMask;

		// Clear any modified state when we've reached the start state.
		if (baseState == TouchState.StartTouch)
			modifiedTouches.Remove(touchId);

		EventSystem evtSystem = EventSystem;
		if (blockingCheck && evtSystem && evtSystem.IsPointerOverGameObject(touchId))
		{
			modifiedTouches.Add(touchId);
			// A touch over UI reaches the target as NotTouching, so the target never acts on it.
			state = TouchState.NotTouching;
		}
		else
		{
			state = baseState;
		}
		
		// Once a touch has hit UI it stays Modified until it ends, even after it moves off the UI.
		if (modifiedTouches.Contains(touchId))
			state |= TouchState.Modified;
		
		base.HandleTouch(screenPoint, touchId, state | flags);
	}

	public bool IsTouchModified(int touchId)
	{
		return modifiedTouches.Contains(touchId);
	}
}
