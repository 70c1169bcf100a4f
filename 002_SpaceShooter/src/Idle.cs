/*
 * A state machine state that does nothing: Process returns EContinue on every call, and the
 * constructor passes its three strings to the base.
 */
using System;
using MyFramework;

namespace SpaceShooter
{
    class Idle : StateMachineModule.State
    {
        public Idle(String n, String s, String f) : base(n, s, f) { }
        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            return StateMachineModule.State.EProcessType.EContinue;
        }
    }
}
