/*
 * Dispatches events through a flat table of handlers indexed by state times event count plus
 * event. With 4 events, state 2 and event 1 use slot 9. Handlers change state themselves, and
 * unassigned pairs are ignored.
 */
using UnityEngine;
using System;

public class StateMachine
{
	private int _nrOfStates;
	private int _nrOfEvents;
	
	private Action[] _actions;
	
	private int _state;
	public int state
	{
		get{ return _state;}
		set{ _state = value;}
	}
	
	public StateMachine(int numberOfStates, int numberOfEvents)
	{
		_nrOfStates = numberOfStates;
		_nrOfEvents = numberOfEvents;
		
		_actions = new Action[_nrOfStates * _nrOfEvents];
	}

	public void AddEventHandler(int forEvent, int inState, Action action)
	{
		// Replaces any handler already set for that pair. Events must stay below numberOfEvents,
		// or they land in the next state's row.
		_actions[inState * _nrOfEvents + forEvent] = action;
	}
	
	public void HandleEvent(int theEvent)
	{
		if( _actions[_state * _nrOfEvents + theEvent] != null)
		{
			_actions[_state * _nrOfEvents + theEvent]();
		}
	}
}
