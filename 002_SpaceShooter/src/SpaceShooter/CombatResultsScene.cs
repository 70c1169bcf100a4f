/*
 * Tallies the combat credibility gained from kills and, once combat ends, shows a short animated
 * readout. AddCombatResult adds experience to the persistent total and creates and adds the single
 * scene instance on demand. Process waits until no registered combat objects have remained for two
 * seconds. It then steps through timed phases that show the old total, count up to the new one,
 * hold it, fade the panel and remove the scene. Reset clears the static instance so a later kill
 * starts a fresh scene.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
	class CombatResultsScene : TextScene
	{
		/// <summary>
		/// The one live scene, cleared by Reset or when the sequence finishes, so that the next
		/// result creates a new one.
		/// </summary>
		private static CombatResultsScene instance;
		public static void Reset() { instance = null; }
		public static void AddCombatResult( int experience )
		{
			if( instance == null )
			{
				instance = new CombatResultsScene();
                Scene.AddScene(instance, Device.instance.GraphicsDevice);
			}
            else if (Scene.IsSceneAdded(instance) == false)
            {
                // The instance still exists but has left the scene list, so it is added again
                // rather than replaced by a second one.
                Scene.AddScene(instance, Device.instance.GraphicsDevice);
            }
			PersistentData.instance.CombatCredibility+= experience;
			instance.addExperience( experience );
		}


        Gui gui = new Gui();
        MyFramework.Gui.Panel credsPanel;
        Vector2 totalDims = Vector2.Zero;
        Vector2 textDims = Vector2.Zero;

		public override void Init( GraphicsDevice device )
		{
			base.Init( device );
			textDims = Text.instance.getDimensions( text );
			totalDims = textDims;
			gui.Init( device );

			credsPanel = new Gui.Panel();
			credsPanel.size = new Vector2( 0.2f, 0.1f );
            credsPanel.position = new Vector2(0.5f - credsPanel.size.X * 0.5f, 0.1f);
			credsPanel.texture = "mbox";
            credsPanel.active = false;
            credsPanel.color = new Color(PersistentData.instance.UIColor, 100);
			gui.AddPanel( credsPanel );
            // The total at Init becomes the starting value of the count-up.
            anchorCreds = PersistentData.instance.CombatCredibility;
		}

        int accumulatedExperience;
        int anchorCreds;
        int destCreds;
        string text = "Combat Cred: ";

        /// <summary>
        /// A value of -1 means the scene is still waiting for combat to end; 0 to 3 index
        /// textTimeouts for the show, count, hold and fade phases.
        /// </summary>
        int timeoutIndex = -1;

        float combatCompleteTimeout = 2.0f;

        /// <summary>
        /// Phase durations in seconds. They are decremented in place, so one instance runs the
        /// sequence only once.
        /// </summary>
        float[] textTimeouts =
        {
            1f,
            0.75f,
            1f,
            0.5f
        };

        public override void Deinit()
        {
            base.Deinit();
            gui.Deinit();
        }
		public override void Process( float time )
        {
            base.Process( time );

            if( timeoutIndex >= 0 )
            {
                textTimeouts[ timeoutIndex ] -= time;
                if( textTimeouts[ timeoutIndex ] < 0.0f )
                {
                    timeoutIndex++;
                    // Entering the hold phase plays the cue once.
                    if( timeoutIndex == 2 )
                    {
                        Audio.instance.Play( "ui15" );
                    }
                    else if( timeoutIndex >= textTimeouts.Length )
                    {
                        // After the last phase the scene removes itself and drops the static
                        // reference.
                        Scene.RemoveScene( this );
                        instance = null;
                    }
                }

                int n = 0;
                Vector2 pos = credsPanel.position;
                pos.X += credsPanel.size.X * 0.5f;
                pos.Y += credsPanel.size.Y * 0.5f;
                pos = Device.instance.ConvertToScreenCoords(pos);

                if( timeoutIndex == 0 )
                {
                    n = anchorCreds;
                }
                else if( timeoutIndex == 1 )
                {
                    // Progress through the 0.75 s count phase. With 0.3 s left, s = 0.6, so the
                    // shown number is 60% of the way from anchorCreds to destCreds.
                    float s = 1 - textTimeouts[ timeoutIndex ] / 0.75f;
                    n = ( int )MathHelper.Lerp( anchorCreds, destCreds, s );
                }
                else if( timeoutIndex == 3 )
                {
                    // The fade phase scales the panel alpha from 100 down to 0 as its 0.5 s runs
                    // out, and no text is drawn.
                    float s = textTimeouts[ timeoutIndex ] / 0.5f;
                    credsPanel.color.A = ( byte )( s * 100 );
                }
                else
                {
                    n = destCreds;
                }
                if( timeoutIndex < 3 )
                {
                    // The label and number are centred as one block, because totalDims is the
                    // label width plus the width of destCreds' digits.
                    pos.X -= totalDims.X * 0.5f;
                    pos.Y -= totalDims.Y * 0.5f;
                    SceneText.AddText( text, pos, PersistentData.instance.LightUiColor );
                    SceneText.AddText( n.ToString(), pos + new Vector2( textDims.X, 0 ), Color.White );
                }
            }
            else
            {
                // Any registered combat object restarts the two-second quiet period, so the
                // readout appears only after combat has stayed empty that long.
                if( MainShip.instance.RegisteredCombatObjects.List.Count > 0 )
                {
                    combatCompleteTimeout = 2.0f;
                }
                else
                {
                    combatCompleteTimeout -= time;
                    if( combatCompleteTimeout < 0.0f )
                    {
                        timeoutIndex = 0;
                        credsPanel.active = true;
                        destCreds = PersistentData.instance.CombatCredibility;
                        // The final number's width is added once, when the sequence starts.
                        totalDims.X += Text.instance.getDimensions( destCreds.ToString() ).X;
                    }
                }
            }
        }
        public override void Render( GraphicsDevice device )
        {
            base.Render( device );
            gui.Render( device );
        }

        private void addExperience( int exp )
        {
            accumulatedExperience += exp;
        }
    }
}
