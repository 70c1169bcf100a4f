/*
 * MoveStraightAlongFacing moves a ship by a fixed velocity captured in Init from its forward
 * direction and speed. FollowGroupLeader builds on it. Each Process places the ship at its
 * formation slot relative to the leader, faces it along the leader's heading, recomputes the
 * velocity and then moves it. Once the leader has a target, the follower copies it and succeeds
 * instead. On exit the follower passes its own target to an idle leader and reactivates its
 * pickTarget module.
 */
using MyFramework;

namespace SpaceShooter
{
    class MoveStraightAlongFacing : StateMachineModule.State
    {
        protected float speed;
        /// <summary>
        /// Holds a velocity (forward × speed), not a unit direction.
        /// </summary>
        protected Microsoft.Xna.Framework.Vector3 facing = Microsoft.Xna.Framework.Vector3.Zero;

        public MoveStraightAlongFacing(string n, string s, string f, float spd)
            : base(n, s, f)
        {
            speed = spd;
        }

        public override void Init(StateMachineModule.StateData data)
        {
            base.Init(data);
            facing = data.obj.World.Forward;
            facing *= speed;
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            // The base result is ignored; this state never finishes on its own.
            base.Process(data);

            data.obj.World *= Microsoft.Xna.Framework.Matrix.CreateTranslation(facing * data.time);

            return EProcessType.EContinue;
        }
    }

    class FollowGroupLeader : MoveStraightAlongFacing
    {
        private ObjectFactory.SmallShipInfo.GroupInfo groupInfo;
        private PickTargetModule pickTarget;
        private float originalSpeed;

        public FollowGroupLeader(string n, string s, string f, float spd, ObjectFactory.SmallShipInfo.GroupInfo info, PickTargetModule pickTargetModule)
            : base(n, s, f, spd)
        {
            groupInfo = info;
            originalSpeed = spd;
            pickTarget = pickTargetModule;
        }

        public override void Deinit(StateMachineModule.StateData data)
        {
            // The target is passed on only when this ship has one, the leader object still exists,
            // and the leader has none; the leader is then switched to "attacked".
            if (data.target >= 0)
            {
                ModuleObject leader = ModuleObject.GetObject(groupInfo.leader);
                if (leader != null)
                {
                    if (groupInfo.leaderStateMachine.Data.target < 0)
                    {
                        groupInfo.leaderStateMachine.Data.target = data.target;
                        groupInfo.leaderStateMachine.setState("attacked");
                    }
                }
            }

            // Runs on every exit, so pickTarget must be non-null when the state is built.
            pickTarget.Active = true;
            base.Deinit(data);
        }

        public override StateMachineModule.State.EProcessType Process(StateMachineModule.StateData data)
        {
            ModuleObject leader = ModuleObject.GetObject(groupInfo.leader);

            if (leader != null)
            {
                if (groupInfo.leaderStateMachine.Data.target >= 0)
                {
                    data.target = groupInfo.leaderStateMachine.Data.target;
                    return EProcessType.ESuccess;
                }

                // The offset is in the leader's local space. The aim point lies 2 units ahead
                // along the leader's forward, so the follower matches the leader's heading. The
                // slot is pulled back 0.5 units before the base moves the ship forward by facing ×
                // time.
                Microsoft.Xna.Framework.Vector3 pos = Microsoft.Xna.Framework.Vector3.Transform(groupInfo.offset, leader.World);
                Microsoft.Xna.Framework.Vector3 target = pos;
                target += leader.World.Forward * 2;

                pos -= leader.World.Forward * 0.5f;

                Microsoft.Xna.Framework.Matrix m = Microsoft.Xna.Framework.Matrix.CreateLookAt(pos, target, data.obj.World.Up);
                m = Microsoft.Xna.Framework.Matrix.Invert(m);
                m.Translation = pos;
                data.obj.World = m;
                facing = data.obj.World.Forward;
                // If the leader object no longer exists, this block is skipped and the ship keeps
                // flying along its last facing.
                facing *= speed;
            }

            return base.Process(data);
        }
    }
}
