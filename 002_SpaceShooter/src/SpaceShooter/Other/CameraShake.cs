using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
    /// <summary>
    /// Single shared set of camera shakes. All live shakes are combined into one rotation by
    /// CalculateShake.
    /// </summary>
    internal class CameraShake
    {
        private List<Shake> list = new List<Shake>(12);
        private List<Shake> toRemove = new List<Shake>(12);

        private Shake getShake(int id)
        {
            foreach (Shake shake in list)
            {
                if (id == shake.id)
                {
                    return shake;
                }
            }

            return null;
        }

        public int AddGlobalShake(float timeout, float speed, float amount)
        {
            Shake shake = new Shake();
           
            shake.amount = amount;
            shake.timeout = timeout;
            shake.lifeTime = timeout;
            shake.speed = speed;
            list.Add(shake);

            // Ids start at 1 and are never reused, so 0 can serve as "no shake".
            return shake.id;
        }

        //set a shake to a persistent state where amount doesn't time out. This
        //allows you to change the intensity.
        public void SetShakePersistence(int id, float amount)
        {
            // The id must be live: getShake returns null for an unknown id, and this method
            // dereferences the result unchecked.
            Shake shake = getShake(id);
            shake.persistent = true;
            shake.persistentPercentage = amount;
        }

        //fade out a global shake
        public void FadeGlobalShake(int id, float time)
        {
            Shake shake = getShake(id);

            if (shake != null)
            {
                shake.persistent = false;
                // Setting lifeTime to twice the timeout starts the curve at its peak, so the shake
                // fades from full to zero. For example, time 0.5 gives a ratio of 0.5 and
                // sin(pi/2) = 1.
                shake.lifeTime = time * 2;
                shake.timeout = time;
            }
        }

        //stop a global shake
        public void RemoveGlobalShake(int id)
        {
            Shake shake = getShake(id);

            if (shake != null)
            {
                list.Remove(shake);
            }
        }

        
        public void Process(float time)
        {
            if (list.Count > 0)
            {
                foreach (Shake shake in list)
                {
                    shake.Process(time);
                }

                //if they have timed out they are finished, mark them for removal
                foreach (Shake shake in list)
                {
                    // Persistent shakes are never removed here. Only RemoveGlobalShake ends them.
                    if (!shake.persistent && (shake.timeout <= 0))
                    {
                        // Removal is deferred because list cannot change while it is being
                        // enumerated.
                        toRemove.Add(shake);
                    }
                }

                //remove the finished shakes
                if (toRemove.Count > 0)
                {
                    foreach (Shake shake in toRemove)
                    {
                        list.Remove(shake);
                    }
                    toRemove.Clear();
                }
            }
        }

        public Matrix CalculateShake()
        {
            Matrix mat = Matrix.Identity;
            foreach (Shake shake in list)
            {
                // With no shakes, the result stays Identity.
                mat *= Matrix.CreateFromYawPitchRoll(shake.shake.X, shake.shake.Y, shake.shake.Z);
            }

            return mat;
        }
        
        private class Shake
        {
            static int ID;
            public float timeout;
            public float speed;
            public float amount;
            public float lifeTime = 0;
            public float persistentPercentage = 0;

            //the shake is represented by a 3d angle. It can be fed directly as Yaw, Pitch, Roll to Matrix.CreateFromYawPitchRoll();
            public Vector3 shake = Vector3.Zero;
            private float angle = 0;

            public int id;
            public bool persistent;

            public Shake()
            {
                // The static counter is pre-incremented and shared by every shake, so the first id
                // is 1.
                id = ID = ID + 1;
            }

            public void Process(float time)
            {
                float shakeScale = 0;
                
                if (persistent)
                {
                    shakeScale = persistentPercentage;
                    angle += speed * time;

                }
                else
                {
                    // Once the timeout has run out, shakeScale stays 0, so the angles go to zero
                    // before the shake is removed.
                    if (timeout > 0)
                    {
                        timeout -= time;
                        angle += speed * time;

                        //a bell curve from 0 to 1 to 0, how hard the shake happens will be dependant on shakeScale
                        shakeScale = timeout / lifeTime;
                        // For example, timeout 0.25 of a lifeTime of 1 gives sin(0.25 * pi), about
                        // 0.71.
                        shakeScale = (float)Math.Sin(Math.PI * shakeScale);
                    }
                }

                //these calculations describe a circle when projected onto the x/y plane
                shake.X = (float)Math.Cos(angle) * amount * shakeScale;
                shake.Y = (float)Math.Sin(angle) * amount * shakeScale;
                shake.Z = (float)Math.Cos(angle) * amount * shakeScale;
            }
        }

        public static CameraShake instance = new CameraShake();
    }
}
