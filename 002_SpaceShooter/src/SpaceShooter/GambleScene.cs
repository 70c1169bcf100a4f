/*
 * Runs a timed steering game inside a message box. Init adds a target panel and a dot panel. Each
 * Process step moves the dot under a random push plus the left stick, then adds the points for the
 * zone it sits in. Once GameTime seconds have run down, the scene removes itself and payOut turns
 * the fraction of MaxScore into credibility, cash, a token and possibly free gossip, then opens a
 * results box. The static Open flag lets outside code, the tests among them, wait for the game to
 * end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
    // Hazard, the Canteen's game of skill: keep the charged ion sphere (hazarddot) near the centre of the
    // score zones (gambletarget) with the left stick while it is pushed about; the better the score, the better
    // the rewards (shown by GambleDetailsScene). Closing the box before the end forfeits the game.
    class GambleScene : MessageBoxScene
    {
        /// <summary>
        /// This flag is static, so it holds for whichever GambleScene last ran Init (true) or
        /// Deinit (false).
        /// </summary>
        public static bool Open = false;

        public const float GameTime = 20.0f;
        /// <summary>
        /// MaxScore is 200 points: the top zone's 10 points per second held for all 20 seconds.
        /// </summary>
        public const float MaxScore = GameTime * 10.0f;

        const float targetRadius = 0.13f;
        static readonly Vector2 targetCentre = new Vector2(0.5f, 0.6f);

        GambleTemplate template;
        Panel dotPanel;
        Vector2 dot = Vector2.Zero;         // the sphere's offset from the centre, in target radii
        Vector2 velocity = Vector2.Zero;
        Vector2 push = Vector2.Zero;
        /// <summary>
        /// pushTime starts at 0, so the first Process call picks a push straight away.
        /// </summary>
        float pushTime;
        float timeLeft = GameTime;
        float score;
        bool finished;

        public GambleScene(GambleTemplate gambleTemplate)
            : base("Hazard!\nUse the Left Joystick to keep the charged ion sphere as close to the centre of the score zones for as long as possible!")
        {
            template = gambleTemplate;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            Open = true;

            Panel target = new Panel();
            // The target's diameter is twice targetRadius in square screen units, and it is
            // centred on targetCentre.
            target.size = Device.instance.GetSquareSize(targetRadius * 2.0f);
            target.position = targetCentre - target.size * 0.5f;
            target.texture = "gambletarget";
            target.color = Color.White;
            gui.AddPanel(target);

            dotPanel = new Panel();
            dotPanel.size = Device.instance.GetSquareSize(0.03f);
            dotPanel.texture = "hazarddot";
            gui.AddPanel(dotPanel);
            // The dot starts at the zero offset, so it first appears at the centre of the target.
            placeDot();
        }

        public override void Deinit()
        {
            base.Deinit();
            Open = false;
        }

        // points per second for the zone the sphere is in
        public static float ZoneScore(float distance)
        {
            // The distance is measured in target radii and is clamped by Process to at most 1. A
            // distance of 0.3 earns 5 points per second, and anything from 0.7 outward earns
            // nothing.
            if (distance < 0.2f) return 10.0f;
            if (distance < 0.45f) return 5.0f;
            if (distance < 0.7f) return 2.0f;
            return 0.0f;
        }

        void placeDot()
        {
            // The unit offset is scaled by the target's on-screen radius, so a dot of (1,0) is
            // centred on the target's right edge.
            Vector2 offset = dot * Device.instance.GetSquareSize(targetRadius);
            dotPanel.position = targetCentre + offset - dotPanel.size * 0.5f;
        }

        public override void Process(float time)
        {
            base.Process(time);

            // A zero time step leaves everything unchanged. Once finished is set, no later call
            // moves the dot or pays out again.
            if (finished || time == 0.0f)
            {
                return;
            }

            // the sphere is pushed in a new random direction every so often, harder with difficulty
            pushTime -= time;
            if (pushTime <= 0.0f)
            {
                pushTime = Rand.instance.Float(0.5f, 1.5f);
                float angle = Rand.instance.Float(0.0f, MathHelper.TwoPi);
                // At difficulty 0 the push strength is 0.6, while a fully deflected stick adds up
                // to 2.0.
                float strength = 0.6f + template.difficulty;
                push = new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle)) * strength;
            }

            // The stick's Y value is negated before it is added to the velocity.
            Vector2 stick = new Vector2(Input.instance.GetValue(Input.EValue.LeftStickX), -Input.instance.GetValue(Input.EValue.LeftStickY));
            velocity += (push + stick * 2.0f) * time;
            // This damping is applied once per call, not per second, so how fast it slows the dot
            // depends on the frame rate.
            velocity *= 0.98f;
            dot += velocity * time;
            // Past the rim the dot is put back on the unit circle and stopped. The rim lies
            // outside 0.7, so a dot held there scores nothing.
            if (dot.Length() > 1.0f)
            {
                dot.Normalize();
                velocity = Vector2.Zero;
            }
            placeDot();

            // Each step adds points per second times seconds, so 20 seconds spent within 0.2 of
            // the centre reach MaxScore.
            score += ZoneScore(dot.Length()) * time;
            timeLeft -= time;
            if (timeLeft <= 0.0f)
            {
                finished = true;
                // The scene is removed first, and only then does payOut add the results scene.
                Scene.RemoveScene(this);
                payOut();
            }
        }

        void payOut()
        {
            // For example, a score of 150 gives 0.75, which lands in the second tier: trader 5,
            // combat 2 and cash (int)(100 × 0.75 × 1) = 75 at difficulty 0.
            float result = score / MaxScore;
            int trader = 0, combat = 0, cash = 0;
            bool token = false;
            string info;
            if (result >= 0.9f)
            {
                token = true;
                trader = 10;
                combat = 5;
                info = "Outstanding!\nThe locals will be talking about this game for years.";
            }
            else if (result >= 0.6f)
            {
                trader = 5;
                combat = 2;
                cash = (int)(100.0f * result * (1.0f + template.difficulty));
                info = "Well played!\nYou beat the local at their own game.";
            }
            else if (result >= 0.3f)
            {
                trader = 1;
                // For example, a result of 0.4 pays (int)(50 × 0.4) = 20.
                cash = (int)(50.0f * result);
                info = "Not bad.\nThe local takes back most of the stake.";
            }
            else
            {
                info = "You lost!\nBetter luck next time.";
            }

            // beating the local wins a piece of this Canteen's gossip, free
            LocalGossip.Item gossip = result >= 0.6f ? LocalGossip.instance.CreateRandomGossip() : null;
            if (gossip != null)
            {
                // Money transactions are turned off around purchase so the gossip costs nothing,
                // and turned back on right after.
                LocalGossip.AllowMoneyTransation = false;
                gossip.purchase();
                LocalGossip.AllowMoneyTransation = true;
                info = gossip.hazardText;
                DockedScene.instance.GossipWasWon();
            }

            // These updates run at every tier. In the lowest tier all amounts are still zero and
            // no token is given.
            PersistentData.instance.TraderCredibility += trader;
            PersistentData.instance.CombatCredibility += combat;
            PersistentData.instance.Money += cash;
            if (token)
            {
                PersistentData.instance.TraderTokens += 1;
            }

            Scene.AddScene(new GambleDetailsScene("Hazard results\n", trader, combat, cash, token, info), Device.instance.GraphicsDevice);
        }

        public override void Render(GraphicsDevice device)
        {
            Vector2 pos = Device.instance.ConvertToScreenCoords(new Vector2(0.5f, 0.42f));
            // The time is rounded up, so 0.2 seconds left shows as 1. The score is truncated.
            string text = "Time: " + (int)System.Math.Ceiling(timeLeft) + "   Score: " + (int)score;
            // Subtracting half the text width centres the line on x = 0.5.
            pos.X -= Text.instance.getDimensions(text).X * 0.5f;
            SceneText.AddText(text, pos, Color.White);

            base.Render(device);
        }
    }
}
