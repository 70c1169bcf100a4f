/*
 * Builds a portal object. The constructor picks a gate count from progression. Init lays out one
 * white mesh at the origin plus that many gates in a chain, each one a further
 * translate-and-rotate step from the last. Each gate's colour pulse starts 0.1 s later than the
 * previous one, and each gate gets a GateModule at its world position. Gate entries are passed on
 * to the PortalModule.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MyFramework;

namespace SpaceShooter
{
    class Portal : ModuleObject
    {
        public const int MaxUpgrades = 2;

        private PortalModule portalModule = null;

        private Color color = Color.White;

        public Portal(Color col, bool clusterPortal)
        {
            float value = PersistentData.instance.GetProgressionPercentage();

            // Progression 0 gives a range of 10 to 13 gates, and progression 1 gives 22 to 26.
            int startPortal = (int)(10.0f + 12.0f * value);
            int endPortal = (int)(13.0f + 13.0f * value);
            int portals = LocalRand.rand.Int(startPortal, endPortal);

            this.color = col;
            portalModule = new PortalModule(this, portals, clusterPortal);
        }

        private void addGateMesh(Color col, Matrix mtx, float initialPulseDelay)
        {
            MyFramework.MeshesModule mod = new MyFramework.MeshesModule(this);

            if (Universe.instance.getCurrentSystemInCurrentCluster().index % 2 == 0)
            {
                mod.addMesh("portal01");
            }
            else
            {
                mod.addMesh("portal02");
            }

            mod.setLit(0, false);
            mod.setDiffuseColor(0, col.ToVector3());
            mod.setLocalMatrix(0, mtx);

            Vector3 color = col.ToVector3();
            PulseMeshColorModule pulseModule = new PulseMeshColorModule(this, mod, color * 0.25f, color);
            pulseModule.SetTimings(initialPulseDelay, 1.0f);
        }

        public void Init(float yrot, float xrot)
        {
            Matrix gateMtx = Matrix.Identity;

            float pulseDelay = 0.0f;
            addGateMesh(Color.White, gateMtx, pulseDelay);

            Matrix mtx = Matrix.CreateTranslation(0.0f, 0.0f, 5.0f);
            mtx *= Matrix.CreateRotationY(yrot);
            mtx *= Matrix.CreateRotationX(xrot);

            for (int i = 0; i < portalModule.Portals; ++i)
            {
                // gateMtx accumulates the step, so gate i lies i + 1 steps out, and the chain
                // turns by yrot and xrot at each gate.
                gateMtx *= mtx;

                pulseDelay += 0.1f;

                // The colour moves from the constructor's colour toward light blue as i grows. It
                // never fully reaches light blue, because i stays below Portals.
                Color col = Color.Lerp(color, Color.LightBlue, (float)i / portalModule.Portals);
                addGateMesh(col, gateMtx, pulseDelay);

                float threshold = 0.5f;
                // An even system index gets mesh portal01 and threshold 0.6; an odd index gets
                // portal02 and 0.5.
                if ( Universe.instance.getCurrentSystemInCurrentCluster().index % 2 == 0 )
                {
                    threshold = 0.6f;
                }

                new GateModule(this, i, (gateMtx * this.World).Translation, threshold );
            }
        }

		public void GateEntered(int id, int index)
		{			
			portalModule.GateEntered(id, index);
		}
    }
}
