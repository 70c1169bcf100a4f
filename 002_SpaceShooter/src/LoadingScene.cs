/*
 * Shows the title screen with a progress bar while it loads the game's sounds, models and
 * textures, one asset per Process step. The first Process call only builds the loading GUI and the
 * systems it needs. Later calls load the next asset in the order audio, models, textures, and
 * resize the bar to the fraction done. A render counter limits how many loading steps run between
 * renders. When every list is done, it marks the game loaded, removes itself and adds the
 * StartScene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace SpaceShooter
{
    class LoadingScene : TextScene
    {
        /// <summary>
        /// Decremented by each Process after the first and reset to 5 by each Render; Process skips
        /// loading once it reaches zero. That allows at most four assets to load between two
        /// renders, and two before the first render.
        /// </summary>
        int renderCount = 3;
        Game1 runningGame;
        Gui gui;
        Gui.Panel loadingBg;
        Gui.Panel loadingBar;
        /// <summary>
        /// The three lists are filled once in the constructor and consumed in order; 32 is only a
        /// starting capacity, since each list holds more entries than that.
        /// </summary>
        List<string> audio = new List<string>(32);
        List<string> models = new List<string>(32);
        List<string> textures = new List<string>(32);        
        /// <summary>
        /// Indexes of the next entry to load in each list; their sum divided by the total list size
        /// gives the bar's fraction.
        /// </summary>
        int currentAudio = 0;
        int currentModel = 0;
        int currentTexture = 0;

        public LoadingScene(Game1 game)
        {           
            runningGame = game;

            // Each name is passed as it stands to Audio.instance.Add; the order here only sets the
            // order of loading.
            audio.Add("alarm");
            audio.Add("ui01");
            audio.Add("ui02");
            audio.Add("ui04");
            audio.Add("ui12");
            audio.Add("ui08");
            audio.Add("ui13");
            audio.Add("ui15");
            audio.Add("ui16");
            audio.Add("ui19");
            audio.Add("ui20");
            audio.Add("ui21");
            audio.Add("ui22");
            audio.Add("ui23");
            audio.Add("ui24");
            audio.Add("ui25");
            audio.Add("ui26");
            audio.Add("ui27");
            audio.Add("ui29");
            audio.Add("ui30");
            audio.Add("ui31");
            audio.Add("ui32");
            audio.Add("ui33");
            audio.Add("ui34");
            audio.Add("ui35");
            audio.Add("ui36");
            audio.Add("ui38");
            audio.Add("ui39");
            audio.Add("ui40");
            audio.Add("ui42");
            audio.Add("ui43");
            audio.Add("ui44");
            audio.Add("ui45");
            audio.Add("ui46");
            audio.Add("launch");
            audio.Add("warp");
            audio.Add("warpin");
            audio.Add("warpout");
            audio.Add("thrust");
            audio.Add("jet");
            audio.Add("hit01");
            audio.Add("hit02");
            audio.Add("elec");
            audio.Add("loop01");
            audio.Add("loop02");
            audio.Add("loop03");
            audio.Add("loop04");
            audio.Add("loop05");
            audio.Add("docked01");
            audio.Add("danger01");
            audio.Add("danger02");

            // Model names, some with a folder prefix, are passed to Models.instance.addModel once
            // all audio is done.
            models.Add("universe/sbox02");
            models.Add("universe/sun");
            models.Add("moon01");
            models.Add("ring");
            models.Add("atmosphere01");
            models.Add("planet_hi");
            models.Add("asteroid01");
            models.Add("asteroid02");
            models.Add("asteroid03");
            models.Add("asteroid04");
            models.Add("asteroid05");
            models.Add("asteroid06");
            models.Add("asteroid07");
            models.Add("asteroid08");
            models.Add("selectionring");
            models.Add("mappane");
            models.Add("universe/star");
            models.Add("cylinder");
            models.Add("debriscloud");
            models.Add("debriscloud02");
            models.Add("dock02");
            models.Add("ship31");
            models.Add("ship30");
            models.Add("ship19");
            models.Add("ships/ship20");
            models.Add("ship21");
            models.Add("ships/ship22");
            models.Add("ships/ship22debris");
            models.Add("ship24");
            models.Add("ships/ship25");
            models.Add("ships/ship26");
            models.Add("f458");
            models.Add("ships/ship28");
            models.Add("ship29");
            models.Add("ships/ship33");
            models.Add("ships/ship34");
            models.Add("ships/nt_lifter");
            models.Add("ships/nt_cruiser");
            models.Add("ships/nt_fighter01");
            models.Add("shield");
            models.Add("mine");
            models.Add("portal01");
            models.Add("portal02");
            models.Add("laser");
            models.Add("radarbase");
            models.Add("laser01");

            // Texture names are passed to Textures.instance.addTexture last; the title and panel
            // textures that the loading screen itself draws are not listed here, because
            // createPreAssets adds them first.
            textures.Add("hud/xhair");
            textures.Add("hud/longblip");
            textures.Add("hud/docking");
            textures.Add("uileftpanel");
            textures.Add("uirightpanel");
            textures.Add("ui/body");
            textures.Add("ui/c");
            textures.Add("ui/cl");
            textures.Add("ui/cr");
            textures.Add("ui/b");
            textures.Add("ui/fl");
            textures.Add("ui/fr");
            textures.Add("ui/l");
            textures.Add("ui/r");
            textures.Add("ui/shield");
            textures.Add("target");
            textures.Add("target02");
            textures.Add("circle");
            textures.Add("hud/tri");
            textures.Add("hud/tritint");
            textures.Add("textbackground");
            textures.Add("border");
            textures.Add("hud/speed");
            textures.Add("hud/speedborder");
            textures.Add("hud/thrust");
            textures.Add("hud/thrustborder");
            textures.Add("hud/xhair_a");
            textures.Add("hud/xhair_p");
            textures.Add("hud/objtag");
            textures.Add("hud/objtagl");
            textures.Add("hud/objtagselect");
            textures.Add("hud/objtagselectl");
            textures.Add("hud/hullborder");
            textures.Add("hud/seperator");
            textures.Add("target_a");
            textures.Add("stdblip");
            textures.Add("triblip");
            textures.Add("hud/longradarback");
            textures.Add("longblip");
            textures.Add("radarstick");
            textures.Add("blipglow");
            textures.Add("mbox");
            textures.Add("gamepad/button_a");
            textures.Add("gamepad/button_b");
            textures.Add("gamepad/button_x");
            textures.Add("gamepad/button_y");
            textures.Add("ui/check");
            textures.Add("ui/cross");
            textures.Add("ui/info");
            textures.Add("ui/ring01");
            textures.Add("visited");
            textures.Add("ui/arrow");
            textures.Add("ui/arrows");
            textures.Add("ui/crate");
            textures.Add("ui/chat");
            textures.Add("ui/man");
            textures.Add("ui/skull");
            textures.Add("ui/darrow");
            textures.Add("ui/uarrow");
            textures.Add("buttonselected");
            textures.Add("button01");
            textures.Add("gambletarget");
            textures.Add("hazarddot");
            textures.Add("trail");
            textures.Add("missiletrail");
            textures.Add("explosion01");
            textures.Add("explosion02");
            textures.Add("smoke02");
            textures.Add("alienmissile");
            textures.Add("missileexhaust");
            textures.Add("dust01");
            textures.Add("white");
            textures.Add("moon06");
            textures.Add("moon06_Normal");
            textures.Add("planet02");
            textures.Add("planet03");
            textures.Add("planet04");
            textures.Add("planet05");
            textures.Add("planet06");
            textures.Add("planet07");
            textures.Add("planet08");
            textures.Add("planet09");
            textures.Add("planet10");
            textures.Add("planet02_Normal");
            textures.Add("planet03_Normal");
            textures.Add("planet04_Normal");
            textures.Add("planet05_Normal");
            textures.Add("planet06_Normal");
            textures.Add("planet07_Normal");
            textures.Add("planet08_Normal");
            textures.Add("planet09_Normal");
            textures.Add("planet10_Normal");
            textures.Add("gas03");
            textures.Add("universe/sun02");
            textures.Add("universe/background01");
            textures.Add("universe/background02");
            textures.Add("lasergreen");
            textures.Add("laserblue");
            textures.Add("laserpurple");
            textures.Add("lasergold");
            textures.Add("laserpink");
            textures.Add("laserred");
            textures.Add("laserorange");
            textures.Add("lasergreentwin");
            textures.Add("laserbluetwin");
            textures.Add("laserpurpletwin");
            textures.Add("lasergoldtwin");
            textures.Add("laserpinktwin");
            textures.Add("laserredtwin");
            textures.Add("laserorangetwin");
            textures.Add("specialitems/si11");
            textures.Add("specialitems/si12");
            textures.Add("specialitems/si13");
            textures.Add("specialitems/si14");
            textures.Add("specialitems/si15");
            textures.Add("specialitems/si16");
            textures.Add("specialitems/si21");
            textures.Add("specialitems/si22");
            textures.Add("specialitems/si23");
            textures.Add("specialitems/si24");
            textures.Add("specialitems/si25");
            textures.Add("specialitems/si26");
            textures.Add("specialitems/si31");
            textures.Add("specialitems/si32");
            textures.Add("specialitems/si33");
            textures.Add("specialitems/si34");
            textures.Add("specialitems/si35");
            textures.Add("specialitems/si36");
            textures.Add("specialitems/si41");
            textures.Add("specialitems/si42");
            textures.Add("specialitems/si43");
            textures.Add("specialitems/si44");
            textures.Add("specialitems/si45");
            textures.Add("specialitems/si46");
            textures.Add("specialitems/si51");
            textures.Add("specialitems/si52");
            textures.Add("specialitems/si53");
            textures.Add("specialitems/si54");
            textures.Add("specialitems/si55");
            textures.Add("specialitems/si56");
            textures.Add("specialitems/si61");
            textures.Add("specialitems/si62");
            textures.Add("specialitems/si63");
            textures.Add("specialitems/si64");
            textures.Add("specialitems/si65");
            textures.Add("specialitems/si66");
            textures.Add("dragons/d1");
            textures.Add("dragons/d2");
            textures.Add("dragons/d3");
            textures.Add("dragons/d4");
            textures.Add("dragons/d5");
            textures.Add("dragons/d6");
            textures.Add("title/icon02");
        }

        /// <summary>
        /// Input is initialised here, before any Process call.
        /// </summary>
        public override void Init(GraphicsDevice device)
        {            
            base.Init(device);
            Input.instance.Init();
        }

        /// <summary>
        /// Relies on gui, which the first Process call creates, so a Process must come before the
        /// first Render. Resetting renderCount here lets up to four more loading steps run.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {            
            gui.Render(device);            
            base.Render(device);
            renderCount = 5;
        }

        /// <summary>
        /// Builds everything the loading screen draws: two title panels, a background strip and a
        /// bar inside it. It then initialises ship and weapon templates, text and full-screen
        /// effects. Text must be ready before Process measures the Loading message.
        /// </summary>
        void createPreAssets()
        {
            Textures.instance.addTexture("title/Title01");
            Textures.instance.addTexture("title/title02");
            Textures.instance.addTexture("invpanel");

            gui = new Gui();
            gui.Init(Device.instance.GraphicsDevice);
            Gui.Panel panel = new Gui.Panel();
            // The first panel covers the whole screen with the title image; the second spans x
            // 0.25 to 0.75 and y 0.2 to 0.5.
            panel.size = Vector2.One;
            panel.texture = "title/Title01";
            gui.AddPanel(panel);

            panel = new Gui.Panel();
            panel.size = new Vector2(0.5f, 0.3f);
            panel.position = new Vector2(0.25f, 0.2f);
            panel.texture = "title/title02";
            gui.AddPanel(panel);

            // The background spans x 0.4 to 0.6 and y 0.75 to 0.78 of the screen.
            loadingBg = new Gui.Panel();
            loadingBg.position = new Vector2(0.4f, 0.75f);
            loadingBg.size = new Vector2(0.2f, 0.03f);
            loadingBg.texture = "invpanel";
            loadingBg.color = PersistentData.instance.UIColor;
            gui.AddPanel(loadingBg);

            // The bar starts 0.005 inside the background on each edge and at zero width; Process
            // grows it to at most 0.19, so a full bar ends at 0.595, just inside the background's
            // right edge at 0.6.
            loadingBar = new Gui.Panel();
            loadingBar.position = new Vector2(0.405f, 0.755f);
            loadingBar.size = new Vector2(0, 0.02f);
            loadingBar.texture = "invpanel";
            // Cyan, while the background takes the player's UI colour from PersistentData.
            loadingBar.color = new Color(0, 255, 255);
            gui.AddPanel(loadingBar);

            ShipTemplate.Init();
            WeaponTemplate.Init();
            
            Text.instance.Init(Device.instance.GraphicsDevice);
            FullScreenEffects.instance.Init();
        }

        public override void Process(float time)
        {
            // First call only: it returns right after building the pre-assets, so nothing is
            // loaded or measured in the same step.
            if (gui == null)
            {
                createPreAssets();
                return;
            }

            // Once the counter is spent, nothing more happens until Render resets it.
            renderCount--;
            if (renderCount <= 0)
                return;                       

            // base.Process runs only on steps that go on to load an asset.
            base.Process(time);

            // The message is centred on a point 50% across and 70% down; on a 1280x720 screen that
            // point is (640, 504), shifted left and up by half the scaled text size.
            float scale = 1.5f;
            string msg = "Loading...";
            Vector2 size = Text.instance.getDimensions(msg) * scale;
            Vector2 pos = new Vector2(0.5f, 0.7f);
            pos.X *= Device.instance.Width;
            pos.Y *= Device.instance.Height;
            pos.X -= size.X * 0.5f;
            pos.Y -= size.Y * 0.5f;
            // The Loading text is added again on every step that runs.
            TextList.Entry entry = this.SceneText.AddText(msg, pos, Color.White);
            entry.scale = scale;

            // Exactly one asset loads per step: all audio first, then all models, then all
            // textures.
            if (currentAudio < audio.Count)
            {
                Audio.instance.Add(audio[currentAudio]);
                currentAudio++;
            }
            else if (currentModel < models.Count)
            {
                Models.instance.addModel(models[currentModel]);
                currentModel++;
            }
            else if (currentTexture < textures.Count)
            {
                Textures.instance.addTexture(textures[currentTexture]);
                currentTexture++;
            }

            // With 51 sounds, 46 models and 153 textures the total is 250; after all sounds load,
            // current is 51/250 = 0.204 and the bar is 0.19 × 0.204 ≈ 0.039 wide.
            float total = audio.Count + models.Count + textures.Count;
            float current = currentAudio + currentModel + currentTexture;
            current /= total;
            loadingBar.size.X = 0.19f * current;

            // current reaches 1 only after the last texture loads, since each entry loaded adds
            // one to the count.
            if (current >= 1)
            {
                // Sets the game's loaded flag and calls Presence.StartingGame before this scene is
                // replaced by the StartScene.
                Game1.instance.loaded = true;
                Presence.StartingGame();
                Scene.RemoveScene(this);
                Scene.AddScene(new StartScene(), Device.instance.GraphicsDevice);
            }
        }
    }
}
