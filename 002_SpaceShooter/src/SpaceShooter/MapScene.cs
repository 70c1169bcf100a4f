/*
 * Shows the current cluster's galaxy map as a 3D scene. Init builds the stars, the link cylinders,
 * a grid of background panes and the GUI panels once. Three ring selectors mark the player's
 * system, the system under the selector and the chosen warp destination. Each frame, Process reads
 * the hover index from MapViewInputModule and eases the hover ring to the new star, with input and
 * info panels off during the move; it also handles the A and Y buttons and rebuilds the orbiting
 * camera and the name labels. Render draws the meshes, panels, title and the detail rows filled by
 * populateSystemInfoText. The three indices are loaded from PersistentData in Init and saved back
 * in Deinit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Design;

using MyFramework;
using static MyFramework.Gui;

using Microsoft.Xna.Framework.Storage;

namespace SpaceShooter
{
    /// <summary>
    /// Its text goes through the inherited SceneText list, which both Process and Render fill each
    /// frame before Render draws it.
    /// </summary>
    class MapScene : TextScene
    {
        /// <summary>
        /// Set at the very start of Init and cleared in Deinit, so it is non-null only between
        /// those two calls.
        /// </summary>
        public static MapScene activeMapScene;

        /// <summary>
        /// Eight label/value rows, rebuilt by populateSystemInfoText; Render draws row n over
        /// detailPanels[n], so the two counts must stay equal.
        /// </summary>
        List<SystemInfoText> systemInfoText;

        /// <summary>
        /// planetHover follows the selector, planetDestination marks selectedIndex, and
        /// planetCurrent marks the player's system, or a point halfway back to the original system
        /// during an ambush.
        /// </summary>
        PlanetSelector planetHover, planetDestination, planetCurrent;

        /// <summary>
        /// Process writes the camera's world matrix each frame; the input module reports
        /// CurrentHoverIndex and ViewAngle and is switched off through ActiveInput while the hover
        /// ring moves.
        /// </summary>
        ModuleObject camera;
        MapViewInputModule input;
        
        Panel descriptionPane;
        /// <summary>
        /// One name pane per entry of CurrentSystems, in the same order; planetPaneSizes keeps each
        /// base size so Process can enlarge the hovered pane and restore it the next frame.
        /// </summary>
        Panel[] planetPanes;
        Vector2[] planetPaneSizes;
        Panel title;
        Panel help;
        Panel setDest;
        /// <summary>
        /// Filled in Init as two columns of four panels; also toggled together by
        /// setPanelsToActive.
        /// </summary>
        Panel[] detailPanels = new Panel[8];

        Gui gui = new Gui();

        /// <summary>
        /// Start and end systems of the hover ring's current move, set when the hover index changes
        /// and read while moveTimeout is above zero.
        /// </summary>
        public Universe.Galaxy anchor;
        public Universe.Galaxy destination;

        public MapStatsScene mapStatsScene;

        /// <summary>
        /// Builds a ring selector whose single "selectionring" mesh is mesh 0, unlit, non-specular
        /// and tinted col. The scale is stored as well, because callers multiply it by a star's
        /// size when they resize the ring.
        /// </summary>
        PlanetSelector createPlanetSelector(int index, Color col, float scale)
        {
            PlanetSelector ret = new PlanetSelector();
            ret.scale = scale;
            ret.obj = new ModuleObject();
            ret.meshes = new MeshesModule(ret.obj);

            int m = ret.meshes.addMesh("selectionring");
            ret.meshes.setSpecular(m, false);
            ret.meshes.setScale(m, Vector3.One * scale);
            ret.meshes.setDiffuseColor(m, col.ToVector3());
            ret.meshes.setLit(m, false);
            // With depth writes off, the ring does not write depth, so it cannot hide meshes that
            // are drawn after it.
            ret.meshes.EnableZBufferWrite = false;

            return ret;
        }

        /// <summary>
        /// moveTime is the full length of the running hover move and moveTimeout the time left,
        /// both in the units of Process's time argument; a move runs only while moveTimeout is
        /// above zero.
        /// </summary>
        float moveTimeout;
        float moveTime;

        /// <summary>
        /// Indices into Universe.instance.CurrentSystems. currentIndex is only read from
        /// PersistentData in Init and is not changed here, whereas Process and updateHoverColor
        /// read PersistentData.CurrentSystem directly.
        /// </summary>
        int currentIndex;
        int hoverIndex;
        int selectedIndex;

        /// <summary>
        /// Stays false until the first Process call; until then Render skips the depth clear, the
        /// meshes and the text, but still draws the GUI.
        /// </summary>
        bool doneProcess;

        /// <summary>
        /// Saves the three indices, marks the rings and camera for removal and tears down the gui.
        /// It then may queue a one-time hint and removes the stats scene.
        /// </summary>
        public override void Deinit()
        {
            base.Deinit();

            PersistentData.instance.CurrentSystem = currentIndex;
            PersistentData.instance.HoverSystem = hoverIndex;
            PersistentData.instance.SelectSystem = selectedIndex;

            planetHover.obj.Remove = true;
            planetDestination.obj.Remove = true;
            planetCurrent.obj.Remove = true;

            camera.Remove = true;
            gui.Deinit();

            // After this, the instance cannot be rendered or initialised again, because both
            // Render and Init use gui.
            gui = null;

            // Recorded even when the selection equals the current system; the hint below is the
            // only step that checks that case.
            PersistentData.instance.SystemWarpSelected = selectedIndex;

            activeMapScene = null;

            // add hint scene if first time!
            if (!PersistentData.instance.DoneHint(PersistentData.EHint.ECreatePortal) &&
                    this.selectedIndex != this.currentIndex)
            {
                Scene.AddScene(new TimedHint("Hint\nTravel to the neighbouring planet by navigating the entire length of the warp portal tunnel, shown as a green blip on your radars.\n\nIf you wish to change the portal destination enter the map screen again (Start button) and select the new planet. Likewise, if you wish to re-create the portal enter the map screen and re-select the destination.", 1f),
                    Device.instance.GraphicsDevice);
                // Marking the hint done stops it from being queued again here, and also stops the
                // hint that Init shows on opening the map.
                PersistentData.instance.SetHint(PersistentData.EHint.ECreatePortal);
            }

            // mapStatsScene exists only if Init found no DockedScene; while the game is quitting
            // it is left alone here.
            if (mapStatsScene != null && !Game1.instance.quitting)
            {
                Scene.RemoveScene(mapStatsScene);
                mapStatsScene = null;
            }
        }

        /// <summary>
        /// Writes the label for a row and, only when SystemInfo is true for galaxyIndex, the value
        /// and its colour. Otherwise the value becomes "Unknown" and the colour keeps the row's
        /// default white, since rows are always freshly created.
        /// </summary>
        void addSystemInfoText(int index, string name, string val, int galaxyIndex, Color knownColor)
        {
            bool known = PersistentData.instance.SystemInfo[galaxyIndex];
            systemInfoText[index].name = name;
            if (known)
            {
                systemInfoText[index].val = val;
                systemInfoText[index].valColor = knownColor;
            }
            else
            {
                systemInfoText[index].val = "Unknown";
            }
        }

        /// <summary>
        /// Joins up to three notes for the gold gossip row: needed goods (only once their state is
        /// EPurchased), the dragon's presence, and a special item. It returns an empty string when
        /// none apply. Example: dragon present plus a matching item gives "&lt;dragon&gt; is here!
        /// Has &lt;item&gt;!". The item check compares against hoverIndex rather than galaxy.index,
        /// which matches the argument in every call made here because hoverIndex is always set
        /// before populateSystemInfoText runs.
        /// </summary>
        private string getGossipString(Universe.Galaxy galaxy)
        {
            string str = string.Empty;
            if (galaxy.desiredGoods != null && PersistentData.instance.DesiredGoods[galaxy.index] == PersistentData.EDesiredGoodsState.EPurchased)
            {
                str += "Needs ";
                str += galaxy.desiredGoods.GetDesiredGoods().name;
                str += "! ";

            }
            if (galaxy.index == PersistentData.instance.DragonLocation)
            {
                str += Types.instance.getDragonName(Universe.instance.getCurrentCluster().Index);
                str += " is here! ";
            }
            // Stops at the first gossip item naming the hovered system, so "Has" is appended at
            // most once. Negative indices and systems whose item was already purchased are
            // skipped.
            foreach (LocalGossip.Item i in PersistentData.instance.Gossip)
            {
                if (i.specialItemSystem >= 0 && this.hoverIndex == i.specialItemSystem && 
                        !PersistentData.instance.SpecialItems.Purchased.Contains(this.hoverIndex))
                {
                    str += "Has ";
                    str += Universe.instance.getCurrentSpecialItemSingular();
                    str += "!";
                    break;
                }
            }

            return str;
        }

        /// <summary>
        /// Rebuilds the info rows only when the selector rests on the player's current system, so
        /// changes to that system appear without moving the selector; other hovered systems are
        /// left as they are.
        /// </summary>
        public void UpdateCurrentSystem()
        {
            Universe.Galaxy currentSystem = Universe.instance.getCurrentSystemInCurrentCluster();
            if (this.hoverIndex == currentSystem.index)
            {
                this.populateSystemInfoText(currentSystem);
            }
        }

        /// <summary>
        /// Replaces systemInfoText with eight new rows and fills them in a fixed order, because
        /// Render maps row n to detail panel n. The tech value turns gold for portal systems. The
        /// status value turns the error colour for war or occupation, orange for pirate or alien
        /// attacks, and stays white otherwise. Finally each row's text is measured for layout.
        /// </summary>
        void populateSystemInfoText(Universe.Galaxy galaxy)
        {
            systemInfoText = new List<SystemInfoText>(8);
            for (int i = 0; i < 8; i++)
            {
                systemInfoText.Add(new SystemInfoText());
            }
            systemInfoText[0].name = "Planet name:";
            systemInfoText[0].val = galaxy.name;

            addSystemInfoText(1, "Government:",
                Types.instance.getGovernment(galaxy.government), galaxy.index, Color.White);
            addSystemInfoText(2, "Stability:",
                Types.instance.getStabilityName(galaxy.stability), galaxy.index, Color.White);
            addSystemInfoText(3, "Type:",
                Types.instance.getPlanetType(galaxy.type), galaxy.index, Color.White);
            addSystemInfoText(4, "Tech Level:",
                galaxy.tech.ToString(), galaxy.index, galaxy.portal ? Color.Gold : Color.White);

            addSystemInfoText(5, "Docked:",
                string.Empty, galaxy.index, Color.White);
            // This overwrites whatever addSystemInfoText stored, so the docked count shows even
            // for unknown systems and always stays white.
            systemInfoText[5].val = PersistentData.instance.SystemsVisited[galaxy.index].ToString();

            Color statusColor = Color.White;
            if (galaxy.status == Types.EStatus.EWar || 
                galaxy.status == Types.EStatus.EOccupiedPirate ||
                galaxy.status == Types.EStatus.EOccupiedAlien)
            {
                statusColor = PersistentData.instance.ErrorColor;
            }
            else if (galaxy.status == Types.EStatus.EPirateAttack ||
                galaxy.status == Types.EStatus.EAlienAttack)
            {
                statusColor = Color.Orange;
            }
            addSystemInfoText(6, "Status:",
                galaxy.getStatus(), galaxy.index, statusColor);
            // In Render, left moves the value anchor from half to 22% of the panel width, leaving
            // room for the longer status text.
            systemInfoText[6].left = true;

            // An empty name makes Render centre the value and draw no label. The value is
            // overwritten just below, so gossip shows whether or not the system is known.
            addSystemInfoText(7, string.Empty,
                string.Empty, galaxy.index, Color.White);
            systemInfoText[7].val = this.getGossipString(galaxy);
            systemInfoText[7].valColor = Color.Gold;

            foreach (SystemInfoText t in systemInfoText)
            {
                // Render uses these sizes to right-align each label against the anchor and to
                // centre the gossip value.
                t.nameDimenstions = Text.instance.getDimensions(t.name);
                t.valDimenstions = Text.instance.getDimensions(t.val);
            }
        }
        
        /// <summary>
        /// The saved hover, current and selected indices are used directly to index CurrentSystems,
        /// so they must be valid for the current cluster. Scene.activeScene points at this scene
        /// while the camera, meshes and links are created and is reset to null afterwards.
        /// </summary>
        public override void Init(GraphicsDevice device)
        {
            MapScene.activeMapScene = this;
            base.Init(device);


            gui.Init(device);

            currentIndex = PersistentData.instance.CurrentSystem;
            hoverIndex = PersistentData.instance.HoverSystem;
            selectedIndex = PersistentData.instance.SelectSystem;

            Universe.Galaxy hover = Universe.instance.CurrentSystems[hoverIndex];
            Universe.Galaxy current = Universe.instance.CurrentSystems[currentIndex];
            Universe.Galaxy selected = Universe.instance.CurrentSystems[selectedIndex];

            populateSystemInfoText(hover);

            Scene.activeScene = this;
            camera = new ModuleObject();
            input = new MapViewInputModule(camera);
            new ViewModule(camera);

            // 45° vertical field of view, with near and far planes at 1 and 50 world units, so
            // anything beyond 50 units from the eye is clipped.
            CameraData.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                Device.instance.AspectRatio, 1f, 50f);

            MeshesModule meshes = null;
            int mesh = 0;

            // Places 25 background panes on a 5 × 5 grid at x and z in {-16, -8, 0, 8, 16}, one
            // unit below the plane at y = -1.
            for (int i = -16; i <= 16; i += 8)
            {
                for (int j = -16; j <= 16; j += 8)
                {
                    ModuleObject bg = new ModuleObject();
                    bg.World = Matrix.CreateTranslation(new Vector3(j, -1, i));
                    meshes = new MeshesModule(bg);
                    mesh = meshes.addMesh("mappane");
                    meshes.setDiffuseColor(mesh, PersistentData.instance.UIColor.ToVector3());
                    meshes.setScale(0, Vector3.One * 8);
                    meshes.EnableZBufferWrite = false;
                }
            }

            planetHover = createPlanetSelector(0, PersistentData.instance.UIColor, 1.5f);
            // The ring size follows the star: a starSize of 2 with the 1.5 factor gives a scale of
            // 3.
            planetHover.meshes.setScale(0, Vector3.One * hover.starSize * planetHover.scale);
            // Tints the hover ring according to whether the hovered system is linked to the
            // player's system.
            updateHoverColor();

            planetDestination = createPlanetSelector(1, Color.LightGreen, 1.5f);
            planetDestination.meshes.setScale(0, Vector3.One * selected.starSize * planetDestination.scale);

            // With the larger 1.9 factor, the blue ring sits outside the 1.5 rings when they mark
            // the same star.
            planetCurrent = createPlanetSelector(2, Color.Blue, 1.9f);
            planetCurrent.meshes.setScale(0, Vector3.One * current.starSize * planetCurrent.scale);
            planetCurrent.meshes.setScale(0, Vector3.One * current.starSize * planetCurrent.scale);

            // Sized to CurrentSystems, so pane k belongs to the k-th galaxy in the same order that
            // Process iterates.
            planetPanes = new Panel[Universe.instance.CurrentSystems.Count];
            planetPaneSizes = new Vector2[Universe.instance.CurrentSystems.Count];

            int k = 0;
            foreach (Universe.Galaxy galaxy in Universe.instance.CurrentSystems)
            {
                ModuleObject mo = new ModuleObject();
                meshes = new MeshesModule(mo);
                mesh = meshes.addMesh("universe/star");
                meshes.setSpecular(mesh, false);
                meshes.setDiffuseColor(mesh, galaxy.starColor);
                meshes.setScale(mesh, Vector3.One * galaxy.starSize);
                mo.World = Matrix.CreateTranslation(galaxy.position);

                // The pane is the name's width plus 20 and 30 high, in pixels, matching the
                // projected pixel positions that Process assigns to absolute panels.
                float x = Text.instance.getDimensions(galaxy.name).X + 20;
                planetPaneSizes[k].X = x;
                planetPaneSizes[k].Y = 30;
                planetPanes[k] = new Panel();

                planetPanes[k].size = new Vector2(x, 30);
                planetPanes[k].color = new Color(PersistentData.instance.UIColor, 150);
                planetPanes[k].texture = "mbox";
                planetPanes[k].absolute = true;
                gui.AddPanel(planetPanes[k]);

                k++;
            }

            // Screen-fraction layout: the title spans x 0.25 to 0.75 and y 0.025 to 0.125; Render
            // centres the level text inside it.
            title = new Panel();
            title.size = new Vector2(0.5f, 0.1f);
            title.position = new Vector2(0.25f, 0.025f);
            title.texture = "mbox";
            title.color = new Color(PersistentData.instance.UIColor, 200);
            gui.AddPanel(title);

            // Both icons use a square 0.03 size at x 0.5. setDest sits below centre by half its
            // height plus 0.0025, and help by three times that offset. For an icon height of 0.03
            // this gives offsets of 0.0175 and 0.0525.
            setDest = new Panel();
            setDest.size = Device.instance.GetSquareSize(0.03f);
            setDest.position = new Vector2(0.5f, 0.5f + (setDest.size.Y * 0.5f + 0.0025f));
            setDest.texture = "gamepad/button_a";
            gui.AddPanel(setDest);

            help = new Panel();
            help.size = Device.instance.GetSquareSize(0.03f);
            help.position = new Vector2(0.5f,
                0.5f + ((help.size.Y * 0.5f + 0.0025f) * 3));
            help.texture = "gamepad/button_y";
            gui.AddPanel(help);

            // Spans x 0.1 to 0.9 and y 0.65 to 0.95; Render checks its active flag to decide
            // whether to draw the detail rows.
            descriptionPane = new Panel();
            descriptionPane.size = new Vector2(0.8f, 0.3f);
            descriptionPane.position = new Vector2(0.1f, 0.65f);
            descriptionPane.texture = "mbox";
            descriptionPane.color = new Color(PersistentData.instance.UIColor, 150);
            gui.AddPanel(descriptionPane);

            float detailPaneWidth = 0.35f;
            float detailPaneHeight = 0.06f;

            {
                // The first column starts at x 0.5 − 0.35 = 0.15, with rows at y 0.68, 0.74, 0.80
                // and 0.86. After panel 3 the position resets to y 0.68 and x 0.5, so panels 4–7
                // form the right column ending at x 0.85.
                float finalXpos = 0.5f - detailPaneWidth;
                float finalYpos = 0.68f;

                float xPos = finalXpos;
                float yPos = finalYpos;
                for (int i = 0; i < 8; i++)
                {
                    Panel p = new Panel();
                    p.active = true;
                    p.position = new Vector2(xPos, yPos);
                    p.size = new Vector2(detailPaneWidth, detailPaneHeight);
                    p.texture = "textbackground";
                    detailPanels[i] = p;
                    gui.AddPanel(p);

                    if (i == 3)
                    {
                        yPos = finalYpos;
                        xPos = 0.5f;
                    }
                    else
                    {
                        yPos += detailPaneHeight;
                    }
                }
                // Each link becomes a thin cylinder of radius 0.05, stretched along its Z axis to
                // the distance between the two stars. It is blue if it touches currentIndex and
                // red otherwise, matching the hint about blue lines to neighbours.
                foreach (Universe.Link link in Universe.instance.CurrentLinks)
                {
                    Vector3 from = Universe.instance.CurrentSystems[link.index1].position;
                    Vector3 to = Universe.instance.CurrentSystems[link.index2].position;
                    
                    Vector3 dir = to;
                    dir -= from;

                    Vector3 mid = to + from;
                    mid *= 0.5f;
                    
                    ModuleObject linkMesh = new ModuleObject();
                    meshes = new MeshesModule(linkMesh);
                    mesh = meshes.addMesh("cylinder");
                    meshes.setScale(mesh, new Vector3(0.05f, 0.05f, dir.Length()));
                    if (link.index1 == currentIndex || link.index2 == currentIndex)
                    {
                        meshes.setDiffuseColor(mesh, Color.Blue.ToVector3());
                    }
                    else
                    {
                        meshes.setDiffuseColor(mesh, Color.Red.ToVector3());
                    }
                    Matrix m = Matrix.CreateLookAt(from, to, Vector3.Up);
                    // Clearing the translation before inverting leaves a pure rotation that aligns
                    // the cylinder's Z axis with the line between the stars; the midpoint
                    // translation is applied after. Example: stars at (0,0,0) and (4,0,0) give
                    // length 4 and a centre at (2,0,0).
                    m.Translation = Vector3.Zero;
                    m = Matrix.Invert(m);
                    linkMesh.World = m;
                    linkMesh.World *= Matrix.CreateTranslation(mid);
                }

                // Objects created after this point are no longer made while this scene is the
                // active scene.
                Scene.activeScene = null;

                if (!PersistentData.instance.DoneHint(PersistentData.EHint.ECreatePortal))
                {
                    // Shown every time the map opens until Deinit marks this hint done after a
                    // destination differing from the current system is chosen.
                    Scene.AddScene(new TimedHint("Hint\nUse the left joystick to move the planet selector around the galaxy, then press the A button to generate a warp portal to that planet.\n\nYou may only choose neighbouring planets as destinations, connected with a blue line to the current planet.\n\n\nCalneVo Hint:\nYou can use the right joystick to rotate the map!", 1f),
                        Device.instance.GraphicsDevice);
                }

                // The stats scene is added only when not docked; Deinit removes it again unless
                // the game is quitting.
                if (DockedScene.instance == null)
                {
                    this.mapStatsScene = new MapStatsScene();
                    Scene.AddScene(this.mapStatsScene, Device.instance.GraphicsDevice);
                }
            }
        }

        /// <summary>
        /// Uses non-premultiplied blending so the alpha in the panel colours takes effect. It draws
        /// the 3D scene only after Process has run, then the GUI, then queues the title and detail
        /// text and draws all text. The title "Level N: name" is centred in the title panel at 1.8
        /// scale. For a 1280 × 720 viewport the centre is (0.5, 0.075) → (640, 54), minus half the
        /// scaled text size.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {
            device.BlendState = BlendState.NonPremultiplied;

            if (doneProcess)
            {
                // Only depth is cleared, so colour already on screen stays and the map meshes are
                // depth-tested only against each other.
                device.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
                RenderNoText(device);
            }

            gui.Render(device);

            int cluster = PersistentData.instance.CurrentCluster;

            float testScale = 1.8f;
            string testStr = "Level " + (cluster + 1) + ": " + Types.instance.getRiftName(cluster);
            Vector2 testPos = title.position;
            Vector2 testDimensions = Text.instance.getDimensions(testStr) * testScale;
            testPos.X += title.size.X / 2;
            testPos.Y += title.size.Y / 2;
            testPos.X *= device.Viewport.Width;
            testPos.Y *= device.Viewport.Height;
            testPos.X -= testDimensions.X / 2;
            testPos.Y -= testDimensions.Y / 2;

            TextList.Entry testEntry = this.SceneText.AddText(testStr,testPos, Color.White);
            testEntry.scale = testScale;

            // The rows are hidden while the hover ring is moving, because Process switches the
            // panels off until the move ends.
            if (descriptionPane.active)
            {
                Universe.Galaxy selected = Universe.instance.getSystemInCurrentCluster(hoverIndex);

                Vector2 tmpPos = descriptionPane.position;
                tmpPos.X += 0.25f;
                tmpPos.Y += 0.05f;
                tmpPos.X *= device.Viewport.Width;
                tmpPos.Y *= device.Viewport.Height;

                int n = 0;
                Vector2 addjustedPos = new Vector2(3, 0);

                // Row n's anchor lies at percent of panel n's width and 0.0125 below its top,
                // converted to pixels. For example, x 0.15 + 0.35 × 0.5 = 0.325 gives 416 px on a
                // 1280 px viewport. Gossip rows are centred on the anchor; other rows put the
                // value 3 px right of it and the black label ending 3 px left of it.
                foreach (SystemInfoText t in systemInfoText)
                {
                    float percent = t.left ? 0.22f : 0.5f;
                    if (t.name == string.Empty)
                    {
                        tmpPos = detailPanels[n].position;
                        tmpPos.X += detailPanels[n].size.X * percent;
                        tmpPos.Y += 0.0125f;
                        tmpPos.X *= device.Viewport.Width;
                        tmpPos.Y *= device.Viewport.Height;
                        tmpPos.X -= t.valDimenstions.X*0.5f;
                        this.SceneText.AddText(t.val, tmpPos, t.valColor);
                    }
                    else
                    {
                        tmpPos = detailPanels[n].position;
                        tmpPos.X += detailPanels[n].size.X * percent;
                        tmpPos.Y += 0.0125f;
                        tmpPos.X *= device.Viewport.Width;
                        tmpPos.Y *= device.Viewport.Height;

                        this.SceneText.AddText(t.val, tmpPos + addjustedPos, t.valColor);

                        tmpPos.X -= t.nameDimenstions.X + 3;
                        this.SceneText.AddText(t.name, tmpPos, Color.Black);
                    }
                    n++;
                }
            }

            // The text queued by both Process and Render is drawn only after the first Process
            // call.
            if (doneProcess)
            {
                Text.instance.DrawText(SceneText);
            }
        }

        /// <summary>
        /// Toggles the help and set icons, the description pane and all eight detail panels
        /// together. help.active also gates the Y button and the enlarged hovered name pane in
        /// Process.
        /// </summary>
        private void setPanelsToActive(bool active)
        {
            help.active = active;
            setDest.active = active;
            descriptionPane.active = active;
            foreach (Panel p in detailPanels)
            {
                p.active = active;
            }
        }

        /// <summary>
        /// The ring gets the UI colour if a link joins PersistentData.CurrentSystem and the hovered
        /// system, and red otherwise; this matches the rule the A button enforces in Process.
        /// </summary>
        private void updateHoverColor()
        {
            if (Universe.instance.LinkExistsInCurrentCluster(PersistentData.instance.CurrentSystem, hoverIndex))
            {
                planetHover.meshes.setDiffuseColor(0, PersistentData.instance.UIColor.ToVector3());
            }
            else
            {
                planetHover.meshes.setDiffuseColor(0, Color.Red.ToVector3());
            }
        }

        /// <summary>
        /// While help is visible and no message box is open, Y builds a description of the hovered
        /// planet and opens a MessageBoxScene. Trade advice and status are given only for known
        /// systems. The gossip part repeats the getGossipString checks with longer sentences and
        /// falls back to a fixed line. Checking MessageBoxSceneActive keeps repeated Y presses from
        /// stacking boxes.
        /// </summary>
        private void processInput()
        {
            if (help.active && !MessageBoxScene.MessageBoxSceneActive &&
                Input.instance.IsClicked(Input.EButton.Y))
            {
                Audio.instance.Play("ui04");
                Universe.Galaxy planet = Universe.instance.CurrentSystems[hoverIndex];
                string txt = planet.name + "\n";

                if (PersistentData.instance.SystemInfo[planet.index])
                {
                    Types.EPlanetType bestType = Types.instance.getBestSellType(planet.type);

                    txt += "This planet is " + Types.instance.getPlanetType(planet.type) + ". ";
                    txt += "Goods bought here will get the best deal if sold at " + Types.instance.getPlanetType(bestType) + " planets. ";

                    if (planet.type == Types.EPlanetType.EUninhabited)
                    {
                        txt += "But all goods sold here will be traded for a loss!";
                    }
                    else
                    {
                        Types.EPlanetType bestBuyType = Types.instance.getBestBuyType(planet.type);
                        txt += "Goods bought at " + Types.instance.getPlanetType(bestBuyType) + " planets will get the best deal if sold here.";
                    }


                    if (planet.status == Types.EStatus.EOccupiedPirate || planet.status == Types.EStatus.EOccupiedAlien)
                    {
                        txt += "\n\n";
                        string invader;
                        if(planet.status == Types.EStatus.EOccupiedAlien)
                        {
                            invader = "Aliens";
                        }
                        else
                        {
                            invader = "Pirates";
                        }
                        txt += planet.name + " is currently occupied by " + invader;
                        txt += ", only the foolish or well armed adventurer risk trading with this planet. ";
                        txt += "To rid this planet of the invaders, take on the System Saviour objective at neighboring planets!";
                    }
                    else if (planet.status == Types.EStatus.EWar)
                    {
                        txt += "\n\n";
                        // statusGalaxy is used as an index into CurrentSystems to name the other
                        // side of the war.
                        txt += planet.name + " is currently at war with " + Universe.instance.CurrentSystems[planet.statusGalaxy].name + ". ";
                        txt += "Be careful and don't get mixed up in the fray, or make a war profit and join in!";
                    }
                }
                else
                {
                    txt += "Nothing is known about this planet. To obtain it's information you must either travel to it, or visit the Canteen and purchase data uploads from the locals!";
                }

                // gossip
                txt += "\n\nGossip:\n";
                bool hasGossip = false;
                if (planet.desiredGoods != null && PersistentData.instance.DesiredGoods[planet.index] == PersistentData.EDesiredGoodsState.EPurchased)
                {
                    txt += "This planet is desperate for " +
                            planet.desiredGoods.GetDesiredGoods().name
                            + " (found at " + Types.instance.getPlanetType(planet.desiredGoods.type)
                            + " planets), and will accordingly pay superb rates for it.\n";
                    hasGossip = true;
                }
                if (planet.index == PersistentData.instance.DragonLocation)
                {
                    txt += "The " + Types.instance.getDragonName(Universe.instance.getCurrentCluster().Index) + " was last seen here.\n";
                    hasGossip = true;
                }
                foreach (LocalGossip.Item i in PersistentData.instance.Gossip)
                {
                    if (i.specialItemSystem >= 0 && this.hoverIndex == i.specialItemSystem &&
                        !PersistentData.instance.SpecialItems.Purchased.Contains(this.hoverIndex))
                    {
                        txt += "You sources have reported this planet has " 
                            + Universe.instance.getCurrentSpecialItemSingular() 
                            + " available for sale";
                        hasGossip = true;
                        break;
                    }
                }
                if (!hasGossip)
                {
                    txt += "No local knowledge is known about this planet; try visiting the Canteen to discover useful facts!";
                }

                Scene.AddScene(new MessageBoxScene(txt), Device.instance.GraphicsDevice);
            }
        }
        
        /// <summary>
        /// Marks that a frame has been processed, handles Y, and spins the current and hover rings
        /// in opposite directions at one radian per time unit. While a message box is open,
        /// selection, movement and camera updates are skipped, but the labels are still projected.
        /// </summary>
        public override void Process(float time)
        {
            doneProcess = true;
            processInput();

            planetCurrent.angle += time;

            planetHover.angle -= time;

            if (!MessageBoxScene.MessageBoxSceneActive)
            {
                // A new non-negative hover index starts a move from the old hovered system to the
                // new one. Its duration is distance / 15, so 30 units takes 2 time units. The
                // panels hide and the rows are rebuilt for the new system at once.
                if (input.CurrentHoverIndex >= 0 && hoverIndex != input.CurrentHoverIndex)
                {
                    Universe.Galaxy d = Universe.instance.getSystemInCurrentCluster(input.CurrentHoverIndex);

                    anchor = Universe.instance.getSystemInCurrentCluster(hoverIndex);
                    destination = d;
                    moveTime = (destination.position - anchor.position).Length() / 15f;
                    moveTimeout = moveTime;
                    hoverIndex = input.CurrentHoverIndex;
                    setPanelsToActive(false);

                    populateSystemInfoText(d);
                }
                Vector3 pos = Vector3.Zero;
                float scale = 1f;
                // During a move, stick input is off. When the remaining time drops below zero, it
                // is clamped to zero, a sound plays, the panels reappear and the ring is
                // recoloured for the new system.
                if (moveTimeout > 0f)
                {
                    input.ActiveInput = false;
                    moveTimeout -= time;
                    if (moveTimeout < 0f)
                    {
                        moveTimeout = 0f;
                        Audio.instance.Play("ui02");
                        setPanelsToActive(true);
                        updateHoverColor();
                    }

                    // Linear progress is eased as (sin(π·p − π/2) + 1) / 2, which equals (1 − cos
                    // πp) / 2. It maps 0 → 0, 0.5 → 0.5 and 1 → 1 with zero slope at both ends;
                    // for example, p = 0.25 gives about 0.146.
                    float per = 1f - moveTimeout / moveTime;
                    per = (float)Math.Sin(per * Math.PI - Math.PI / 2) + 1; // slow at start and finish
                    per *= 0.5f;
                    pos = Vector3.Lerp(anchor.position, destination.position, per);

                    // The ring's size blends between the two star sizes with the same eased
                    // factor; only the X component is used.
                    Vector2 a1 = Vector2.One * anchor.starSize;
                    Vector2 b1 = Vector2.One * destination.starSize;
                    Vector2 v = Vector2.Lerp(a1, b1, per);
                    scale = v.X;

                    planetHover.meshes.setScale(0, Vector3.One * scale * planetHover.scale);
                }
                else
                {
                    // When idle, the selector rests on the hovered star and stick input is enabled
                    // again.
                    Universe.Galaxy hovered = Universe.instance.getSystemInCurrentCluster(hoverIndex);
                    input.ActiveInput = true;
                    pos = hovered.position;
                    scale = hovered.starSize;

                    // During an ambush, A only shows a warp error. Otherwise it accepts a hovered
                    // system other than the player's own that is linked to it: the destination
                    // ring is moved and resized and, when not docked, this scene removes itself
                    // and clears SpaceShipInputModule's reference. Any other press plays the error
                    // sound. When docked, the map stays open after a selection.
                    if (Input.instance.IsClicked(Input.EButton.A))
                    {
                        // stops player trying exploring unconnected planet
                        bool error = false;

                        if (PersistentData.instance.Ambush)
                        {
                            Audio.instance.Play("ui01");
                            string messageboxString = "Warp error!\nUnable to initiate warp sequence, warp dampers detected. Destroy all warp dampers to create a portal.";
                            Scene.AddScene(new MessageBoxScene(messageboxString), Device.instance.GraphicsDevice);
                        }
                        else if (error ||
                            (PersistentData.instance.CurrentSystem != hoverIndex &&
                                Universe.instance.LinkExistsInCurrentCluster(PersistentData.instance.CurrentSystem, hoverIndex)))
                        {
                            Audio.instance.Play("ui12");
                            selectedIndex = hoverIndex;

                            planetDestination.meshes.setScale(0,
                                Vector3.One * Universe.instance.getSystemInCurrentCluster(selectedIndex).starSize * planetDestination.scale);

                            if (DockedScene.instance == null)
                            {
                                Scene.RemoveScene(this);
                                SpaceShipInputModule.instance.MapScene = null;
                            }
                        }
                        else
                        {
                            Audio.instance.Play("ui01");
                        }
                    }
                }
                // During an ambush, the current ring sits halfway to the original ambush system;
                // for example, (0,0,0) and (10,0,0) give (5,0,0).
                Vector3 currentPos = Universe.instance.getSystemInCurrentCluster(PersistentData.instance.CurrentSystem).position;
                if (PersistentData.instance.Ambush)
                {
                    currentPos = currentPos + (Universe.instance.getSystemInCurrentCluster(PersistentData.instance.OriginalAmbushIndex).position - currentPos) * 0.5f;
                }
                // XNA multiplies row vectors, so the leftmost matrix applies first: the ring spins
                // in its own plane, is tilted by 1 radian, turned with the view, then moved to the
                // star.
                planetCurrent.obj.World = Matrix.CreateRotationY(planetCurrent.angle);
                planetCurrent.obj.World *= Matrix.CreateRotationX(1.0f);
                planetCurrent.obj.World *= Matrix.CreateRotationY(input.ViewAngle);
                planetCurrent.obj.World *= Matrix.CreateTranslation(currentPos);

                planetHover.obj.World = Matrix.CreateRotationY(planetHover.angle);
                planetHover.obj.World *= Matrix.CreateRotationX(1.0f);
                planetHover.obj.World *= Matrix.CreateRotationY(input.ViewAngle);
                planetHover.obj.World *= Matrix.CreateTranslation(pos);
                
                // The camera orbits the target: the offset (0, 5, 10) is rotated by ViewAngle
                // about Y, so the eye stays 5 above and 10 out. Since the offset always has a
                // horizontal length of 10, forward is never parallel to Up and the cross products
                // stay valid. Inverting the look-at view matrix gives the camera's world matrix.
                Matrix m = Matrix.CreateRotationY(input.ViewAngle);
                Vector3 offset = Vector3.Transform(new Vector3(0, 5, 10), m);
                Vector3 eyePos = pos + offset;

                Vector3 forward = Vector3.Normalize(pos - eyePos);

                // calculate the forward and up vectors, with forward the local Z axis
                Vector3 right = Vector3.Normalize(Vector3.Cross(forward, Vector3.Up));
                Vector3 up = Vector3.Normalize(Vector3.Cross(right, forward));

                Matrix cameraOrientation = Matrix.Invert(Matrix.CreateLookAt(
                    eyePos, pos, up));
                camera.World = cameraOrientation;

                // planetDestination.angle is never changed here, so this ring does not spin; it
                // always sits on the selectedIndex system.
                planetDestination.obj.World = Matrix.CreateRotationY(planetDestination.angle);
                planetDestination.obj.World *= Matrix.CreateRotationX(1.0f);
                planetDestination.obj.World *= Matrix.CreateRotationY(input.ViewAngle);
                planetDestination.obj.World *= Matrix.CreateTranslation(Universe.instance.getSystemInCurrentCluster(selectedIndex).position);
            }
            // Text stuff
            base.Process(time);
            // Each star's name is projected to pixels and raised 10 px. Every pane is first reset
            // to its base size. The hovered pane, while help is visible, is widened to at least 75
            // and made 50 taller to hold "Set" and "Info"; the camera keeps the hovered star at
            // screen centre, next to the A and Y icons. Each pane sits 10 px left and 3 px above
            // its label.
            int n = 0;
            foreach (Universe.Galaxy system in Universe.instance.CurrentSystems)
            {
                // An identity world matrix is used because the star positions are already in world
                // space; only the X and Y of the result are used.
                Vector3 projectedPos = Device.instance.GraphicsDevice.Viewport.Project(system.position, cameraData.Projection, cameraData.View, Matrix.Identity);
                projectedPos.Y -= 10;
                
                this.SceneText.AddText(system.name, new Vector2(projectedPos.X, projectedPos.Y), Color.White);
                planetPanes[n].size.X = planetPaneSizes[n].X;
                planetPanes[n].size.Y = planetPaneSizes[n].Y;
                if (n == hoverIndex && help.active)
                {
                    planetPanes[n].size.X = Math.Max(75, planetPaneSizes[n].X);
                    planetPanes[n].size.Y += 50;
                    this.SceneText.AddText("Set", new Vector2(projectedPos.X + 30, projectedPos.Y + 22), Color.White);
                    this.SceneText.AddText("Info", new Vector2(projectedPos.X + 30, projectedPos.Y + 45), Color.White);
                }
                planetPanes[n].position.X = projectedPos.X-10;
                planetPanes[n].position.Y = projectedPos.Y-3;

                n++;
            }
        }

        /// <summary>
        /// One detail row: left chooses the 22% anchor, and the two sizes are measured by
        /// populateSystemInfoText for use in Render.
        /// </summary>
        class SystemInfoText
        {
            public bool left = false;
            public string name = string.Empty;
            public string val = string.Empty;
            public Vector2 nameDimenstions = Vector2.Zero;
            public Vector2 valDimenstions = Vector2.Zero;
            public Color valColor = Color.White;
        }

        /// <summary>
        /// angle accumulates the spin set by Process, and scale is the base factor multiplied by a
        /// star's size whenever the ring is resized.
        /// </summary>
        class PlanetSelector
        {
            public ModuleObject obj;
            public MeshesModule meshes;
            public float angle;
            public float scale = 1.0f;
        }
    }
}
