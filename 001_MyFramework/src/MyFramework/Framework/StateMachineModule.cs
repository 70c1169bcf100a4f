/*
 * Runs a finite state machine for its owner. Named states are registered with AddState, setState
 * switches between them, and Process runs the current state each frame and follows its Success or
 * Failure name. One StateData object is shared by every state and is refreshed with the owner,
 * time and machine before each call. setState must select a state before the first Process, since
 * Process calls the current state directly.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
  public class StateMachineModule : ProcessModule
  {
    #region Data

    public class StateData
    {
      public ModuleObject obj;
      public StateMachineModule stateMachine;
      public float time;
      public Vector3 destination = Vector3.Zero;
      public int target = -1;
      public int secondaryTarget = -1;
      public int source = -1;
      public bool flag = false;

      /// <summary>
      /// Resets only the three index fields; destination, flag and time keep their values.
      /// </summary>
      public void clearActiveStatus()
      {
        target = -1;
        secondaryTarget = -1;
        source = -1;
      }
    }

    #endregion

    #region State Classes

    public class State
    {
      private string name;
      private string success;
      private string failure;

      public State(string n, string s, string f)
      {
        name = n;
        success = s;
        failure = f;
      }

      public string Name
      {
				get { return name; }
      }
      public string Success
      {
				get { return success; }
      }
      public string Failure
      {
				get { return failure; }
      }

      public virtual void Init(StateData data)
      {
      }

      public enum EProcessType
      {
        EContinue, ESuccess, EFailure
      }

      /// <summary>
      /// A state that does not override Process fails at once and moves to its Failure state.
      /// </summary>
      public virtual EProcessType Process(StateData data)
      {
        return EProcessType.EFailure;
      }

      public virtual void Deinit(StateData data)
      { }
    }

    #endregion

    #region Super State

    public class SuperState : State
    {
      private StateMachineModule stateMachineModule;

      public SuperState(string n, string s, string f)
        : base(n, s, f)
      { }

      public StateMachineModule StateMachine
      {
        get
        {
          return stateMachineModule;
        }
        set
        {
          stateMachineModule = value;
        }
      }

      /// <summary>
      /// The base result is discarded and EContinue is always returned, so a super state never
      /// leaves by itself; it only drives its nested machine with the same frame time.
      /// </summary>
      public override EProcessType Process(StateData data)
      {
        base.Process(data);
        if (stateMachineModule != null)
        {
          stateMachineModule.Process(data.time);
        }
        return EProcessType.EContinue;
      }
    }

    #endregion

    // Module  
    private State current;
    private List<State> states = new List<State>(32);
    private StateData stateData = new StateData();

    public StateMachineModule(ModuleObject obj)
      : base(obj)
    {

    }

		#region Deinit

		public override void Deinit()
    {
      if (current != null)
      {
        current.Deinit(stateData);
        current = null;
      }
      if (states != null)
      {
        states.Clear();
        states = null;
      }
      base.Deinit();
    }

		#endregion

		#region Public Methods

		public StateData Data
    {
      get
      {
        return stateData;
      }
      set
      {
        stateData = value;
      }
    }

    /// <summary>
    /// With duplicate names, the first state added wins.
    /// </summary>
    private State getState(string name)
    {
      foreach (State state in states)
      {
        if (name == state.Name)
          return state;
      }
      return null;
    }

    public void setState(string name)
    {
      // Re-selecting the current state does nothing, so a state whose Success or Failure names
      // itself is not re-initialised.
      if (current != null && current.Name == name)
        return;

      State next = getState(name);
      // An unknown name leaves the current state running.
      if (next != null)
      {
        if (current != null)
          current.Deinit(stateData);

        current = next;
        // obj and stateMachine are filled in before Init because Process may not have run yet.
        stateData.obj = owner;
        stateData.stateMachine = this;
        current.Init(stateData);
      }
    }

    public void AddState(State state)
    {
      states.Add(state);
    }

    public override void Process(float time)
    {
      base.Process(time);
      stateData.obj = owner;
      stateData.time = time;
      stateData.stateMachine = this;

      switch (current.Process(stateData))
      {
        case State.EProcessType.EFailure:
          setState(current.Failure);
          break;
        case State.EProcessType.ESuccess:
          setState(current.Success);
          break;
        default:
          break;

      }
    }
  }

	#endregion
}
