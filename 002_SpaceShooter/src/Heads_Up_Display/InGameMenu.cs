/*
 * Pause menu shown over the running game. Init builds the main menu (Resume, Options, Load
 * Autosave, Hint, Quit and, when the input module allows it, Buy Game) and nested option menus for
 * control scheme, sound effects and Y-axis inversion, each marking its current choice with a check
 * icon. Button clicks reach the menu through small callback classes that forward to its public
 * methods. Quit and Load Autosave open a yes/no box and set a flag, and Process then polls that
 * box's shared result every frame until it reads yes or no. Init turns off
 * SpaceShipInputModule.drawGui and Deinit puts it back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using static MyFramework.Gui;

namespace SpaceShooter
{
    class InGameMenu : MenuScene
    {
        /// <summary>
        /// Static, so other code can tell that the pause menu is open. It is set at the end of Init
        /// and cleared in Deinit or when a quit is confirmed.
        /// </summary>
        public static bool InGameMenuActive = false;

        Game1 runningGame;
        /// <summary>
        /// Back is not checked on the first Process call, so the menu stays open for at least one
        /// frame.
        /// </summary>
        bool firstFrame = true;
        Panel controlsPanel = new Panel();
        
        Menu optionsMenu;
        Menu invertYMenu;
        Menu sfxMenu;
        Menu controlSchemeMenu;
        /// <summary>
        /// The two flags below are set once a yes/no box has been opened for quitting or for
        /// loading the autosave, and Process keeps polling YesNoMessageBoxScene.YesNoResult while
        /// they stay true.
        /// </summary>
        bool tryingToQuit = false;
        bool tryingToLoadAutosave = false;
        /// <summary>
        /// Holds the value of SpaceShipInputModule.drawGui that Init saved, so Deinit can restore
        /// it.
        /// </summary>
        bool drawGui;
        /// <summary>
        /// Set once the marketplace guide has been opened, so ProcessBuy waits for the guide to
        /// close before it checks the trial state.
        /// </summary>
        bool testForPurchase = false;

        public InGameMenu(Game1 game)
        {
            runningGame = game;
        }
        /// <summary>
        /// Base for the button callbacks. Each one holds the owning menu, and its clicked override
        /// forwards to one of that menu's public methods and returns the Menu that method hands
        /// back.
        /// </summary>
        private class InGameMenuCallback : Callback
        {
            protected InGameMenu inGameMenu;

            public InGameMenuCallback(InGameMenu scene)
            {
                inGameMenu = scene;
            }
        }

        private class ResumeCallback : InGameMenuCallback
        {
            public ResumeCallback(InGameMenu menu)
                : base(menu)
            {
            }
            public override Menu clicked()
            {
                Audio.instance.Play("ui04");
                return inGameMenu.Resume();
            }
        }
        private class QuitCallback : InGameMenuCallback
        {
            public QuitCallback(InGameMenu menu)
                : base(menu)
            {
            }
            public override Menu clicked()
            {
                return inGameMenu.Quit();
            }
        }
        private class HintCallback : InGameMenuCallback
        {
            public HintCallback(InGameMenu menu)
                : base(menu)
            {
            }
            public override Menu clicked()
            {
                return inGameMenu.Hint();
            }
        }
        private class LoadAutosaveCallback : InGameMenuCallback
        {
            public LoadAutosaveCallback(InGameMenu menu)
                : base(menu)
            {
            }
            public override Menu clicked()
            {
                return inGameMenu.LoadAutosave();
            }
        }
        private class ControlSchemeCallback : InGameMenuCallback
        {
            private Controls.ESchemeType type;
            /// <summary>
            /// Row position of this button, passed through so the check icon is drawn beside the
            /// chosen entry.
            /// </summary>
            private float yPos;
            public ControlSchemeCallback(InGameMenu scene, Controls.ESchemeType controlType, float y)
                : base(scene)
            {
                type = controlType;
                yPos = y;
            }
            public override Menu clicked()
            {
                Audio.instance.Play("ui12");
                return inGameMenu.ControlScheme(type, yPos);
            }
        }
        private class InvertYCallback : InGameMenuCallback
        {
            private bool invert = true;
            private float yPos;
            public InvertYCallback(InGameMenu scene, bool invertY, float y)
                : base(scene)
            {
                invert = invertY;
                yPos = y;
            }
            public override Menu clicked()
            {
                Audio.instance.Play("ui12");
                return inGameMenu.InvertY(invert, yPos);
            }
        }
        private class ToggleSFXCallback : InGameMenuCallback
        {
            private bool active = true;
            private float yPos;
            public ToggleSFXCallback(InGameMenu scene, bool on, float y)
                : base(scene)
            {
                active = on;
                yPos = y;
            }
            public override Menu clicked()
            {
                Audio.instance.Play("ui12");
                return inGameMenu.ToggleSFX(active, yPos);
            }
        }
        private class BuyGameCallback : InGameMenuCallback
        {
            public BuyGameCallback(InGameMenu scene)
                : base(scene)
            {
            }
            public override Menu clicked()
            {
                Audio.instance.Play("ui12");
                return inGameMenu.BuyGame();
            }
        }

        public override void Init(GraphicsDevice device)
        {
            drawGui = SpaceShipInputModule.drawGui;
            SpaceShipInputModule.drawGui = false;
            MainMenu.Position = new Vector2(0.2f, 0.2f);
            addSelected(MainMenu);
            // Layout uses normalized screen units with 0.08 between rows. Resume sits at 0.1 and
            // Options at 0.18, and the options submenu starts on the Options row, so Control
            // scheme, SFX and Invert Y land at 0.18, 0.26 and 0.34.
            float yPos = 0.1f;
            addButton(MainMenu, yPos, "Resume", new ResumeCallback(this));
            yPos += 0.08f;
            addButton(MainMenu, yPos, "Options", null);
            optionsMenu = createMenu(mainMenu, yPos);
            MainMenu.Items[1].menu = optionsMenu;
            addIcon(MainMenu, MainMenu.Items[1], yPos, string.Empty);

            addButton(optionsMenu, yPos, "Control scheme", null);
            yPos += 0.08f;
            addButton(optionsMenu, yPos, "SFX", null);
            yPos += 0.08f;
            addButton(optionsMenu, yPos, "Invert Y Axis", null);
            
            // Steps back to the first options row (0.34 - 0.16 = 0.18). Every submenu and check
            // icon below is placed relative to this value.
            float initialYPos = yPos - 0.16f;

            controlSchemeMenu = createMenu(optionsMenu, yPos - 0.16f);            
            optionsMenu.Items[0].menu = controlSchemeMenu;
            addIcon(optionsMenu, optionsMenu.Items[0], yPos - 0.16f, string.Empty);

            yPos = initialYPos;
            // Buttons must be added in the enum's order, because ControlScheme and Render use the
            // scheme value cast to int as the item index.
            addButton(controlSchemeMenu, yPos, Controls.instance.GetLabel(Controls.ESchemeType.eLanrolix), 
                new ControlSchemeCallback(this, Controls.ESchemeType.eLanrolix, yPos));
            yPos += 0.08f;
            addButton(controlSchemeMenu, yPos, Controls.instance.GetLabel(Controls.ESchemeType.eWelnedex), 
                new ControlSchemeCallback(this, Controls.ESchemeType.eWelnedex, yPos));
            yPos += 0.08f;
            addButton(controlSchemeMenu, yPos, Controls.instance.GetLabel(Controls.ESchemeType.eBravelix), 
                new ControlSchemeCallback(this, Controls.ESchemeType.eBravelix, yPos));
            yPos += 0.08f;
            addButton(controlSchemeMenu, yPos, Controls.instance.GetLabel(Controls.ESchemeType.eRalbeto), 
                new ControlSchemeCallback(this, Controls.ESchemeType.eRalbeto, yPos));
            
            // Places the check on the current scheme's row. For example, index 2 gives 0.18 + 0.16
            // = 0.34. This call also passes the current scheme to SetScheme again.
            int index = (int) Controls.instance.CurrentScheme;
            ControlScheme(Controls.instance.CurrentScheme, initialYPos + 0.08f * index);

            sfxMenu = createMenu(optionsMenu, initialYPos + 0.08f);
            optionsMenu.Items[1].menu = sfxMenu;
            addIcon(optionsMenu, optionsMenu.Items[1], initialYPos + 0.08f, string.Empty);
            yPos = initialYPos + 0.08f;
            addButton(sfxMenu, yPos, "On", new ToggleSFXCallback(this, true, yPos));
            yPos = initialYPos + 0.16f;
            addButton(sfxMenu, yPos, "Off", new ToggleSFXCallback(this, false,  yPos));

            // On sits at initialYPos + 0.08 and Off at + 0.16, so the offset picks the row of the
            // stored setting for the check icon.
            float offset = 0.16f;
            if (PersistentData.instance.Sfx)
            {
                offset = 0.08f;
            }
            
            ToggleSFX(PersistentData.instance.Sfx, initialYPos + offset);


            invertYMenu = createMenu(optionsMenu, initialYPos + 0.16f);
            optionsMenu.Items[2].menu = invertYMenu;
            addIcon(optionsMenu, optionsMenu.Items[2], initialYPos + 0.16f, string.Empty);
            yPos = initialYPos + 0.16f;
            addButton(invertYMenu, yPos, "Yes", new InvertYCallback(this, true, yPos));
            yPos = initialYPos + 0.24f;
            addButton(invertYMenu, yPos, "No", new InvertYCallback(this, false, yPos));
            
            // Makes the same choice for Yes at + 0.16 and No at + 0.24.
            offset = 0.24f;
            if (Controls.instance.InvertYAxis)
            {
                offset = 0.16f;
            }
            InvertY(Controls.instance.InvertYAxis, initialYPos + offset);
            // The remaining main-menu rows follow Options: Load Autosave at 0.26, Hint at 0.34,
            // Quit at 0.42 and, when shown, Buy Game at 0.50, which makes Buy Game item 5.
            yPos = initialYPos + 0.08f;
            addButton(MainMenu, yPos, "Load Autosave", new LoadAutosaveCallback(this));
            yPos += 0.08f;
            addButton(MainMenu, yPos, "Hint!", new HintCallback(this));
            yPos += 0.08f;
            addButton(MainMenu, yPos, "Quit", new QuitCallback(this));
            
            if (MyFramework.Input.instance.showBuyButton())
            {
                yPos += 0.08f;
                addButton(MainMenu, yPos, "Buy Game", new BuyGameCallback(this));
            }

            // Backdrop for the control-scheme preview: half the screen width scaled by
            // WidthMultiplier, 0.415 tall, centred horizontally from y 0.52, in the UI colour at
            // alpha 190. It starts hidden, and Render shows it only while the scheme submenu is
            // active.
            controlsPanel = new Panel();
            controlsPanel.texture = "invpanel";
            controlsPanel.size = new Vector2(0.5f * Device.instance.WidthMultiplier, 0.415f);
            controlsPanel.position = new Vector2(0.5f - controlsPanel.size.X * 0.5f, 0.52f);
            controlsPanel.color = new Color(PersistentData.instance.UIColor, 190);
            controlsPanel.active = false;
            gui.AddPanel(controlsPanel);

            // base.Init runs only after every menu and panel has been added, and the main menu is
            // activated after it.
            base.Init(device);
            MainMenu.Active = true;
            InGameMenuActive = true;
        }

        /// <summary>
        /// Returns true while the marketplace guide is still visible, which makes Process skip
        /// input and base processing for that frame. Once the guide closes outside trial mode, it
        /// removes the Buy Game button (item 5 and its panel) and resets the selection to Resume so
        /// that it cannot point past the shortened list.
        /// </summary>
        private bool ProcessBuy()
        {
            if (testForPurchase)
            {
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    return true;
                }
                else
                {
                    testForPurchase = false;
                    if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        gui.RemovePanel(MainMenu.Items[5].panel);
                        MainMenu.Items.Remove(MainMenu.Items[5]);
                        MainMenu.CurrentIndex = 0;
                    }
                }
            }
            return false;
        }

        public override void Process(float time)
        {
            if (ProcessBuy())
            {
                return;
            }
            if (!firstFrame)
            {
                if (MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.Back, true))
                {
                    Resume();
                }
            }
            firstFrame = false; 


            // Quit is checked before the autosave flag. While the box has no yes or no result, the
            // flag stays set and the check repeats next frame.
            if (tryingToQuit)
            {
                if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eYes)
                {
                    InGameMenuActive = false;
                    quitToFrontEnd();
                    tryingToQuit = false;
                    
                }
                else if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eNo)
                {
                    tryingToQuit = false;
                }
            }
            else if (tryingToLoadAutosave)
            {
                if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eYes)
                {
                    tryingToLoadAutosave = false;
                    // All scenes, this menu included, are removed before the loading scene is
                    // added.
                    MyFramework.Scene.RemoveAllScenes();
                    MyFramework.Scene.AddScene(new LoadAutoSaveScene(PersistentData.instance.PlayerName), Device.instance.GraphicsDevice);
                }
                else if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eNo)
                {
                    tryingToLoadAutosave = false;
                }
            }
            base.Process(time);
        }

        public override void Deinit()
        {
            base.Deinit();
            SpaceShipInputModule.drawGui = drawGui;
            InGameMenuActive = false;
        }


        /// <summary>
        /// Draws a label and value pair around x 0.47. The value starts there, and the label is
        /// shifted left by its own width in screen pixels so that it ends where the value begins.
        /// </summary>
        private void RenderCombo(string label, string value, float yPos)
        {
            float labelWidth = Text.instance.getDimensions(label).X;
            Vector2 pos = Device.instance.ConvertToScreenCoords(new Vector2(0.47f, yPos));
            SceneText.AddText(value, pos, Color.White);
            pos.X -= labelWidth;
            SceneText.AddText(label, pos, PersistentData.instance.LightUiColor);
        }
        public override void Render(GraphicsDevice device)
        {
            // The preview follows the highlighted item (CurrentIndex) rather than the scheme
            // already set, so moving through the list shows each scheme before it is picked.
            controlsPanel.active = controlSchemeMenu.Active;
            if (controlSchemeMenu.Active)
            {
                Controls.Scheme scheme = Controls.instance.GetScheme((Controls.ESchemeType)controlSchemeMenu.CurrentIndex);
                float baseY = 0.54f;
                string text = "Control Scheme: " + scheme.label;
                float labelWidth = Text.instance.getDimensions(text).X;
                // The title is centred on x 0.5 by moving it left by half its width, and each
                // following row sits 0.05 lower.
                Vector2 pos = Device.instance.ConvertToScreenCoords(new Vector2(0.5f, baseY));
                pos.X -= labelWidth * 0.5f;
                SceneText.AddText(text, pos, Color.White);
                baseY += 0.05f;
                RenderCombo("Accelerate: ", Controls.instance.GetControlValueLabel(scheme.speed), baseY);
                baseY += 0.05f;
                RenderCombo("Shoot: ", Controls.instance.GetControlButtonLabel(scheme.shooting), baseY);
                baseY += 0.05f;
                RenderCombo("Roll: ", Controls.instance.GetControlValueLabel(scheme.roll), baseY);
                baseY += 0.05f;
                RenderCombo("Pitch: ", Controls.instance.GetControlValueLabel(scheme.pitch), baseY);
                baseY += 0.05f;
                RenderCombo("Yaw: ",Controls.instance.GetControlValueLabel(scheme.yaw), baseY);
                baseY += 0.05f;
                // These two rows are fixed text and are not read from the scheme.
                RenderCombo("Reverse Look: ", "Left Trigger", baseY);
                baseY += 0.05f;
                RenderCombo("Thrust: ", "Right Shoulder", baseY);
                baseY += 0.05f;
            }
            base.Render(device);
        }

        private void quitToFrontEnd()
        {
            MyFramework.Scene.AddScene(new ExitGameTransition(), Device.instance.GraphicsDevice);
        }
        public Menu Quit()
        {
            string msg = "Quit game\nAre you sure you want to quit?";
            // The unsaved-state warning is added only when no docked scene exists and
            // PersistentData reports changed stats.
            if (null == DockedScene.instance && PersistentData.instance.StatsChanged)
            {
                msg += " You have unsaved state, proceed to the nearest dock and enter to preserve your ship, or these will be lost if you continue to quit.";
            }
            MyFramework.Scene.AddScene(new YesNoMessageBoxScene(msg), Device.instance.GraphicsDevice);
            tryingToQuit = true;
            return MainMenu;
        }
        public Menu Hint()
        {
            // Only one hint scene is opened at a time, so a click while one is showing does
            // nothing.
            if (null == HintScene.instance)
            {
                string msg = "Hint\n" + HintScene.getText();
                MyFramework.Scene.AddScene(new HintScene(msg), Device.instance.GraphicsDevice);
            }
            return MainMenu;
        }
        public Menu LoadAutosave()
        {
            // In trial mode a plain message box is shown and no flag is set, so Process has
            // nothing to poll.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                MyFramework.Scene.AddScene(new MessageBoxScene("Save/Load\nSaving and Loading is disabled in trial mode."), Device.instance.GraphicsDevice);
            }
            else
            {
                string msg = "Load AutoSave\nAre you sure you want to load to the last docked point?";
                if (null == DockedScene.instance && PersistentData.instance.StatsChanged)
                {
                    msg += " You have unsaved state, if you want to save this state, proceed to the nearest dock and enter to preserve your ship.";
                }
                MyFramework.Scene.AddScene(new YesNoMessageBoxScene(msg), Device.instance.GraphicsDevice);
                tryingToLoadAutosave = true;
            }
            return MainMenu;
        }
        public Menu BuyGame()
        {
            // If ShowMarketplace throws, the error text is shown and testForPurchase stays false,
            // so ProcessBuy does nothing.
            try
            {
                Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(MyFramework.Input.instance.PlayerIndex);
                testForPurchase = true;
            }
            catch (Exception E)
            {
                MyFramework.Scene.AddScene(new MessageBoxScene("Unable to Show MarketPlace\n" + E.Message), Device.instance.GraphicsDevice);
                testForPurchase = false;
            }
            return MainMenu;
        }
        /// <summary>
        /// Applies the scheme, closes the submenu, clears every item's icon and puts the check on
        /// the item at the scheme's int value, at yPos. Init calls it with the stored scheme, and
        /// each scheme button calls it too.
        /// </summary>
        public Menu ControlScheme(Controls.ESchemeType type, float yPos)
        {
            controlSchemeMenu.Active = false;
            Controls.instance.SetScheme(type);
            foreach (Menu.Item item in controlSchemeMenu.Items)
            {
                item.icon = null;
            }
            addIcon(controlSchemeMenu, controlSchemeMenu.Items[(int)type], yPos, "ui/check");
            return controlSchemeMenu;
        }
        /// <summary>
        /// Stores the setting and switches audio on or off, then moves the check to item 0 (On) for
        /// true or item 1 (Off) for false. yPos must be that item's row.
        /// </summary>
        public Menu ToggleSFX(bool value, float yPos)
        {
            sfxMenu.Active = false;
            PersistentData.instance.Sfx = value;
            Audio.instance.Active = value;
            foreach (Menu.Item item in sfxMenu.Items)
            {
                item.icon = null;
            }
            int index = 1;
            if (value)
            {
                index = 0;
            }
            addIcon(sfxMenu, sfxMenu.Items[index], yPos, "ui/check");
            return sfxMenu;
        }
        /// <summary>
        /// Follows the same pattern as ToggleSFX for Yes (item 0) and No (item 1), applying the
        /// setting through Controls.InvertCurrentYAxis.
        /// </summary>
        public Menu InvertY(bool value, float yPos)
        {
            invertYMenu.Active = false;
            Controls.instance.InvertCurrentYAxis(value);
            foreach (Menu.Item item in invertYMenu.Items)
            {
                item.icon = null;
            }
            int index = 1;
            if (value)
            {
                index = 0;
            }
            addIcon(invertYMenu, invertYMenu.Items[index], yPos, "ui/check");
            
            return invertYMenu;
        }
        /// <summary>
        /// Closes the menu by removing this scene. The Back button in Process takes the same path.
        /// </summary>
        public Menu Resume()
        {
            MyFramework.Scene.RemoveScene(this);
            return MainMenu;
        }
        
    }
}
