/*
 * Keeps at most one input object per input type for each actor, creates and initialises those
 * objects, and passes per-frame and bulk calls on to them. Update drives only active inputs, while
 * ReleaseAll, Clear and the touch-specific calls reach every stored input. ChangeActor moves an
 * actor's whole set of inputs under a new actor key and rebuilds the input of the given type.
 * lockInput is only stored here.
 */
using System.Collections.Generic;
using System;

namespace Valtevik.GameInput
{
	public class GameInputManager
	{
		/// <summary>
		/// The outer key is the actor and the inner key is typeof(T) as passed by the caller, so an
		/// input can only be found again under that exact type argument.
		/// </summary>
		private Dictionary<Actor, Dictionary<Type, BaseGameInput>> _actorInputs = new Dictionary<Actor, Dictionary<Type, BaseGameInput>>();
		
		public GameInputManager ()
		{
		}
		
		public bool lockInput { get; set; }

		public void AddInput<T> (Actor actor, bool active = false) where T : BaseGameInput, new()
		{
			Dictionary<Type, BaseGameInput> dicInputs;
			if (!_actorInputs.TryGetValue(actor, out dicInputs)) {
				dicInputs = new Dictionary<Type, BaseGameInput>();
				_actorInputs.Add(actor, dicInputs);
			}

			Type type = typeof(T);
			BaseGameInput input;
			// A second AddInput with the same T keeps the existing instance, does not run Init
			// again, and only updates its active flag below.
			if (!dicInputs.TryGetValue(type, out input)) {
				// Init runs after gameInputManager and actor are assigned, so Init can use both.
				input = new T ();
				input.gameInputManager = this;
				input.actor = actor;
				input.Init();
				dicInputs.Add(type, input);
			}

			input.active = active;
		}

		public void ChangeActor<T> (Actor currentActor, Actor newActor, bool active) where T : BaseGameInput, new()
		{
			Dictionary<Type, BaseGameInput> dicInputs;
			// If currentActor has no inputs, nothing happens and newActor gets no inputs.
			if (!_actorInputs.TryGetValue(currentActor, out dicInputs)) {
				return;
			}

			Type type = typeof(T);
			BaseGameInput oldInput;
			if (dicInputs.TryGetValue(type, out oldInput)) {
				// Only the input of type T is rebuilt for newActor. Other inputs in the same table
				// move under the new key but keep their old actor property.
				oldInput.Destroy();
			}
			BaseGameInput input = new T ();
			input.gameInputManager = this;
			input.actor = newActor;
			input.Init();
			input.active = active;

			dicInputs[type] = input;

			// Removing the old key first lets newActor equal currentActor. Add throws if a
			// different newActor already has a table.
			_actorInputs.Remove(currentActor);
			_actorInputs.Add(newActor, dicInputs);
		}

		/// <summary>
		/// Returns false when the actor or the type has not been registered.
		/// </summary>
		public bool ActivateInput <T> (Actor actor, bool active) where T : BaseGameInput
		{
			T input = GetInput<T>(actor);
			if (input == null) {
				return false;
			}

			input.active = active;
			return true;
		}

		public void Update ()
		{
			// operate each actor's input
			foreach (var actorInput in _actorInputs) {
				// Each input's Update runs while these dictionaries are being enumerated, so it
				// must not add or remove inputs through the manager, or the enumeration throws.
				foreach (var input in actorInput.Value) {
					if (input.Value.active) {
						input.Value.Update();
					}
				}
			}
		}
		
		public void ReleaseAll ()
		{
			foreach (var actorInput in _actorInputs) {
				foreach (var input in actorInput.Value) {
					// Every input is called, and each one skips the work itself when it is
					// inactive.
					input.Value.ReleaseAll();
				}
			}
		}

		public void StopControl ()
		{
			foreach (var actorInput in _actorInputs) {
				foreach (var input in actorInput.Value) {
					// Only TouchGameInput and its subclasses, such as KeyboardGameInput, respond
					// to this call.
					var touchInput = input.Value as TouchGameInput;
					if (touchInput != null) {
						touchInput.OnReleaseControlMove();
					}
				}
			}
		}
		
		public void CallDragMove ()
		{
			foreach (var actorInput in _actorInputs) {
				foreach (var input in actorInput.Value) {
					var touchInput = input.Value as TouchGameInput;
					if (touchInput != null) {
						touchInput.CallDragMove();
					}
				}
			}
		}
		
		public bool CheckKeyDirect (bool left, bool right, bool forward, bool back)
		{
			foreach (var actorInput in _actorInputs) {
				foreach (var input in actorInput.Value) {
					BaseGameInput gameInput = input.Value;
					if (gameInput != null) {
						// Stops at the first input that returns true, in dictionary enumeration
						// order.
						if (gameInput.CheckKeyDirect(left, right, forward, back)) {
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		public void Clear ()
		{
			foreach (var actorInput in _actorInputs) {
				foreach (var input in actorInput.Value) {
					// Each input is destroyed before the tables are emptied.
					input.Value.Destroy();
				}
				actorInput.Value.Clear();
			}

			_actorInputs.Clear();
		}
		
		public void Dispose ()
		{
			Clear();

			// Also disposes the shared ButtonManager singleton after every input has been
			// destroyed.
			ButtonManager.instance.Dispose();
		}

		private T GetInput <T> (Actor actor) where T : BaseGameInput
		{
			Dictionary<Type, BaseGameInput> dicInputs;
			if (!_actorInputs.TryGetValue(actor, out dicInputs)) {
				return null;
			}

			Type type = typeof(T);
			BaseGameInput input;
			if (!dicInputs.TryGetValue(type, out input)) {
				return null;
			}

			return input as T;
		}
	}
}
