using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Runs an owner's state methods: for the current state S it calls S_Enter when S is entered,
/// S_Update and S_FixedUpdate each frame, and S_Exit when S is left. Missing methods are skipped.
/// </summary>
public class StateMachineEngine : MonoBehaviour {
	class StateMethods {
		public Action enter;
		public Action update;
		public Action fixedUpdate;
		public Action exit;
	}

	Dictionary<Enum, StateMethods> _states = new Dictionary<Enum, StateMethods>();
	Enum _currentState;
	StateMethods _current;

	public void Initialize<T>(MonoBehaviour owner) {
		_states.Clear();
		foreach (T value in Enum.GetValues(typeof(T))) {
			Enum state = (Enum)(object)value;
			StateMethods methods = new StateMethods();
			methods.enter = Find(owner, state + "_Enter");
			methods.update = Find(owner, state + "_Update");
			methods.fixedUpdate = Find(owner, state + "_FixedUpdate");
			methods.exit = Find(owner, state + "_Exit");
			_states[state] = methods;
		}
	}

	static Action Find(MonoBehaviour owner, string name) {
		MethodInfo method = owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		return method == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
	}

	public Enum GetState() {
		return _currentState;
	}

	public void ChangeState(Enum newState) {
		if (_current != null && _current.exit != null) {
			_current.exit();
		}
		_currentState = newState;
		_current = _states[newState];
		if (_current.enter != null) {
			_current.enter();
		}
	}

	void Update() {
		if (_current != null && _current.update != null) {
			_current.update();
		}
	}

	void FixedUpdate() {
		if (_current != null && _current.fixedUpdate != null) {
			_current.fixedUpdate();
		}
	}
}
