/*
 * Builds and drives a tree of button menus on top of a text scene. Each Menu holds Items whose
 * panels are GUI quads; an Item may open a child Menu, and a separate Selected item highlights the
 * current one. Process reads stick, D-pad, A and B presses to move within or between menus, then
 * lays the chain of open menus out side by side, centred on the screen. Render draws the panels,
 * then walks the active menus to queue each label as centred text and place scroll arrows.
 * Subclasses build menus with createMenu, addSelected, addButton and addIcon; Init requires
 * mainMenu to already have its Selected panel and at least one item.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SpaceShooter
{
	class MenuScene : TextScene
	{
		/// <summary>
		/// Static flag that is true between Init and Deinit of a MenuScene.
		/// </summary>
		public static bool menuActive = false;

		/// <summary>
		/// The default hooks do nothing. clicked returns the menu that should receive input next,
		/// and null means go back to the parent (see clickedMenuItem). focus runs when the item
		/// gains focus.
		/// </summary>
		public class Callback
		{
			public virtual Menu clicked()
			{
				return null;
			}
			public virtual void focus (Menu.Item item)
			{
			}
		}

		public class Menu
		{
			/// <summary>
			/// One button: panel and icon are its GUI quads, and menu is an optional submenu. When
			/// a submenu is present, it takes precedence over the callback on a click.
			/// </summary>
			public class Item
			{
				public Callback callback;

				public MyFramework.Gui.Panel panel;
				public MyFramework.Gui.Panel icon;
				public Menu menu;

				public string focusSound = String.Empty;
				public string label = String.Empty;
				public bool quit;
				public bool specialColour;

				public Help.EType helpMessage = Help.EType.EMaxHelpStrings;
				public Help.EType detailsMessage = Help.EType.EMaxHelpStrings;

				public bool available = true;

				public Item(Callback cb)
				{
					callback = cb;
				}

				/// <summary>
				/// Plays the focus sound only when the selection actually moved and a sound is set.
				/// Returns false when there is no callback, so the scene can fall back to
				/// NullCallbackFocus.
				/// </summary>
				public bool focus(bool newFocus)
				{
					if(newFocus && focusSound != String.Empty)
						Audio.instance.Play(focusSound);

					if(callback != null)
					{
						callback.focus(this);
						return true;
					}
					return false;
				}
			}
			
			private Menu parent = null;

			List<Item> items = new List<Item>(12);
			/// <summary>
			/// Highlight placeholder whose panel is null until addSelected replaces it; only its
			/// panel is ever used.
			/// </summary>
			Item selected = new Item(null);
			Vector2 position = Vector2.Zero;
			public float xPosition = 9.0f;

			/// <summary>
			/// currentIndex indexes items. When maxVisible is above 0, firstIndex is the first item
			/// shown in a window of maxVisible slots; otherwise every item is shown.
			/// </summary>
			int currentIndex = 0;
			public int firstIndex;
			public int maxVisible;

			bool active = false;



			public List<Item> Items {
				get {
					return items;
				}
			}

			public Item Selected {
				get {
					return selected;
				}
				set {
					selected = value;
				}
			}

			public Menu Parent {
				get {
					return parent;
				}
				set {
					parent = value;
				}
			}

			public Vector2 Position {
				get {
					return position;
				}
				set {
					position = value;
				}
			}

			public int CurrentIndex {
				get {
					return currentIndex;
				}
				set {
					currentIndex = value;
				}
			}

			/// <summary>
			/// Removes every item's panels and empties the list. The Selected item stays but loses
			/// its panel, so Active must not be set again until addSelected runs.
			/// </summary>
			public void Deinit(MyFramework.Gui gui)
			{
				foreach (Item item in items)
				{
					gui.RemovePanel(item.panel);
					gui.RemovePanel(item.icon);
					item.panel = null;
					item.icon = null;
				}

				if(selected != null)
				{
					gui.RemovePanel(selected.panel);
					selected.panel = null;
				}

				items.Clear();
			}

			/// <summary>
			/// Shows or hides the current item's submenu without changing which menu receives
			/// input.
			/// </summary>
			public void activateCurrent()
			{
				if(items[currentIndex].menu != null)
					items[currentIndex].menu.Active = true;
			}

			public void deactivateCurrent()
			{
				if(items[currentIndex].menu != null)
					items[currentIndex].menu.Active = false;
			}

			/// <summary>
			/// Lays the highlight over the slot for the current item, grown by 0.01 and shifted
			/// back by half of that so it stays centred. For example, currentIndex 5 with
			/// firstIndex 3 uses item 2's panel, because the leading panels serve as the visible
			/// slots.
			/// </summary>
			public void setSelectedToCurrent()
			{
				Vector2 b = new Vector2(0.01f, 0.01f);
				selected.panel.position = items[currentIndex - firstIndex].panel.position;
				selected.panel.size = items[currentIndex - firstIndex].panel.size + b;
				selected.panel.position.X -= b.X * 0.5f;
				selected.panel.position.Y -= b.Y * 0.5f;
			}

			/// <summary>
			/// The window scrolls up only while the cursor is past half a page and not within the
			/// last half page. Example with 10 items and maxVisible 4: at index 5 with firstIndex
			/// 3, 5 &gt; 2 and 4 &lt; 8, so firstIndex becomes 2 and currentIndex 4. Moving up from
			/// index 0 wraps to the last item and shows the last page.
			/// </summary>
			public void up()
			{
				if(maxVisible > 0 && currentIndex > maxVisible / 2 && currentIndex - 1 < items.Count - maxVisible / 2)
				{
					firstIndex--;
					if(firstIndex < 0)
						firstIndex = 0;
				}

				currentIndex--;
				if(currentIndex < 0)
				{
					currentIndex = items.Count - 1;
					if(maxVisible > 0)
						firstIndex = items.Count - maxVisible;
				}

				setSelectedToCurrent();
			}

			/// <summary>
			/// Moving past the last item wraps to 0 and resets the window. Otherwise the window
			/// scrolls once the cursor is beyond half a page, until the last page is reached.
			/// Example with 10 items and maxVisible 4: moving to index 3 from firstIndex 0 gives 3
			/// &gt; 2 and 0 &lt; 6, so firstIndex becomes 1.
			/// </summary>
			public void down()
			{
				currentIndex++;
				if(currentIndex >= items.Count)
				{
					firstIndex = 0;
					currentIndex %= items.Count;
				}
				else if(maxVisible > 0 && currentIndex > maxVisible / 2 && firstIndex < items.Count - maxVisible)
				{
					firstIndex++;
					firstIndex %= items.Count;
				}

				setSelectedToCurrent();
			}

			/// <summary>
			/// Enters the current submenu only if it has items, making it active. Otherwise input
			/// stays on this menu.
			/// </summary>
			public Menu right()
			{
				if(items[currentIndex].menu != null && items[currentIndex].menu.items.Count > 0)
				{
					items[currentIndex].menu.Active = true;
					return items[currentIndex].menu;
				}

				return this;
			}

			/// <summary>
			/// Picks where input goes after a callback click: the returned menu, else the parent,
			/// else this menu. The parent is activated, but this menu is not deactivated here.
			/// </summary>
			public Menu clickedMenuItem(Menu menu)
			{
				if(menu != null)
				{
					menu.Active = true;
					return menu;
				}

				if(parent != null)
				{
					parent.Active = true;
					return parent;
				}

				return this;
			}
			
			public Menu clicked(MyFramework.Scene scene)
			{
				// A submenu click plays the item's focus sound and then opens the submenu through
				// right.
				if(items[currentIndex].menu != null)
				{
					Audio.instance.Play(items[currentIndex].focusSound);
					return right();
				}
				
				if(items[currentIndex].callback != null)
				{
					Menu menu = items[currentIndex].callback.clicked();
					return clickedMenuItem ( menu);
				}

				return this;
			}

			/// <summary>
			/// Hides this menu, re-shows the parent's highlight and hands input back to the parent.
			/// A menu without a parent stays where it is.
			/// </summary>
			public Menu left()
			{
				if(parent != null)
				{
					Active = false;
					parent.selected.panel.active = true;
					return parent;
				}
				return this;
			}

			/// <summary>
			/// Shows or hides the highlight and all panels. In a scrolling menu, activation shows
			/// only the first maxVisible panels, which act as slots for the current window of
			/// items.
			/// </summary>
			public bool Active {
				get {
					return active;
				}
				set {
					active = value;
					selected.panel.active = value;
					if(active)
						setSelectedToCurrent();
					if(active && maxVisible > 0)
					{
						for(int i=0; i<Items.Count; i++)
						{
							Item item = Items[i];
							bool vis = i < maxVisible;
							item.panel.active = vis;
							if(item.icon != null)
								item.icon.active = vis;

						}
					}
					else
					{
						foreach(Item item in items)
						{
							item.panel.active = value;
							if(item.icon != null)
								item.icon.active = value;
						}
					}
				}
			}



		}

		/// <summary>
		/// Owns every panel this scene creates, so gui.Deinit releases them together.
		/// </summary>
		protected MyFramework.Gui gui = new MyFramework.Gui();
		
		/// <summary>
		/// Menu currently receiving input. It starts at mainMenu and changes through right, left
		/// and clicks.
		/// </summary>
		protected Menu activeMenu;
		protected Menu mainMenu = new Menu();
		/// <summary>
		/// Scroll indicators: indices 0 and 1 point down below the last slot, and 2 and 3 point up
		/// above the first.
		/// </summary>
		private MyFramework.Gui.Panel[] downArrows = new MyFramework.Gui.Panel[4];

		/// <summary>
		/// Countdowns for up (0) and down (1) presses. When one expires, processButtonTimers resets
		/// the matching stick and D-pad buttons in Input.
		/// </summary>
		protected float[] buttonTimeouts = new float[2];

		/// <summary>
		/// Button size in screen fractions. Width is also the spacing unit for placing menus side
		/// by side.
		/// </summary>
		protected float buttonHeight = 0.075f;
		protected float buttonWidth = 0.26f;

		public override void Init(GraphicsDevice device)
		{
			base.Init(device);
			
			gui.Init(device);

			mainMenu.Active = true;
			menuActive = true;
			activeMenu = mainMenu;

			// The arrows start hidden; renderMenu positions and shows them each frame as needed.
			for(int i=0; i<4; i++)
			{
				downArrows[i] = new MyFramework.Gui.Panel();
				downArrows[i].texture = i < 2 ? "ui/darrow" : "ui/uarrow";
				downArrows[i].size = Device.instance.GetSquareSize(0.02f);
				downArrows[i].color = PersistentData.instance.LightUiColor;
				downArrows[i].active = false;
				gui.AddPanel(downArrows[i]);
			}

			// The initial focus passes false, so no focus sound plays.
			newFocus(false);
		}

		public override void Deinit()
		{
			base.Deinit ();
			gui.Deinit();
			menuActive = false;
		}

		public Menu MainMenu {
			get {
				return mainMenu;
			}
		}

		/// <summary>
		/// Creates the yellow highlight and installs it as the menu's Selected item. It must run
		/// before the menu is made active.
		/// </summary>
		protected void addSelected(Menu menu)
		{
			MyFramework.Gui.Panel panel = new MyFramework.Gui.Panel();
			panel.texture = "buttonselected";
			panel.color = Color.Yellow;
			panel.active = true;
			gui.AddPanel(panel);
			Menu.Item item = new Menu.Item(null);
			item.panel = panel;
			menu.Selected = item;
		}

		/// <summary>
		/// Buttons start hidden and grey, with a fixed Y. X equals what processMenuPositions gives
		/// for a single open menu and is overwritten every frame.
		/// </summary>
		protected Menu.Item addButton(Menu menu, float yPos, string label, Callback callback)
		{
			MyFramework.Gui.Panel panel = new MyFramework.Gui.Panel();
			panel.size.X = buttonWidth;
			panel.size.Y = buttonHeight;
			panel.position.X = 0.5f - buttonWidth * 0.525f;
			panel.position.Y = yPos;
			panel.texture = "button01";
			panel.active = false;
			panel.color = new Color(150, 150, 150);
			gui.AddPanel(panel);

			Menu.Item item = new Menu.Item(callback);
			item.panel = panel;
			item.label = label;
			item.focusSound = "ui02";
			menu.Items.Add(item);
			return item;
		}

		/// <summary>
		/// An item with a submenu and no icon gets an arrow. The icon sits 1.5 icon widths in from
		/// the button's right edge and 0.015 below its top, and copies the button's visibility.
		/// </summary>
		protected void addIcon(Menu menu, Menu.Item item, float yPos, string icon)
		{
			if(icon == String.Empty && item.menu != null)
				icon = "ui/arrow";
			if(icon != String.Empty)
			{
				MyFramework.Gui.Panel panel = new MyFramework.Gui.Panel();
				panel.size = Device.instance.GetSquareSize(0.05f);
				panel.position.X = item.panel.position.X + buttonWidth - panel.size.X * 1.5f;
				panel.position.Y = yPos + 0.015f;
				panel.texture = icon;
				panel.active = item.panel.active;
				item.icon = panel;
				gui.AddPanel(panel);
			}
		}

		


		/// <summary>
		/// Hook for focus on items whose callback is null.
		/// </summary>
		protected virtual void NullCallbackFocus(Menu.Item item)
		{
		}

		private void newFocus(bool movedSelection)
		{
			if(!activeMenu.Items[activeMenu.CurrentIndex].focus(movedSelection))
				NullCallbackFocus(activeMenu.Items[activeMenu.CurrentIndex]);
		}

		private void processButtonTimers(float time)
		{
			for(int i=0; i<buttonTimeouts.Length; i++)
			{
				if(buttonTimeouts[i] > 0.0f)
				{
					buttonTimeouts[i] -= time;
					if(buttonTimeouts[i] <= 0.0f)
					{
						if(i == 0)
						{
							MyFramework.Input.instance.Reset(MyFramework.Input.EButton.LeftStickUp);
							MyFramework.Input.instance.Reset(MyFramework.Input.EButton.DPadUp);
						}
						else if(i == 1)
						{
							MyFramework.Input.instance.Reset(MyFramework.Input.EButton.LeftStickDown);
							MyFramework.Input.instance.Reset(MyFramework.Input.EButton.DPadDown);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only one direction is handled per frame, checked in the order up, down, right, then left
		/// or B. For right and left, the focus sound plays only if the active menu actually
		/// changed.
		/// </summary>
		private void processJoystick()
		{
			Menu oldMenu = activeMenu;
			
			if(MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.LeftStickUp) || MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.DPadUp))
			{
				activeMenu.up();
				buttonTimeouts[0] = 0.25f;
				newFocus(true);
			}
			else if(MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.LeftStickDown) || MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.DPadDown))
			{
				activeMenu.down();
				buttonTimeouts[1] = 0.25f;
				newFocus(true);
			}
			else if(MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.LeftStickRight) || MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.DPadRight))
			{
				activeMenu = activeMenu.right();
				newFocus(oldMenu != activeMenu);
			}
			else if(MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.LeftStickLeft) || MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.DPadLeft) || MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.B))
			{
				activeMenu = activeMenu.left();
				newFocus(oldMenu != activeMenu);
			}
		}

		/// <summary>
		/// Same click path as the A button. Focus after a click never plays the sound.
		/// </summary>
		protected void clickCurrentMenuItem()
		{
			activeMenu = activeMenu.clicked(this);
			newFocus(false);
		}

		private void processInput(float time)
		{
			processButtonTimers(time);

			processJoystick();
			
			// A is checked even if a direction was handled this frame, so both can act together.
			if(MyFramework.Input.instance.IsClicked(MyFramework.Input.EButton.A))
			{
				clickCurrentMenuItem();
			}
		}
		
		public override void Process(float time) 
		{
			base.Process (time);

			// Input is skipped only while a message box is shown and the in-game menu is not.
			if(InGameMenu.InGameMenuActive || !MessageBoxScene.MessageBoxSceneActive)
				processInput(time);

			// The depth of the open chain is measured first so that every level can be placed
			// around the screen centre.
			int numMenus = countActiveMenus(mainMenu);

			processMenuPositions(mainMenu, numMenus, 0, time);
		}

		/// <summary>
		/// Follows only the first active submenu at each level, so the result is the length of the
		/// open chain. For example, the main menu plus one open submenu gives 2.
		/// </summary>
		private int countActiveMenus(Menu menu)
		{
			int count = 1;
			foreach(Menu.Item item in menu.Items)
			{
				if(item.menu != null && item.menu.Active)
				{
					count += countActiveMenus(item.menu);
					break;
				}
			}
			return count;
		}
		/// <summary>
		/// Level n starts at x = 0.5 - numMenus*0.525w + n*1.05w. With w 0.26 and two open menus,
		/// level 0 starts at 0.227 and level 1 at 0.5. Icons are placed again with the same offset
		/// addIcon uses.
		/// </summary>
		private void processMenuPositions(Menu menu, int numMenus, int index, float time)
		{
			int nextIndex = index;
			float xPos = 0.5f - numMenus * (buttonWidth * 0.525f) + index * buttonWidth * 1.05f;

			foreach(Menu.Item item in menu.Items)
			{
				item.panel.position.X = xPos;
				if(item.icon != null)
					item.icon.position.X = item.panel.position.X + buttonWidth - item.icon.size.X * 1.5f;
				if(item.menu != null && item.menu.Active)
				{
					processMenuPositions(item.menu, numMenus, nextIndex + 1, time);
				}
			}

			// The highlight is refreshed every frame so it follows the moved panels.
			menu.setSelectedToCurrent();
		}

		/// <summary>
		/// Each submenu gets its own highlight and a parent link. Its Position sits one button
		/// width plus 0.01 to the right of the parent's.
		/// </summary>
		protected Menu createMenu(Menu parent, float yPos)
		{
			Menu menu = new Menu();
			addSelected(menu);
			menu.Parent = parent;
			menu.Position = new Vector2(parent.Position.X + buttonWidth + 0.01f, yPos);

			return menu;
		}

		/// <summary>
		/// Only the colours change; available is left as it is.
		/// </summary>
		private void makeButtonLookAvailable(Menu.Item button)
		{
			Color c = new Color(150, 150, 150);
			button.panel.color = c;
			if(button.icon != null)
				button.icon.color = c;
		}

		/// <summary>
		/// Greys the button without clearing available. renderMenu uses this to recolour slots each
		/// frame for the item now shown in them.
		/// </summary>
		protected void makeButtonLookNotAvailable(Menu.Item button)
		{
			Color notAvailableColour = new Color(60, 60, 60);
			button.panel.color = notAvailableColour;
			if(button.icon != null)
				button.icon.color = notAvailableColour;
		}

		/// <summary>
		/// Unlike makeButtonLookNotAvailable, this also clears available, which renderMenu then
		/// uses to grey the label.
		/// </summary>
		protected void makeButtonNotAvailable(Menu.Item button)
		{
			Color notAvailableColour = new Color(60, 60, 60);
			button.panel.color = notAvailableColour;
			if(button.icon != null)
				button.icon.color = notAvailableColour;
			button.available = false;
		}

		/// <summary>
		/// Recurses only into active menus. Scrolling menus re-show their first maxVisible panels
		/// as slots and draw items from firstIndex onward into them.
		/// </summary>
		private void renderMenu(Menu menu)
		{
			if(!menu.Active) 
				return;

			// Arrows are hidden once per frame at the top level, so that any menu drawn below can
			// turn them on again.
			if(menu == mainMenu)
				foreach(MyFramework.Gui.Panel a in downArrows)
					a.active = false;

			int last = menu.Items.Count;
			int first = menu.firstIndex;
			if(menu.maxVisible > 0)
			{
				for(int i=0; i<menu.Items.Count; i++)
				{
					Menu.Item i2 = menu.Items[i];
					bool b = i < menu.maxVisible;
					i2.panel.active = b;
					if(i2.icon != null)
						i2.icon.active = b;
				}
				// last is clamped to the item count. For example, firstIndex 8 and maxVisible 4
				// with 10 items give 10.
				last = menu.firstIndex + menu.maxVisible;
				if(last > menu.Items.Count)
					last = menu.Items.Count;

				// if not last
				if(menu.Items.Count > menu.maxVisible && menu.CurrentIndex < menu.Items.Count - menu.maxVisible / 2)
				{
					downArrows[0].active = true;
					// Down arrows sit on the slot just past the window, at one third and two
					// thirds of its width. The Count > maxVisible check guarantees that slot
					// exists.
					downArrows[0].position = menu.Items[menu.maxVisible].panel.position + new Vector2(menu.Items[menu.maxVisible].panel.size.X * 0.33f, 0.0f);
					downArrows[1].active = true;
					downArrows[1].position = menu.Items[menu.maxVisible].panel.position + new Vector2(menu.Items[menu.maxVisible].panel.size.X * 0.66f, 0.0f);
				}
				// if not first
				if(menu.Items.Count > menu.maxVisible && menu.CurrentIndex > menu.maxVisible / 2)
				{
					downArrows[2].active = true;
					// Up arrows sit above item 0's panel, raised by 1.25 arrow heights.
					downArrows[2].position = menu.Items[0].panel.position + new Vector2(menu.Items[menu.maxVisible].panel.size.X * 0.33f, -downArrows[2].size.Y * 1.25f);
					downArrows[3].active = true;
					downArrows[3].position = menu.Items[0].panel.position + new Vector2(menu.Items[menu.maxVisible].panel.size.X * 0.66f, -downArrows[2].size.Y * 1.25f);
				}
			}

			// j walks the visible items while k walks the slot panels from 0, so each label is
			// drawn on the k-th panel rather than its own.
			for (int j = first, k = 0; j < last; j++, k++)
			{
				Menu.Item item = menu.Items[j];
				Menu.Item button = menu.Items[k];

				Vector2 size = Text.instance.getDimensions(item.label);
				Vector2 pos = button.panel.position;
				pos.X += button.panel.size.X * 0.5f;
				pos.Y += button.panel.size.Y * 0.5f;

				if(item.icon != null)
					pos.X -= 0.02f;

				if(menu.maxVisible > 0)
				{
					if(!item.available)
						makeButtonLookNotAvailable(button);
					else
						makeButtonLookAvailable(button);
					// An edge slot with more items beyond it is drawn at alpha 0x82, which is 130
					// of 255.
					if(downArrows[2].active && j == first)
						button.panel.color.A = 0x82;
					else if(downArrows[0].active && j == last - 1)
						button.panel.color.A = 0x82;
				}

				// Converts the centre from screen fractions to pixels, then subtracts half the
				// label's size so the text is centred on the button.
				pos.X *= Device.instance.GraphicsDevice.Viewport.Width;
				pos.Y *= Device.instance.GraphicsDevice.Viewport.Height;
				pos.X -= size.X * 0.5f;
				pos.Y -= size.Y * 0.5f;

				Color c;

				// Gold marks special items, and unavailable ones are scaled to 49% of gold.
				// Unavailable normal items are grey.
				if(item.specialColour)
				{
					c = Color.Gold;
					if(!item.available)
					{
						Vector3 v = c.ToVector3();
						v *= 0.49f;
						c = new Color(v);
					}
				}
				else if(!item.available)
				{
					c = new Color(125, 125, 125);
				}
				else
				{
					c = Color.White;
				}

				SceneText.AddText(item.label, pos, c);

				// Submenus are rendered from inside the loop, so only submenus of visible items
				// are drawn.
				if(item.menu != null)
					renderMenu(item.menu);
			}
		}

		public override void Render(GraphicsDevice device)
		{
			// Panels are drawn first, and renderMenu queues the labels before base.Render is
			// called.
			gui.Render(device);
			renderMenu(mainMenu);
			base.Render (device);
		}
	}
}
