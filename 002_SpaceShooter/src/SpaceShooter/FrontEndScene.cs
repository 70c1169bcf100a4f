/*
 * Runs the title menu. Init starts a SaveLoadScene to list save files; Process pumps it until it
 * completes, then initScene builds the menu with one continue entry per save. If listing fails the
 * scene hands over to StartScene, shows the error and removes itself. Menu buttons reach the
 * public methods through small callback classes. The new-game flow spans frames, with Process
 * polling the on-screen keyboard and message-box results to validate the name, confirm overwrites
 * and retry. Process also waits out the marketplace dialog and drops the Buy button once the game
 * is no longer a trial.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using MyFramework;

namespace SpaceShooter
{
    class FrontEndScene : MenuScene
    {
        #region frontEndMenuCallbacks
        /// <summary>
        /// Base for the menu callbacks: each keeps the front end so that clicked can forward to its
        /// public method and pass back the menu that method returns, which is MainMenu in every
        /// case.
        /// </summary>
        private class FrontEndMenuCallback : Callback
        {
            protected FrontEndScene frontEnd;

            public FrontEndMenuCallback(FrontEndScene scene)
            {
                frontEnd = scene;
            }
        }

        private class QuitCallback : FrontEndMenuCallback
        {
            public QuitCallback(FrontEndScene scene)
                : base(scene)
            {
            }
            public override Menu clicked()
            {
                return frontEnd.Quit();
            }
        }
        private class NewGameCallback : FrontEndMenuCallback
        {
            public NewGameCallback(FrontEndScene scene)
                : base(scene)
            {
            }
            public override Menu clicked()
            {
                SpaceShooter.Audio.instance.Play("ui04");
                return frontEnd.NewGame();
            }
        }
        private class ContinueGameCallback : FrontEndMenuCallback
        {
            /// <summary>
            /// The save name shown on the button, passed on as the game to load.
            /// </summary>
            private string tag = string.Empty;
            public ContinueGameCallback(FrontEndScene scene, string name)
                : base(scene)
            {
                tag = name;
            }
            public override Menu clicked()
            {
                SpaceShooter.Audio.instance.Play("ui04");
                return frontEnd.ContinueGame(tag);
            }
        }
        private class CreditsCallback : FrontEndMenuCallback
        {
            public CreditsCallback(FrontEndScene scene)
                : base(scene)
            {
            }
            public override Menu clicked()
            {
                SpaceShooter.Audio.instance.Play("ui04");
                return frontEnd.Credits();
            }
        }
        private class RulesCallback : FrontEndMenuCallback
        {
            public RulesCallback(FrontEndScene scene)
                : base(scene)
            {
            }
            public override Menu clicked()
            {
                SpaceShooter.Audio.instance.Play("ui04");
                return frontEnd.Rules();
            }
        }
        private class BuyGameCallback : FrontEndMenuCallback
        {
            public BuyGameCallback(FrontEndScene scene)
                : base(scene)
            {
            }
            public override Menu clicked()
            {
                SpaceShooter.Audio.instance.Play("ui04");
                return frontEnd.BuyGame();
            }
        }
        #endregion

        private Game1 game;
        private List<string> playerNames = new List<string>(6);
        private Menu continueGamePlayerMenu;
        private Menu.Item buyItem;

        /// <summary>
        /// Save file paths; this stays null when listing failed, which sends Process to StartScene.
        /// </summary>
        private string[] existingGames;
        /// <summary>
        /// Pending on-screen keyboard call from NewGame, polled in Process and cleared once read.
        /// </summary>
        private IAsyncResult keyboardResult;
        /// <summary>
        /// A rejected or clashing name, kept until the player answers its message box; it becomes
        /// the default text when the keyboard reopens.
        /// </summary>
        private string attemptedName = string.Empty;

        private SaveLoadScene saveLoadScene;
        /// <summary>
        /// Held from Init until initScene passes it to the base Init, then dropped.
        /// </summary>
        private GraphicsDevice localDevice;

        private bool tryingToExit = false;

        /// <summary>
        /// Set once the save listing has completed without error.
        /// </summary>
        private bool initDevice = false;
        /// <summary>
        /// True while the marketplace may be open; ProcessBuy checks the result once the guide
        /// closes.
        /// </summary>
        private bool testForPurchase = false;

        public FrontEndScene(Game1 game1)
        {
            game = game1;
        }

        public override void Init(GraphicsDevice device)
        {
            // Clears the name left from any earlier game; the menu itself is built later in
            // initScene, once the save listing has finished.
            PersistentData.instance.PlayerName = string.Empty;
            saveLoadScene = new SaveLoadScene();
            saveLoadScene.Init(Device.instance.GraphicsDevice);
            localDevice = device;
        }

        private void initScene()
        {
            // Listing is done, so the save scene is released before the menu is built.
            existingGames = saveLoadScene.GetSaveFiles();
            saveLoadScene.Deinit();

            // Null means listing failed; nothing is built here and Process leaves for StartScene.
            if (existingGames != null)
            {
                MyFramework.Gui.Panel mainbg = new MyFramework.Gui.Panel();
                mainbg.size = Vector2.One;
                mainbg.texture = "title/Title01";
                gui.AddPanel(mainbg);

                MainMenu.Position = new Vector2(0.15f, 0.2f);
                addSelected(MainMenu);
                // Buttons sit 0.08 apart from 0.1: Final Rift at 0.1, New Game at 0.18, Continue
                // Game at 0.26, Credits at 0.34, Exit at 0.42 and, when shown, Buy Game at 0.5.
                float progress = 0.1f;
                addButton(MainMenu, progress, "Final Rift", new RulesCallback(this));
                progress += 0.08f;
                addButton(MainMenu, progress, "New Game", new NewGameCallback(this));
                progress += 0.08f;
                // This item has no callback; it opens the submenu of saves attached below.
                addButton(MainMenu, progress, "Continue Game", null);

                continueGamePlayerMenu = createMenu(mainMenu, progress);
                // With more than 5 saves, only 5 entries are visible at a time.
                if (existingGames.Length > 5)
                {
                    continueGamePlayerMenu.maxVisible = 5;
                }
                // Items[2] is Continue Game, the third button added.
                mainMenu.Items[2].menu = continueGamePlayerMenu;

                if (existingGames.Length > 0)
                {
                    // The icon appears only when there is a save to continue.
                    addIcon(mainMenu, mainMenu.Items[2], progress, string.Empty);
                }

                float i = 0;
                // One button per save, labelled with its file name without extension (a save
                // Nova.sav gives Nova), stacked 0.08 apart starting at the Continue Game row.
                foreach (string savefile in existingGames)
                {
                    string playerName = Path.GetFileNameWithoutExtension(savefile);
                    addButton(continueGamePlayerMenu, progress + i, playerName, new ContinueGameCallback(this, playerName));
                    i += 0.08f;
                }
                progress += 0.08f;
                addButton(MainMenu, progress, "Credits", new CreditsCallback(this));
                progress += 0.08f;
                addButton(MainMenu, progress, "Exit", new QuitCallback(this));
                if (MyFramework.Input.instance.showBuyButton())
                {
                    progress += 0.08f;
                    buyItem = addButton(MainMenu, progress, "Buy Game", new BuyGameCallback(this));
                }

                // The base initialises only after all buttons exist.
                base.Init(localDevice);
                localDevice = null;

                MainMenu.Active = true;
            }
        }
      
        private bool nameExists(string playerName)
        {
            // Exact, case-sensitive match on the file name without extension.
            foreach (string savefile in existingGames)
            {
                string existingPlayerName = Path.GetFileNameWithoutExtension(savefile);
                if (existingPlayerName == playerName)
                {
                    return true;
                }
            }
            return false;
        }

        private void startGame(string playerName)
        {
            // Resets persistent data for the new name before the transition scene takes over.
            PersistentData.InitForNewGame(playerName);
            Scene.AddScene(new ExitFrontEndToNewGameTransition(), Device.instance.GraphicsDevice);
        }

        private bool ProcessBuy()
        {
            if (testForPurchase)
            {
                //Some platforms may present a modal dialog. We don’t want to go to another
                //screen until it is dismissed so we do nothing until it has been.
                if (Guide.IsVisible)
                {
                    return true;
                }
                // The dialog has closed, so check once whether the purchase went through.
                testForPurchase = false;

                if (!Guide.IsTrialMode)
                {
                    // Bought: remove the Buy button and its panel, and move the selection back to
                    // the first item so it no longer points past the shortened list.
                    MainMenu.Items.Remove(buyItem);
                    gui.RemovePanel(buyItem.panel);
                    MainMenu.CurrentIndex = 0;
                }
            }
            return false;
        }

        public override void Process(float time)
        {
            // While the marketplace dialog is up, nothing else in the front end runs.
            if (ProcessBuy())
            {
                return;
            }

            if (!initDevice)
            {
                // Pumps the save listing until it reaches complete or error; the menu is built
                // only on completion with no error recorded.
                saveLoadScene.Process(0);
                if (saveLoadScene.State != SaveLoadScene.EState.EError)
                {
                    if (saveLoadScene.State != SaveLoadScene.EState.EComplete)
                    {
                        return;
                    }
                    if (SaveLoadScene.lastError == null)
                    {
                        initDevice = true;
                        initScene();
                    }
                }
            }

            if (existingGames == null)
            {
                // Listing failed: replace this scene with StartScene, close any open message box
                // so the error box can show, then clear lastError.
                Scene.AddScene(new StartScene(), Device.instance.GraphicsDevice);
                if (MessageBoxScene.MessageBoxSceneActive == true)
                {
                    MessageBoxScene.CloseMessageBox();
                }

                if (SaveLoadScene.lastError.Length > 0)
                {
                    Scene.AddScene(new MessageBoxScene("Error\n" + SaveLoadScene.lastError, 0f), Device.instance.GraphicsDevice);
                }

                Scene.RemoveScene(this);
                SaveLoadScene.lastError = null;
            }
            else
            {
                base.Process(time);

                // A pending name takes precedence over a new keyboard result; it is set only when
                // the last entry was rejected or clashes with an existing save.
                if (attemptedName != string.Empty)
                {
                    if ((attemptedName.Length > 25) || (Text.instance.validateString(attemptedName) == false))
                    {
                        // Invalid name: wait until its message box is dismissed, then reopen the
                        // keyboard; NewGame runs before attemptedName is cleared, so the rejected
                        // name is the default text.
                        if (MessageBoxScene.MessageBoxSceneActive == false)
                        {
                            NewGame();
                            attemptedName = string.Empty;
                        }
                    }
                    else if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eYes)
                    {
                        // Overwrite confirmed: start a new game under the existing name.
                        startGame(attemptedName);
                        attemptedName = string.Empty;
                    }
                    else if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eNo)
                    {
                        // Overwrite declined: prompt again, with the same name as the default.
                        NewGame();
                        attemptedName = string.Empty;
                    }
                }
                else if (keyboardResult != null)
                {
                    if (keyboardResult.IsCompleted)
                    {
                        string playerName = Guide.EndShowKeyboardInput(keyboardResult);
                        // A null name is ignored and the menu stays as it is.
                        if (playerName != null)
                        {
                            // Checks run in order: invalid characters, then more than 25
                            // characters, then a clash with an existing save. Each failure stores
                            // the name and opens a message box, which the pending-name branch
                            // above then waits on.
                            if (!Text.instance.validateString(playerName))
                            {
                                attemptedName = playerName;
                                string msgString = "Invalid name!\nThis name contains invalid characters, please choose a different name.";
                                Scene.AddScene(new MessageBoxScene(msgString), Device.instance.GraphicsDevice);
                            }
                            else if (playerName.Length > 25)
                            {
                                attemptedName = playerName;
                                string msgString = "Invalid name!\nThe name'" + attemptedName + "' is too long, please choose a shorter name.";
                                Scene.AddScene(new MessageBoxScene(msgString), Device.instance.GraphicsDevice);
                            }
                            else if (nameExists(playerName))
                            {
                                attemptedName = playerName;
                                string msgString = "Game exists!\nA game is already in progress with this name, do you wish to overwrite it? " +
                                                   "(any progression will be lost if 'Yes' is chosen)";
                                Scene.AddScene(new YesNoMessageBoxScene(msgString, 0f), Device.instance.GraphicsDevice);
                            }
                            else
                            {
                                startGame(playerName);
                            }
                        }

                        // Cleared whether or not a name came back, so each result is read only
                        // once.
                        keyboardResult = null;
                    }
                }

                // Waits for the answer to Quit's confirmation box: Yes exits the game and No just
                // clears the flag.
                if (tryingToExit)
                {
                    if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eYes)
                    {
                        game.Exit();
                        tryingToExit = false;
                    }
                    else if (YesNoMessageBoxScene.YesNoResult == YesNoMessageBoxScene.EYesNoResult.eNo)
                    {
                        tryingToExit = false;
                    }
                }
            }
        }

        #region callBacks
        public MenuScene.Menu Quit()
        {
            // Process watches the Yes/No result while this flag is set.
            tryingToExit = true;

            string msgString = "Exit Game\nAre you sure you want to exit?";
            Scene.AddScene(new YesNoMessageBoxScene(msgString), Device.instance.GraphicsDevice);

            return MainMenu;
        }

        public MenuScene.Menu NewGame()
        {
            // Opens nothing while another guide dialog is visible.
            if (Guide.IsVisible == false)
            {
                string info = "Choose a name for your character";
                string defaultName = "Hawkins";
                if (attemptedName != string.Empty)
                {
                    defaultName = attemptedName;
                }
                // When playerNames is non-empty, its first entry overrides both the default and a
                // rejected name.
                if (playerNames.Count > 0)
                {
                    defaultName = playerNames[0];
                }
                // The call returns at once; Process polls keyboardResult and validates the name
                // when it completes.
                keyboardResult = Guide.BeginShowKeyboardInput(MyFramework.Input.instance.PlayerIndex, "Enter character name", info, defaultName, null, null);
            }

            return MainMenu;
        }

        public MenuScene.Menu ContinueGame(string name)
        {
            // In trial mode loading is blocked with a message instead of the transition.
            if (Guide.IsTrialMode)
            {
                Scene.AddScene(new MessageBoxScene("Save/Load\nSaving and Loading is disabled in trial mode."),
                    Device.instance.GraphicsDevice);
            }
            else
            {
                Scene.AddScene(new ExitFrontEndToLoadGameTransition(name), Device.instance.GraphicsDevice);
            }
            return MainMenu;
        }

        public MenuScene.Menu Credits()
        {
            Scene.AddScene(new CreditsScene("Credits\n"), Device.instance.GraphicsDevice);
            return MainMenu;
        }

        public MenuScene.Menu Rules()
        {
            Scene.AddScene(new RulesScene("Final Rift\n"), Device.instance.GraphicsDevice);
            return MainMenu;
        }

        public MenuScene.Menu BuyGame()
        {
            // Any exception while showing the marketplace is reported in a message box, and no
            // purchase check is scheduled.
            try
            {
                Guide.ShowMarketplace(MyFramework.Input.instance.PlayerIndex);
                testForPurchase = true;
            }
            catch (Exception e)
            {
                Scene.AddScene(new MessageBoxScene("Unable to Show MarketPlace\n" + e.Message), Device.instance.GraphicsDevice);
                testForPurchase = false;
            }

            return MainMenu;
        }
        #endregion
    }
}
