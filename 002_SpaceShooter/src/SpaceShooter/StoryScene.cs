/*
 * Shows story message boxes whose buttons stay hidden and ignore OK presses for four seconds after
 * opening. The static execute method queues at most one story: a pending Hired Gun or Alien Savior
 * story first, otherwise a docking story chosen from game progression. If no story is queued, the
 * follow-up link scene is queued instead. storyActive is true while a story scene is initialised.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;

namespace SpaceShooter
{
	class StoryScene : MessageBoxScene
	{
		/// <summary>
		/// Requests story 12 on the next execute call; cleared once that story is queued.
		/// </summary>
		public static bool alienSavior = false;
		/// <summary>
		/// Requests story 11, which plays only after story 15 has been done.
		/// </summary>
		public static bool hiredGun = false;

		/// <summary>
		/// Seconds left before the buttons appear; Process counts it down.
		/// </summary>
		float buttonTimeout = 4.0f;

		public StoryScene(string str) : base(@"The Final Rift" + "\n" + str) { }
		public StoryScene(int index) : base(Story.Titles(index) + "\n" + Story.Text(index)) { }
		public StoryScene(int index, Scene link) : base(Story.Titles(index) + "\n" + Story.Text(index), link) { }

		public override void Process(float time)
		{
			base.Process(time);

			if (buttonTimeout > 0.0f)
			{
				buttonTimeout -= time;
				if (buttonTimeout < 0.0f)
				{
					buttonPanel.active = true;
				}
			}
		}

		public static void execute(Scene link)
		{
			bool added = false;
			if (StoryScene.hiredGun && !PersistentData.instance.DoneStory(11) && PersistentData.instance.DoneStory(15))
			{
				StoryScene.hiredGun = false;

				added = true;
				Scene.AddScene(new StoryScene(11, link), Device.instance.GraphicsDevice);
				PersistentData.instance.SetStory(11);
			}
			else if (StoryScene.alienSavior && !PersistentData.instance.DoneStory(12))
			{
				StoryScene.alienSavior = false;

				added = true;
				Scene.AddScene(new StoryScene(12, link), Device.instance.GraphicsDevice);
				PersistentData.instance.SetStory(12);
			}
			else
			{
				// test docking story
				int storyIndex = 0;
				float progress = PersistentData.instance.GetProgressionPercentage();
				int size = Story.Docks().Length;
				// Maps progress to a dock slot. With size 4 and progress 0.5, index is 2. Slot 0
				// and any index at or past size are skipped, so progress 1.0 (index 5) shows
				// nothing.
				int index = (int)((size + 1) * progress);
				if (index < size && index > 0)
				{
					storyIndex = Story.Docks()[index];
					if ((storyIndex >= 0 && !PersistentData.instance.DoneStory(storyIndex)))
					{
						PersistentData.instance.SetStory(storyIndex);
						added = true;
						Scene.AddScene(new StoryScene(storyIndex, link), Device.instance.GraphicsDevice);
					}
				}
			}

			// Each story scene already carries link, so link is queued here only when no story was
			// added.
			if (!added && link != null)
			{
				Scene.AddScene(link, Device.instance.GraphicsDevice);
			}
		}

		/// <summary>
		/// When set, "Next" is drawn in place of the base button text.
		/// </summary>
		public bool next = false;
		protected override void createButtons()
		{
			base.createButtons();

			// don't show until we show the dialogue for the timeout period
			buttonPanel.active = false;
		}

		protected override void renderButtonText()
		{
			if (buttonTimeout < 0.0f)
			{
				if (next)
				{
					Vector2 pos = Vector2.Zero;
					pos.X = Device.instance.Width * 0.455f;
					pos.Y = Device.instance.Height * 0.725f;
					SceneText.AddText("Next", pos, Color.Black);
				}
				else
					base.renderButtonText();
			}
		}

		protected override bool isOkButtonPressed()
		{
			if (buttonTimeout >= 0.0f)
				return false;

			return base.isOkButtonPressed();
		}

		public static bool storyActive = false;

		public override void Init(GraphicsDevice device)
		{
			base.Init(device);
			mainPanelColor = new Color(0.2f, 0.4f, 0.8f);

			storyActive = true;
		}

		public override void Deinit()
		{
			base.Deinit();

			storyActive = false;
		}
	}
}
