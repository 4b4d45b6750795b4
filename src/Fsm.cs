/*
 * Generic finite state machine whose states are nested StateBase objects bound to an owner.
 * SetNextState queues a state, and ChangeState later exits the current state and enters the queued
 * one; SetState switches at once. Update applies any pending change, runs the current state's
 * Update unless paused, and then applies any change requested during that Update, so the new state
 * is entered within the same call.
 */
using UnityEngine;

public class Fsm<T>
{
    #region private members	
    /// <summary>
    /// Only the current state's Update is skipped; pending transitions are still applied while
    /// paused.
    /// </summary>
    bool _pause;
    #endregion

    public Fsm(T owner, StateBase[] states, StateBase initialState)
    {
        Owner = owner;
        // Only states in this array receive the owner and machine references; a state not listed
        // keeps null references.
        foreach (StateBase state in states)
        {
            state.Init(Owner, this);
        }

        // The initial state is only queued, so its OnEnterState runs on the first Update rather
        // than in the constructor.
        NextState = initialState;
        PreviousState = null;
        CurrentState = null;

        _pause = false;
    }

    public T Owner { get; protected set; }

    /// <summary>
    /// Accessor to the current state
    /// </summary>
    public StateBase CurrentState { get; protected set; }

    /// <summary>
    /// Accessor to the previous state
    /// </summary>
    public StateBase PreviousState { get; protected set; }
    public StateBase NextState { get; protected set; }

    public class StateBase
    {
        protected T _owner;
        protected Fsm<T> _fsm;

        public virtual void Init(T owner, Fsm<T> fsm)
        {
            _owner = owner;
            _fsm = fsm;
        }

        public virtual void OnEnterState()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void OnExitState()
        {
        }
    }

    /// <summary>
    /// This must be called by derived class to update current state
    /// @REMARKS: Don't forget to Resume/Pause to skip update
    /// </summary>
    public void Update()
    {
        ChangeState();

        if (CurrentState != null && !_pause)
        {
            CurrentState.Update();
        }

        ChangeState();
    }

    /// <summary>
    /// Change state
    /// </summary>
    public void ChangeState()
    {
        if (NextState == null)
            return;

        // On the first transition PreviousState stays null.
        PreviousState = CurrentState;

        if (CurrentState != null)
            CurrentState.OnExitState();

        CurrentState = NextState;
        // Cleared before OnEnterState, so a SetNextState call made inside OnEnterState is kept.
        NextState = null;
        CurrentState.OnEnterState();
    }

    /// <summary>
    /// SetState immediately changes the state.
    /// @Remarks: Do not use exept cleaning up states
    /// </summary>
    /// <param name="state">State.</param>
    public void SetState(StateBase state)
    {
        // Exit and enter run synchronously here, and any pending NextState is dropped.
        PreviousState = CurrentState;

        if (CurrentState != null)
            CurrentState.OnExitState();

        CurrentState = state;
        NextState = null;
        CurrentState.OnEnterState();
    }

    public void SetNextState(StateBase state)
    {
        // This overwrites any earlier pending state; passing null cancels the pending transition.
        NextState = state;
    }

    public void Pause()
    {
        _pause = true;
    }

    public void Resume()
    {
        _pause = false;
    }
}
