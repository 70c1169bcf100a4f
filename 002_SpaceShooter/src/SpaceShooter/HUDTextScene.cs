/*
 * In-flight HUD text and objective tabs. It keeps timed alert and info lines, short boxed
 * messages, and columns of tabs for objectives, goods and empty holds. Process ages the lists,
 * plays each queued sound once, fades the message box, queues tab labels and reads gamepad input.
 * Render queues the visible lines and draws the two GUIs. The static instance lets other code call
 * the add methods, and updateObjectivePanels must be called again whenever the hold's contents
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
    class HUDTextScene : TextScene
    {
        /// <summary>
        /// Set in both the constructor and Init, so it refers to the most recently built or
        /// initialised scene.
        /// </summary>
        public static HUDTextScene instance;

        /// <summary>
        /// Holds the objective tab panels, followed by the button and selection panels when any
        /// tabs exist. changeSelection depends on those two being last.
        /// </summary>
        Gui gui = new Gui();

        /// <summary>
        /// A separate GUI holding only the message background, so RemoveAllPanels on the tab GUI
        /// leaves it alone.
        /// </summary>
        Gui messageGui = new Gui();

        public enum EAlertType
        {
            EAlarm,
            ENormal,
            EEscortAlarm,
            EEscortNormal,
        }

        /// <summary>
        /// One alert or info line. time counts down only after initialDelay reaches zero. Lines
        /// made with time 0 are render-once: they are kept until drawn once. sound is played once
        /// and then cleared.
        /// </summary>
        private class Item
        {
            public Color col;
            public string txt;
            public Text.EFontType fontType;
            public float time;
            public float initialDelay;
            public bool renderOnce;
            public bool rendered;
            public string sound = string.Empty;
        }

        List<Item> infoText = new List<Item>(16);

        List<Item> alertText = new List<Item>(16);

        /// <summary>
        /// Scratch list reused by processList for both lists. It is cleared at the start of each
        /// call.
        /// </summary>
        List<Item> toRemove = new List<Item>(32);

        /// <summary>
        /// Removes duplicate sounds within one processList call, so several lines sharing a sound
        /// play it only once.
        /// </summary>
        List<string> toPlay = new List<string>(6);

        /// <summary>
        /// Text shown in the message box for time seconds. txt2 may be null.
        /// </summary>
        private class Message
        {
            public string txt1;
            public string txt2;
            public float time;
        }

        List<Message> messages = new List<Message>(4);

        public HUDTextScene()
        {
            instance = this;
        }

        public override void Init(GraphicsDevice device)
        {
            instance = this;

            this.gui.Init(device);
            this.messageGui.Init(device);

            base.Init(device);

            this.messageBackground = new Gui.Panel();
            messageBackground.size = new Vector2(0.2f, 0.1f);
            // The box is centred horizontally at 65% of the screen height and starts hidden.
            messageBackground.position = new Vector2(0.5f - messageBackground.size.X * 0.5f, 0.65f);
            messageBackground.texture = "mbox";
            messageBackground.active = false;
            messageBackground.color = PersistentData.instance.UIColor;
            this.messageGui.AddPanel(messageBackground);

            // Builds the tabs from the current persistent data. Later changes require calling it
            // again.
            updateObjectivePanels();
        }

        public override void Deinit()
        {
            base.Deinit();

            this.gui.Deinit();
            this.messageGui.Deinit();

            this.gui = null;
            this.messageGui = null;
        }

        /// <summary>
        /// Lines still in their initial delay are skipped and take no space. Each drawn line is
        /// centred on the screen's middle, and the next line is placed below it by its own height
        /// as a screen fraction. On a 1280-wide viewport, a 200-pixel line starts at x = 540.
        /// Setting rendered here is what allows render-once lines to expire.
        /// </summary>
        private void renderList(List<Item>list, float ypos)
        {
            if (list.Count > 0)
            {
                Vector2 pos = new Vector2(0.5f, ypos);

                foreach (Item item in list)
                {
                    if (item.initialDelay > 0.0f)
                    {
                        continue;
                    }

                    item.rendered = true;

                    Vector2 v = Text.instance.getDimensions(item.txt, item.fontType);

                    Vector2 p = pos;
                    p.X *= Device.instance.GraphicsDevice.Viewport.Width;
                    p.Y *= Device.instance.GraphicsDevice.Viewport.Height;
                    p.X -= v.X * 0.5f;

                    TextList.Entry entry = this.SceneText.AddText(item.txt, p, item.col);
                    entry.fontType = item.fontType;

                    pos.Y += v.Y / Device.instance.GraphicsDevice.Viewport.Height;
                }
            }
        }

        /// <summary>
        /// While messages exist, the box is shown at alpha 100 and each message's time counts down.
        /// Expired messages are collected and removed after the loop, because the list cannot
        /// change while it is being enumerated. When the last one goes, the fade timer starts.
        /// Later calls then lower the alpha linearly and hide the box when the timer runs out.
        /// </summary>
        private void processMessages(float time)
        {
            if (messages.Count > 0)
            {
                messageBackground.active = true;
                messageBackground.color.A = 100;

                Vector2 pos = messageBackground.position;
                pos.X += messageBackground.size.X * 0.5f;
                pos.Y += messageBackground.size.Y * 0.25f;

                List<Message> remove = new List<Message>(messages.Count);

                foreach (Message message in messages)
                {
                    message.time -= time;

                    if (message.time <= 0.0f)
                    {
                        remove.Add(message);
                        continue;
                    }

                    Vector2 p = Device.instance.ConvertToScreenCoords(pos);
                    p.Y -= Text.instance.getDimensions(message.txt1).Y * 0.5f;

                    // With two strings, txt2 starts at the box centre and txt1 ends there, so the
                    // pair reads as one line joined at the centre. With a single string, txt1 is
                    // centred on its own.
                    if (message.txt2 != null)
                    {
                        this.SceneText.AddText(message.txt2, p, Color.White);
                        p.X -= Text.instance.getDimensions(message.txt1).X;
                    }
                    else
                    {
                        p.X -= Text.instance.getDimensions(message.txt1).X * 0.5f;
                    }

                    this.SceneText.AddText(message.txt1, p, Color.White);
                }

                foreach (Message message in remove)
                {
                    messages.Remove(message);
                }

                if (messages.Count == 0)
                {
                    this.messageFadeTime = FADE_OUT_TIME;
                }
            }
            else if (this.messageFadeTime > 0.0f)
            {
                this.messageFadeTime -= time;

                if (this.messageFadeTime <= 0.0f)
                {
                    messageBackground.active = false;
                }
                else
                {
                    // For example, 0.25 s left of 1.0 gives alpha 25.
                    float delta = this.messageFadeTime / FADE_OUT_TIME;

                    messageBackground.color.A = (byte)(100.0f * delta);
                }
            }
        }

        /// <summary>
        /// Text lines are queued before base.Render, so they draw this frame. The tab and message
        /// GUIs are hidden while docked, on the map, or with GUI drawing off, but the text lines
        /// are still drawn.
        /// </summary>
        public override void Render(GraphicsDevice device)
        {
            renderList(infoText, 0.615f);
            renderList(alertText, 0.3f);

            if (DockedScene.instance == null && MapScene.activeMapScene == null && SpaceShipInputModule.drawGui)
            {
                this.gui.Render(device);
                this.messageGui.Render(device);
            }

            base.Render(device);
        }

        /// <summary>
        /// Delayed items only count down their delay, and any leftover negative delay is not
        /// carried into time. Once an item is live, its sound is queued once. A render-once item is
        /// kept until it has been drawn. Any other item is removed after its time goes negative. A
        /// render-once line with time 0 therefore usually survives to one Render and is dropped on
        /// the next tick.
        /// </summary>
        private void processList(List<Item> list, float time)
        {
            if (list.Count > 0)
            {
                toRemove.Clear();

                foreach (Item item in list)
                {
                    if (item.initialDelay > 0.0f)
                    {
                        item.initialDelay -= time;
                        continue;
                    }

                    item.time -= time;

                    if (item.sound != String.Empty)
                    {
                        if (!this.toPlay.Contains(item.sound))
                        {
                            this.toPlay.Add(item.sound);
                        }

                        item.sound = String.Empty;
                    }

                    if (item.renderOnce && !item.rendered)
                    {
                        continue;
                    }
                    else if (item.time < 0.0f)
                    {
                        toRemove.Add(item);
                    }
                }

                foreach (Item item in toRemove)
                {
                    list.Remove(item);
                }

                foreach (string sound in this.toPlay)
                {
                    Audio.instance.Play(sound);
                }

                this.toPlay.Clear();
             }
        }

        /// <summary>
        /// Either a dock item or, when item is null, an empty hold of the given type.
        /// </summary>
        private class ItemInfo
        {
            public GenericDockItem item;
            public Types.EHoldType hold = Types.EHoldType.ENone;
        }

        /// <summary>
        /// Entry i matches gui panel i for every tab; clicked and addObjectiveGUI rely on this
        /// order.
        /// </summary>
        List<ItemInfo> currentItems;

        Gui.Panel selection;

        Gui.Panel button;

        /// <summary>
        /// -1 while no tabs exist.
        /// </summary>
        private int currentSelectedItem = -1;

        private Gui.Panel messageBackground;

        private float messageFadeTime;

        /// <summary>
        /// Seconds taken for the message background to fade after the last message expires.
        /// </summary>
        private const float FADE_OUT_TIME = 1.0f;

        /// <summary>
        /// max excludes the button and selection panels at the end of gui, so it equals the tab
        /// count. The selection wraps: with 3 tabs, +1 from 2 goes to 0 and -1 from 0 goes to 2.
        /// The sound plays even when the index does not change, as with a single tab.
        /// </summary>
        private void changeSelection(int dir)
        {
            int max = this.gui.GetNumberOfPanels() - 2;

            int old = currentSelectedItem;

            currentSelectedItem += dir;

            Audio.instance.Play("ui02");

            if (this.currentSelectedItem >= max)
            {
                currentSelectedItem = 0;
            }
            else if (this.currentSelectedItem < 0)
            {
                currentSelectedItem = max - 1;
            }

            if (old != currentSelectedItem)
            {
                Gui.Panel panel = this.gui.GetPanel(currentSelectedItem);

                this.button.position = panel.position;
                // Centres the button vertically within the tab's top half and insets it 1.75
                // button widths from the tab's right edge.
                this.button.position.Y += 0.002f + (panel.size.Y * 0.5f - this.button.size.Y) * 0.5f;
                this.button.position.X += panel.size.X - (this.button.size.X * 1.75f);

                this.selection.position = panel.position;

                setSelectionTexture();

                // If a message box is already open, moving the selection also shows the new tab's
                // details.
                if (MessageBoxScene.MessageBoxSceneActive)
                {
                    clicked();
                }
            }
        }

        /// <summary>
        /// Left-column tabs use the mirrored texture and move the button one further width left. It
        /// must run after the button has been positioned, because it shifts the button.
        /// </summary>
        private void setSelectionTexture()
        {
            if (selection.position.X < 0.5f)
            {
                selection.texture = "hud/objtagselectl";
                button.position.X -= button.size.X;
            }
            else
            {
                selection.texture = "hud/objtagselect";
            }
        }

        /// <summary>
        /// Requires a valid currentSelectedItem, which processInput only uses when tabs exist. Any
        /// open help is closed first. Items show their own details through Help, and empty holds
        /// open a message box describing the hold type. The second argument is 0.0 instead of 0.1
        /// when a box was already open.
        /// </summary>
        private void clicked()
        {
            ItemInfo item = currentItems[currentSelectedItem];

            bool message = MessageBoxScene.MessageBoxSceneActive;

            Help.instance.CloseHelp();

            if (item.item != null)
            {
                Help.instance.DisplayHelp(item.item.DetailsMessage, item.item);
            }
            else
            {
                string txt = "Hold details\n";

                if (item.hold == Types.EHoldType.EPassengers)
                {
                    txt += "Passenger berth. This hold may be used to transport Passengers.";
                }
                else
                {
                    txt += "Cargo hold. This hold may be used to carry Goods and Cargo.";
                }

                txt += "\n\nThis hold is currently empty.";

                Scene.AddScene(new MessageBoxScene(txt, message ? 0.0f : 0.1f), Device.instance.GraphicsDevice);
            }
        }

        /// <summary>
        /// Ignored while docked, on the map, or in the menu. At most one action happens per tick,
        /// and X is checked first.
        /// </summary>
        private void processInput(float time)
        {
            if (DockedScene.instance != null || MapScene.activeMapScene != null || MenuScene.menuActive)
            {
                return;
            }

            if (this.gui.GetNumberOfPanels() > 0)
            {
                if (Input.instance.IsClicked(Input.EButton.X))
                {
                    clicked();
                }
                else if (Input.instance.IsClicked(Input.EButton.DPadUp))
                {
                    this.changeSelection(1);
                }
                else if (Input.instance.IsClicked(Input.EButton.DPadDown))
                {
                    this.changeSelection(-1);
                }
            }
        }

        public override void Process(float time)
        {
            base.Process(time);

            // Deinit sets gui to null, so this guard stops all processing after teardown.
            if (gui != null)
            {
                processList(infoText, time);
                processList(alertText, time);
                processMessages(time);

                if (DockedScene.instance == null && MapScene.activeMapScene == null)
                {
                    addObjectiveGUI();
                }

                processInput(time);
            }
        }

        /// <summary>
        /// Each wrapper overload calls one that appends to alertText and then patches the last
        /// entry. This works only because each base overload appends exactly one item.
        /// </summary>
        public void addAlertText(CharacterResponses.EResponse response, float time, EAlertType type)
        {
            addAlertText(CharacterResponses.instance.GetResponse(response), time, type);
            alertText[alertText.Count - 1].fontType = CharacterResponses.instance.GetFont(response);
        }

        public void addAlertText(CharacterResponses.EResponse response, float time, float initialDelay, EAlertType type)
        {
            addAlertText(response, time, type);
            alertText[alertText.Count - 1].initialDelay = initialDelay;
        }

        /// <summary>
        /// Alarm is red with ui29, escort alarm is yellow with ui29, escort normal is yellow with
        /// ui30, and anything else, including ENormal, uses the UI colour with ui30. A time of 0
        /// makes the line render-once.
        /// </summary>
        public void addAlertText(string txt, float time, EAlertType type)
        {
            Color col;
            string sound = string.Empty;

            if (type == EAlertType.EAlarm)
            {
                col = Color.Red;
                sound = "ui29";
            }
            else if (type == EAlertType.EEscortAlarm)
            {
                col = Color.Yellow;
                sound = "ui29";
            }
            else if (type == EAlertType.EEscortNormal)
            {
                col = Color.Yellow;
                sound = "ui30";
            }
            else
            {
                col = PersistentData.instance.UIColor;
                sound = "ui30";
            }

            Item item = new Item();
            item.txt = txt;
            item.time = time;
            item.col = col;
            item.sound = sound;

            if (time == 0.0f)
            {
                item.renderOnce = true;
            }

            alertText.Add(item);
        }

        public void addAlertText(string txt, float time, float initialDelay, EAlertType type)
        {
            addAlertText(txt, time, type);
            alertText[alertText.Count - 1].initialDelay = initialDelay;
        }
        
        public void addMessage(string txt1, string txt2, float time)
        {
            Message message = new Message();
            message.txt1 = txt1;
            message.txt2 = txt2;
            message.time = time;

            this.messages.Add(message);

            // The sound plays as soon as the message is queued.
            Audio.instance.Play("ui15");
        }

        public void addInfoText(string txt, float time, Color col)
        {
            Item item = new Item();
            item.txt = txt;
            item.time = time;
            item.col = col;

            if (time == 0.0f)
            {
                item.renderOnce = true;
            }

            infoText.Add(item);
        }

        /// <summary>
        /// Unlike the three-argument overload, a time of 0 here does not make the line render-once.
        /// </summary>
        public void addInfoText(string txt, float time, float initialDelay, string sound, Color col)
        {
            Item item = new Item();
            item.txt = txt;
            item.time = time;
            item.col = col;
            item.initialDelay = initialDelay;
            item.sound = sound;

            infoText.Add(item);
        }

        /// <summary>
        /// The label starts 0.02 into right-column tabs and 0.01 into left-column ones, and is
        /// vertically centred on the tab.
        /// </summary>
        private void addPanelText(Gui.Panel panel, string txt)
        {
            Vector2 dim = Text.instance.getDimensions(txt);

            Vector2 pos = panel.position;

            if (pos.X > 0.5f)
            {
                pos.X += 0.02f;
            }
            else
            {
                pos.X += 0.01f;
            }

            pos.Y += panel.size.Y * 0.5f;
            pos.X *= Device.instance.GraphicsDevice.Viewport.Width;
            pos.Y *= Device.instance.GraphicsDevice.Viewport.Height;
            pos.Y -= dim.Y * 0.5f;

            this.SceneText.AddText(txt, pos, Color.White);
        }

        /// <summary>
        /// Labels are queued again on every tick. Empty-hold entries get no label, but i still
        /// advances so it stays the gui panel index.
        /// </summary>
        private void addObjectiveGUI()
        {
            if (!SpaceShipInputModule.allowInput || !SpaceShipInputModule.drawGui)
            {
                return;
            }

            if (currentItems == null)
            {
                return;
            }

            int i = 0;

            foreach (ItemInfo item in currentItems)
            {
                if (item.item != null)
                {
                    Gui.Panel panel = gui.GetPanel(i);

                    this.addPanelText(panel, item.item.AdditionalText);
                }

                i++;
            }      
        }

        /// <summary>
        /// Tabs are 0.16 x 0.08 with alpha 150. The left column starts at x = 0.05, and the right
        /// column ends at x = 0.95.
        /// </summary>
        private Gui.Panel addPanel(float ypos, Color col, bool left)
        {
            Gui.Panel panel = new Gui.Panel();
            panel.size = new Vector2(0.16f, 0.08f);

            if (left)
            {
                panel.position = new Vector2(0.05f, ypos);
                panel.texture = "hud/objtagl";
            }
            else
            {
                panel.position = new Vector2(0.95f - panel.size.X, ypos);
                panel.texture = "hud/objtag";
            }

            panel.color = new Color(col, 150);

            this.gui.AddPanel(panel);

            return panel;
        }

        /// <summary>
        /// Non-cargo objectives fill the left column. Only when there is no disguise does the right
        /// column get sellable goods, cargo objectives and then empty-hold placeholders. Each
        /// column stacks upward from y = 0.8 by the tab height. Placeholders bring the right column
        /// up to the hold count, using free cargo slots first and then passenger berths. For
        /// example, with 4 hold slots, 1 good and 2 free cargo slots, it adds 2 cargo and 1
        /// passenger placeholder.
        /// </summary>
        public void updateObjectivePanels()
        {
            this.gui.RemoveAllPanels();
            
            this.button = null;
            this.selection = null;
            this.currentItems = null;
            this.currentSelectedItem = -1;

            this.currentItems = new List<ItemInfo>(PersistentData.instance.Hold.hold.Count + PersistentData.instance.Objectives.Count);

            bool hold = false;

            float ypos = 0.8f;

            foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
            {
                if (item.GetCargoTemplate() == null)
                {
                    ItemInfo info = new ItemInfo();
                    info.item = item;
                    currentItems.Add(info);

                    Gui.Panel panel = addPanel(ypos, item.TabColor, true);
                    ypos -= panel.size.Y;

                    hold = true;
                }
            }

            if (PersistentData.instance.Disguise == PersistentData.EDisguise.ENone)
            {
                ypos = 0.8f;

                int added = 0;

                foreach (LocalGoods.PurchasedItem item in PersistentData.instance.Goods)
                {
                    if (item.sellable())
                    {
                        ItemInfo info = new ItemInfo();
                        info.item = item;
                        currentItems.Add(info);

                        Gui.Panel panel = addPanel(ypos, PersistentData.instance.UIColor, false);
                        ypos -= panel.size.Y;

                        hold = true;

                        added++;
                    }
                }

                foreach (LocalObjectives.PurchasedItem item in PersistentData.instance.Objectives)
                {
                    if (item.GetCargoTemplate() != null)
                    {
                        ItemInfo info = new ItemInfo();
                        info.item = item;
                        currentItems.Add(info);

                        Gui.Panel panel = addPanel(ypos, item.TabColor, false);
                        ypos -= panel.size.Y;

                        hold = true;

                        added++;
                    }
                }

                int cargotainers = PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.ECargo) -
                    PersistentData.instance.Hold.UsedSlots(Types.EHoldType.ECargo);

                for (; added < PersistentData.instance.Hold.hold.Count; added++)
                {
                    Color col = PersistentData.instance.UIColor;
                    ItemInfo info = new ItemInfo();

                    if (cargotainers > 0)
                    {
                        info.hold = Types.EHoldType.ECargo;
                        cargotainers--;
                    }
                    else
                    {
                        info.hold = Types.EHoldType.EPassengers;
                        col = LocalObjectives.PurchasedPassengers.TheColor;
                    }

                    currentItems.Add(info);

                    Gui.Panel panel = addPanel(ypos, col, false);
                    panel.color.A = 80;
                    ypos -= panel.size.Y;

                    hold = true;
                }
            }

            // The selection starts on tab 0, the first panel added. The button and selection are
            // appended last, so GetNumberOfPanels() - 2 gives the tab count.
            if (hold)
            {
                Gui.Panel panel = gui.GetPanel(0);

                this.currentSelectedItem = 0;

                button = new Gui.Panel();
                button.size = Device.instance.GetSquareSize(0.025f);
                button.position = panel.position;
                button.position.Y += 0.0f + (panel.size.Y * 0.5f - button.size.Y) * 0.5f;
                button.position.X += (panel.size.X - (this.button.size.X * 1.75f));
                button.texture = "gamepad/button_x";
                button.color.A = 100;
                
                gui.AddPanel(button);

                selection = new Gui.Panel();
                selection.size = panel.size;
                selection.position = panel.position;
                selection.color = new Color(220, 220, 255, 200);

                this.gui.AddPanel(selection);
                setSelectionTexture();
            }
        }
    }
}
