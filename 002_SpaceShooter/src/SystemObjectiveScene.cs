/*
 * Builds the heads-up scenes shown in a star system. On portal arrival, the base scene shows a
 * welcome banner, runs a timed download bar if the system's info flag is unset, and then fades the
 * banner. Subclasses add text based on system state. Normal systems vary the greeting by disguise
 * and visit count. Occupied systems can show a health readout after a delay for a qualifying
 * player. Invasion systems spawn targets from a stored count, drop ids that no longer resolve, and
 * finish the objective when none remain. The static instance lets callers ask whether an object id
 * is an objective.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MyFramework;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class SystemObjectiveScene : TextScene
    {
        /// <summary>
        /// Set by each constructor and cleared in Deinit, so IsObjective consults only the latest
        /// scene.
        /// </summary>
        static public SystemObjectiveScene instance = null;

        protected Gui gui = new Gui();
        Gui.Panel background;
        Gui.Panel loadingBg;
        Gui.Panel loadingBar;
        protected Gui.Panel textPanel;
        /// <summary>
        /// Only EPortal builds the banner, the loading panels and the text delay; for other types
        /// these panels stay null and the download sequence in Process never starts.
        /// </summary>
        SpaceScene.EInitType init;

        public SystemObjectiveScene(SpaceScene.EInitType initType)
        {
            instance = this;
            init = initType;
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            gui.Init(device);
            if (init == SpaceScene.EInitType.EPortal)
            {
                background = new Gui.Panel();
                background.position = new Vector2(0.3f, 0.07f);
                background.size = new Vector2(0.4f, 0.14f);
                background.texture = "mbox";
                // Alpha 100 out of 255 is also the value the banner fade in Process scales down
                // from.
                background.color = new Color(PersistentData.instance.UIColor, 100);
                gui.AddPanel(background);

                renderText(WelcomeText, 0.1f, 5, Color.White);
                renderText(IntroText, 0.15f, 5, InfoColor);

                // Loading panels exist only when this system's info flag is unset; the same check
                // gates their activation when the text delay ends.
                if (!PersistentData.instance.SystemInfo[Universe.instance.getCurrentSystemInCurrentCluster().index])
                {
                    loadingBg = new Gui.Panel();
                    loadingBg.position = new Vector2(0.4f, 0.15f);
                    loadingBg.size = new Vector2(0.2f, 0.03f);
                    loadingBg.texture = "invpanel";
                    loadingBg.color = new Color(PersistentData.instance.UIColor, 220);
                    loadingBg.active = false;
                    gui.AddPanel(loadingBg);

                    loadingBar = new Gui.Panel();
                    loadingBar.position = new Vector2(0.405f, 0.155f);
                    // Starts at zero width; the download grows it to 0.19, inset 0.005 inside the
                    // 0.2-wide background.
                    loadingBar.size = new Vector2(0f, 0.02f);
                    loadingBar.texture = "invpanel";
                    loadingBar.color = new Color((byte)0, (byte)255, (byte)255, (byte)220);
                    loadingBar.active = false;
                    gui.AddPanel(loadingBar);
                }

                // Seconds before the download step begins; this is the only place it becomes
                // positive.
                downloadTextTimeout = 6;
                
            }
        }

        public override void Deinit()
        {
            base.Deinit();

            gui.Deinit();
            gui = null;

            instance = null;
        }

        /// <summary>
        /// These overridable hooks have base defaults of an empty intro, white info text, no hint,
        /// and a label/value split at 80% of the text panel's width.
        /// </summary>
        virtual protected string WelcomeText { get { return "Welcome to " + Universe.instance.getCurrentSystemInCurrentCluster().name; } }
        virtual protected float Percent { get { return 0.8f; } }
        virtual protected string IntroText { get { return string.Empty; } }
        virtual protected Color InfoColor { get { return Color.White; } }
        virtual public string TargetType { get { return string.Empty; } }
        /// <summary>
        /// The base ignores the value; occupied subclasses store it as a percentage.
        /// </summary>
        virtual public float Health { set { } }
        virtual public string Hint { get { return null; } }

        protected void createTextPanel()
        {
            textPanel = new Gui.Panel();
            // Sits right of centre, offset scaled by WidthMultiplier, and starts hidden until a
            // subclass's initial timeout expires.
            textPanel.position = new Vector2(0.5f + 0.255f * Device.instance.WidthMultiplier, 0.09f);
            textPanel.size = new Vector2(0.2f, 0.06f);
            textPanel.texture = "mbox";
            textPanel.color = new Color(PersistentData.instance.UIColor, 100);
            textPanel.active = false;

            gui.AddPanel(textPanel);
        }

        /// <summary>
        /// Returns false when no scene exists; otherwise the subclass decides.
        /// </summary>
        static public bool IsObjective(int obj)
        {
            if ((instance != null) && instance.isObjective(obj))
                return true;
            return false;
        }

        virtual protected bool isObjective(int obj)
        {
            return false;
        }

        virtual public void launch() { }
        virtual public void portalArrival() { }

        /// <summary>
        /// Anchors at the panel's left edge plus percent of its width, and 0.015 down, in screen
        /// coordinates. With panel width 0.2 and percent 0.8 the anchor is 0.16 in. With left true
        /// the text ends at the anchor, otherwise it starts there, so label and value meet at one
        /// point. Empty strings draw nothing.
        /// </summary>
        protected void renderInfoText(string txt, float yPos, bool left, float percent, GraphicsDevice device)
        {
            if (txt.Length > 0)
            {
                Vector2 pos = textPanel.position;
                pos.X += textPanel.size.X * percent;
                pos.Y += 0.015f;
                pos = Device.instance.ConvertToScreenCoords(pos);
                if (left)
                {
                    Vector2 size = Text.instance.getDimensions(txt);
                    pos.X -= size.X;
                }
                SceneText.AddText(txt, pos, Color.White);
            }
        }

        /// <summary>
        /// Centres horizontally in pixels, with yPos as a fraction of viewport height. On a
        /// 1280-wide viewport, 200-pixel text starts at x = 640 - 100 = 540.
        /// </summary>
        protected void renderText(string txt, float yPos, float timeout, Color col) 
        {
            Vector2 size = Text.instance.getDimensions(txt);
            Vector2 pos = new Vector2(0.5f, yPos);
            pos.X *= Device.instance.GraphicsDevice.Viewport.Width;
            pos.Y *= Device.instance.GraphicsDevice.Viewport.Height;
            pos.X -= size.X * 0.5f;

            SceneText.AddText(txt, pos, col, timeout);
        }

        /// <summary>
        /// Seconds for the arrival sequence: text delay, a 3-second download, a 1-second wait, then
        /// a 1-second banner fade.
        /// </summary>
        private float downloadTextTimeout = 0;
        private float downloadTimeout = 0;
        private float backgroundFadeTime = 0;
        private float backgroundWaitTime = 0;

        /// <summary>
        /// While downloadTimeout is positive, this advances the bar. Otherwise it counts down the
        /// text delay; when that expires, it starts the download if the info flag is unset, or goes
        /// straight to fading if it is set.
        /// </summary>
        private void processSystemInfoDownload(float time)
        {
            if (downloadTimeout > 0)
            {
                downloadTimeout -= time;
                if (downloadTimeout < 0)
                    downloadTimeout = 0;
                // Width grows linearly over 3 seconds; 1.5 s left gives 0.19 * 0.5 = 0.095. The
                // clamp to zero makes the final width exactly 0.19.
                loadingBar.size.X = 0.19f * (1 - downloadTimeout / 3);

                if (downloadTimeout <= 0)
                {
                    renderText("Download complete.", 0.1f, 1, Color.White);
                    Audio.instance.Play("ui35");
                    backgroundWaitTime = 1;
                    backgroundFadeTime = 1;
                    // Records the system's info as known and marks stats changed, so the download
                    // is skipped on later arrivals here.
                    PersistentData.instance.SystemInfo[Universe.instance.getCurrentSystemInCurrentCluster().index] = true;
                    PersistentData.instance.StatsChanged = true;
                    if (MapScene.activeMapScene != null)
                    {
                        MapScene.activeMapScene.UpdateCurrentSystem();
                    }
                }
            }
            else if (downloadTextTimeout > 0)
            {
                downloadTextTimeout -= time;

                if (downloadTextTimeout <= 0)
                {
                    if (!PersistentData.instance.SystemInfo[Universe.instance.getCurrentSystemInCurrentCluster().index])
                    {
                        downloadTimeout = 3;
                        Audio.instance.Play("ui35");
                        loadingBg.active = true;
                        loadingBar.active = true;
                        renderText("Downloading Planet information...", 0.1f, 3, Color.White);
                    }
                    else
                    {
                        backgroundFadeTime = 1;
                    }
                }
            }
        }

        public override void Process(float time)
        {
            // Runs first so that a download finishing this frame sets wait and fade timers that
            // the branches below start consuming immediately.
            processSystemInfoDownload(time);

            // The fade only begins once the wait has fully counted down.
            if (backgroundWaitTime > 0)
            {
                backgroundWaitTime -= time;
            }
            else if (backgroundFadeTime > 0)
            {
                backgroundFadeTime -= time;
                if (backgroundFadeTime > 0)
                {
                    // Alpha falls linearly from 100 over one second; 0.25 s left gives 25. Loading
                    // panels exist only when created in Init, hence the null check.
                    byte col = (byte)(100 * (backgroundFadeTime / 1));
                    background.color.A = col;
                    if (loadingBar != null)
                    {
                        loadingBar.color.A = col;
                        loadingBg.color.A = col;
                    }
                }
                else
                {
                    background.active = false;
                }
            }

            base.Process(time);
        }

        public override void Render(GraphicsDevice device)
        {
            gui.Render(device);

            base.Render(device);
        }
    }

    class NormalObjectiveScene : SystemObjectiveScene
    {
        public NormalObjectiveScene(SpaceScene.EInitType initType)
            : base(initType) { }

        protected override string IntroText
        {
            get
            {
                // Disguise takes priority over visit count, and a disguised player gets a hostile
                // line.
                if (PersistentData.instance.Disguise == PersistentData.EDisguise.EPirate)
                    return "Please leave, Pirate! You are not welcome here!";
                else if (PersistentData.instance.Disguise == PersistentData.EDisguise.EAlien)
                    return "Please leave, Alien! You are not welcome here!!";
                else
                {
                    // DockModule raises this count on each dock, so any earlier docking here
                    // selects the welcome-back line.
                    if (PersistentData.instance.SystemsVisited[Universe.instance.getCurrentSystemInCurrentCluster().index] > 0)
                        return "Welcome back! We appreciate your business!";
                    return "We hope you enjoy your stay!";
                }
            }
        }

        protected override Color InfoColor
        {
            get
            {
                // Any disguise turns the intro red to match the hostile greeting.
                if (PersistentData.instance.Disguise != PersistentData.EDisguise.ENone)
                    return Color.Red;
                return base.InfoColor;
            }
        }
    }

    class GenericOccupiedObjectiveScene : SystemObjectiveScene
    {
        /// <summary>
        /// Subclasses must set this before calling base Init, since Init creates the text panel
        /// only when it is true; without it, Process and Render skip the readout.
        /// </summary>
        protected bool m_saviour = false;
        protected float initialTimeout = 6; //show goal after a certain amount of time

        public GenericOccupiedObjectiveScene(SpaceScene.EInitType initType)
            : base(initType) { }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);
            if (m_saviour)
                createTextPanel();
        }

        /// <summary>
        /// Decides whether danger music is added on launch or portal arrival and removed on Deinit.
        /// </summary>
        virtual protected bool Music { get { return true; } }

        public override void Deinit()
        {
            base.Deinit();
            if (Music)
                DangerMusicScene.RemoveDangerMusicScene();
        }

        public override void portalArrival()
        {
            base.portalArrival();
            if (Music)
                DangerMusicScene.AddDangerMusicScene();
        }

        public override void launch()
        {
            base.launch();
            if (Music)
                DangerMusicScene.AddDangerMusicScene();
        }

        virtual protected string UpdateText { get { return ""; } }
        virtual protected string UpdateTextValue { get { return ""; } }

        public override void Process(float time)
        {
            base.Process(time);

            //ignore stuff if we're docked
            if (DockedScene.instance != null)
                return;

            //see if we're done the updating text
            if(m_saviour && initialTimeout > 0)
            {
                // Clamping to exactly 0 matters because Render shows the readout only when
                // initialTimeout == 0.
                initialTimeout -= time;
                if(initialTimeout < 0)
                {
                    initialTimeout = 0;
                    textPanel.active = true;
                }
            }
        }

        public override void Render(GraphicsDevice device)
        {
            //not if we're docked
            if(DockedScene.instance == null)
            {
                if (m_saviour && initialTimeout == 0)
                {
                    renderInfoText(UpdateText, 0.1f, true, Percent, device);
                    renderInfoText(UpdateTextValue, 0.1f, false, Percent, device);
                }
                base.Render(device);
            }
        }
    }

    class AtWarObjectiveScene : GenericOccupiedObjectiveScene
    {
        int m_health = 100;

        public AtWarObjectiveScene(SpaceScene.EInitType initType) : base(initType) { }

        /// <summary>
        /// A purchased infiltrate job with bounty rating 1 makes the player a saviour here,
        /// enabling the health panel and, through Music, the danger music. The flag is set before
        /// base.Init because that call decides whether to create the panel.
        /// </summary>
        public override void Init(GraphicsDevice device)
        {
            foreach (LocalObjectives.Item it in PersistentData.instance.Objectives)
            {
                LocalObjectives.PurchasedInfiltrate obj = it as LocalObjectives.PurchasedInfiltrate;
                if (obj != null && obj.template.bountyTemplate.rating == 1)
                {
                    m_saviour = true;
                    break;
                }
            }
            base.Init(device);
        }

        protected override bool Music
        {
            get { return m_saviour; }
        }

        protected override string IntroText { get { return "Watch out for the War!"; } }
        protected override string UpdateText { get { return "Capital Ship Health: "; } }
        protected override string UpdateTextValue { get { return m_health + "%"; } }
        protected override Color InfoColor { get { return Color.Red; } }

        public override float Health
        {
            set 
            { 
                // Stores the 0–1 value as a truncated percentage, so 0.456 becomes 45.
                m_health = (int)(value * 100);
            }
        }

        public override void Render(GraphicsDevice device)
        {
            // At zero health nothing from this scene is drawn, including the banner and base text.
            if (m_health > 0)
                base.Render(device);  
        }
    }

    class AlienOccupiedObjectiveScene : GenericOccupiedObjectiveScene
    {
        int m_health = 100;

        public AlienOccupiedObjectiveScene(SpaceScene.EInitType initType) : base(initType) { }

        public override void Init(GraphicsDevice device)
        {
            // Saviour status needs both the alien disguise and a purchased alien-system-saviour
            // objective; Music stays true either way.
            if (PersistentData.instance.Disguise == PersistentData.EDisguise.EAlien)
            {
                foreach (LocalObjectives.Item it in PersistentData.instance.Objectives)
                {
                    if (it is LocalObjectives.PurchasedAlienSystemSaviour)
                    {
                        m_saviour = true;
                        break;
                    }
                }
            }
            base.Init(device);
        }

        protected override string IntroText 
        { 
            get 
            {
                if (PersistentData.instance.Disguise == PersistentData.EDisguise.EAlien)
                    return "Please leave, Alien! You are not welcome here!!";
                return "Warning: Hostile Aliens have occupied our system!";
            } 
        }
        /// <summary>
        /// Moves the label/value split to 70% of the panel width.
        /// </summary>
        protected override float Percent { get { return 0.7f; } }
        protected override string UpdateText { get { return "Mothership Health: "; } }
        protected override string UpdateTextValue { get { return m_health + "%"; } }
        protected override Color InfoColor { get { return Color.Red; } }

        public override float Health
        {
            set
            {
                m_health = (int)(value * 100);
            }
        }

        public override string Hint
        {
            get
            {
                return "This planet is currently occupied by Aliens, you can still Dock here, but you run the risk of being attacked!";
            }
        }

        public override void Render(GraphicsDevice device)
        {
            if (m_health > 0)
                base.Render(device);
        }
    }

    class PirateOccupiedObjectiveScene : GenericOccupiedObjectiveScene
    {
        public PirateOccupiedObjectiveScene(SpaceScene.EInitType initType) : base(initType) { }

        /// <summary>
        /// m_saviour stays false here, so no health readout appears, while danger music still
        /// follows the base Music value of true.
        /// </summary>
        protected override string IntroText
        {
            get
            {
                if (PersistentData.instance.Disguise == PersistentData.EDisguise.EPirate)
                    return "Please leave, Pirate! You are not welcome here!";
                return "Warning: Pirates have occupied our system!";
            }
        }

        protected override Color InfoColor { get { return Color.Red; } }

        public override string Hint
        {
            get
            {
                return "This planet is currently occupied by Pirates, you can still Dock here, but you run the risk of being attacked!";
            }
        }
    }

    class GenericInvasionObjectiveScene : SystemObjectiveScene
    {
        /// <summary>
        /// Candidate objects passed to the factory for every spawned encounter.
        /// </summary>
        protected List<ModuleObject> tempTargets;
        /// <summary>
        /// Ids of targets that still exist; Process drops ids that ModuleObject.GetObject no longer
        /// finds, and an empty list completes the objective.
        /// </summary>
        protected List<int> targets;
        /// <summary>
        /// Counts every target spawned or added, and sets the payout regardless of how many remain.
        /// </summary>
        int maxTargets;
        protected bool complete = false;
        /// <summary>
        /// Scratch list reused each frame so removals happen after the foreach, not while
        /// enumerating targets.
        /// </summary>
        protected List<int> toRemove = new List<int>(12);
        protected float initialTimeout = 6;

        public GenericInvasionObjectiveScene(SpaceScene.EInitType initType, List<ModuleObject> potentialTargets) : base(initType) 
        {
            tempTargets = potentialTargets;
        }

        /// <summary>
        /// Subclasses spawn one encounter and return its id; createInvasion calls this once per
        /// target.
        /// </summary>
        virtual protected int createTarget(int index)
        {
            return -1;
        }

        /// <summary>
        /// Registers a target that arrives after setup and raises maxTargets, and with it the base
        /// payout.
        /// </summary>
        protected void additionalTarget(ModuleObject obj)
        {
            maxTargets++;
            targets.Add(obj.Id);
        }

        protected override bool isObjective(int obj)
        {
            if(targets != null && targets.Contains(obj))
                return true;
            return false;
        }

        virtual protected string CompleteText { get { return string.Empty; } }
        virtual protected string UpdateText { get { return string.Empty; } }
        virtual protected string UpdateTextValue { get { return string.Empty; } }
        virtual protected string AdditionalText { get { return string.Empty; } }
        virtual protected string AdditionalTextValue { get { return string.Empty; } }

        virtual protected void createInvasion()
        {
            Universe.Galaxy it = Universe.instance.getCurrentSystemInCurrentCluster();
            // Process writes the remaining count back to this value, so a later createInvasion for
            // the same system spawns only that many.
            maxTargets =  PersistentData.instance.SystemValues[it.index];
            targets = new List<int>(maxTargets);
            for (int i = 0; i < maxTargets; i++)
            {
                targets.Add(createTarget(i));
            }
        }

        public override void Init(GraphicsDevice device)
        {
            base.Init(device);

            createInvasion();
            // Targets must exist before Process runs; the panel stays hidden until initialTimeout
            // expires.
            createTextPanel();
        }

        public override void Deinit()
        {
            base.Deinit();

            targets.Clear();
            // Stops Process from checking targets after teardown.
            complete = true;
            DangerMusicScene.RemoveDangerMusicScene();
        }

        virtual protected void completedObjective()
        {
            Universe.Galaxy sys = Universe.instance.getCurrentSystemInCurrentCluster();
            string text = "System Objective Complete!\n";
            text += CompleteText;
            text += " The people of ";
            text += sys.name;
            text += " Thank you with a generous reward!";

            // Four targets, for example, pay 32 money and 20 combat credibility, and the system is
            // set to peace.
            int reward = maxTargets * 8;
            int creds = maxTargets * 5;
            Scene.AddScene(new SystemObjectiveCompleteScene(text, reward, creds), Device.instance.GraphicsDevice);
            sys.status = Types.EStatus.EPeace;
            PersistentData.instance.Money += reward;
            PersistentData.instance.CombatCredibility += creds;
        }

        public override void Process(float time)
        {
            base.Process(time);

            if (complete)
                return;

            //ignore stuff if we're docked
            if (DockedScene.instance != null)
                return;

            // When the delay ends, the panel appears and danger music starts.
            if (initialTimeout > 0)
            {
                initialTimeout -= time;
                if (initialTimeout < 0)
                {
                    initialTimeout = 0;
                    textPanel.active = true;
                    DangerMusicScene.AddDangerMusicScene();
                }
            }

            // Once the list is empty this block is skipped, so completedObjective runs only once,
            // in the frame the last target disappears.
            if (targets.Count > 0)
            {
                // check for deleted targets
                foreach (int i in targets)
                {
                    ModuleObject obj = ModuleObject.GetObject(i);

                    if (obj == null)
                        toRemove.Add(i);
                }

                // remove deleted targets to avoid calling getObject again next iteration
                if (toRemove.Count > 0)
                {
                    foreach (int i in toRemove)
                        targets.Remove(i);
                    toRemove.Clear();
                }

                // check targetlist size and complete if required
                Universe.Galaxy status = Universe.instance.getCurrentSystemInCurrentCluster();

                // update values
                if(PersistentData.instance.Ambush == false)  //do not update in this case, we just increase the count!
                    PersistentData.instance.SystemValues[status.index] = targets.Count;

                // Hides the readout and stops the danger music along with completing.
                if(targets.Count == 0)
                {
                    completedObjective();
                    textPanel.active = false;
                    DangerMusicScene.RemoveDangerMusicScene();
                }
            }
        }

        /// <summary>
        /// Resumes danger music after undocking only if targets remain and the intro delay is over;
        /// otherwise the timeout branch in Process starts it.
        /// </summary>
        public override void launch()
        {
            base.launch();

            if(targets.Count > 0)
            {
                if(initialTimeout == 0)
                    DangerMusicScene.AddDangerMusicScene();
            }
        }

        public override void Render(GraphicsDevice device)
        {
            if(DockedScene.instance == null)
            {
                // The readout needs the delay finished and at least one target left, so it
                // vanishes on completion.
                if (initialTimeout == 0 && targets.Count > 0)
                {
                    renderInfoText(UpdateText, 0.1f, true, Percent, device);
                    renderInfoText(UpdateTextValue, 0.1f, false, Percent, device);
                }
                base.Render(device);
            }
        }

        protected override Color InfoColor { get { return Color.Red; } }
    }

    class AmbushInvasionObjectiveScene : GenericInvasionObjectiveScene
    {
        public AmbushInvasionObjectiveScene(SpaceScene.EInitType initType, List<ModuleObject> potentialTargets)
            : base(initType, potentialTargets) 
        {
            initialTimeout = 0.01f; //show this message right away
        }

        /// <summary>
        /// Public entry for adding extra ambush attackers after setup.
        /// </summary>
        public void addTarget(ModuleObject obj) { additionalTarget(obj); }

        protected override string UpdateText { get { return "Aliens remaining: " + targets.Count; } }

        /// <summary>
        /// Grants no money, credibility or peace status. It only shows a message and clears the
        /// ambush flag, which also lets Process resume writing the target count.
        /// </summary>
        protected override void completedObjective()
        {
            string text = "Ambush defeated!\nThe warp dampers have all been destroyed, you may now resume your journey!";
            text += "\n\nEnter the map screen (Start button) to reset the warp portal.";

            Scene.AddScene(new MessageBoxScene(text), Device.instance.GraphicsDevice);
            PersistentData.instance.Ambush = false;
        }
    }

    class AlienInvasionObjectiveScene : GenericInvasionObjectiveScene
    {
        public AlienInvasionObjectiveScene(SpaceScene.EInitType initType, List<ModuleObject> potentialTargets)
            : base(initType, potentialTargets) { }

        protected override int createTarget(int index)
        {
            // Every encounter draws from the same candidate list; the returned id is what Process
            // later resolves to check whether the encounter still exists.
            ModuleObject obj = ObjectFactory.instance.CreateAlienEncounter(tempTargets);
            return obj.Id;
        }

        protected override string CompleteText { get { return "All aggressive aliens have been destroyed!"; } }
        protected override string IntroText { get { return "Aggressive aliens are invading! please help!"; } }
        protected override string UpdateText { get { return "Aliens remaining: " + targets.Count; } }
        
        public override string TargetType { get { return "Alien"; } }

        public override string Hint
        {
            get
            {
                return "This planet is currently under attack by Aliens! You may still dock here, but helping out the locals would be appreciated!";
            }
        }
    }

    class PirateInvasionObjectiveScene : GenericInvasionObjectiveScene
    {
        public PirateInvasionObjectiveScene(SpaceScene.EInitType initType, List<ModuleObject> potentialTargets)
            : base(initType, potentialTargets) { }

        protected override int createTarget(int index)
        {
            // As with aliens, each pirate encounter is tracked only by its returned id.
            ModuleObject obj = ObjectFactory.instance.CreatePirateEncounter(tempTargets);
            return obj.Id;
        }

        protected override string CompleteText { get { return "All attacking pirates have been destroyed!"; } }
        protected override string IntroText { get { return "We are under attack from pirates, please help!"; } }
        protected override string UpdateText { get { return "Pirates remaining: " + targets.Count; } }
        
        public override string TargetType { get { return "Pirate"; } }

        public override string Hint
        {
            get
            {
                return "This planet is currently under attack by Pirates! You may still dock here, but helping out the locals would be appreciated!";
            }
        }
    }
}
