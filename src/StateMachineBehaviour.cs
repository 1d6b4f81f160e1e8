/*
 * Base component that forwards state queries and changes to a StateMachineEngine, adding one to
 * the same GameObject the first time StateMachine is read; Initialize passes this behaviour to the
 * engine.
 */
using UnityEngine;
using System;
public class StateMachineBehaviour : MonoBehaviour {
	
    StateMachineEngine _stateMachine = null;
    public StateMachineEngine StateMachine
    {
        get
        {
            if (_stateMachine == null)
            {
                _stateMachine = gameObject.AddComponent<StateMachineEngine>();
            }
            return _stateMachine;
        }
    }

    public Enum GetState()
    {
        return StateMachine.GetState();
    }

    protected void Initialize<T>()
    {
        StateMachine.Initialize<T>(this);
    }

    protected void ChangeState(Enum newState)
    {
        StateMachine.ChangeState(newState);
    }
}
