/*
 * Saves and loads the game through the storage-device selector. SaveLoadScene keeps the chosen
 * device and open container in statics shared by all instances, and it shows the selector when no
 * device is held. Each Process waits for the selector, opens the container, then runs the save or
 * load that a subclass flagged. The scene removes itself once its on-screen text is gone.
 * AutoSaveScene flags a save, and LoadAutoSaveScene flags a load that then builds the space scene.
 * PausingMessageBoxScene neither processes nor renders while the in-game menu is open.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using MyFramework;

namespace SpaceShooter
{
	class SaveLoadScene : TextScene
	{
		public enum EState
		{
			EUninitialiased,
			EStarted,
			EComplete,
			EError
		}

		/// <summary>
		/// The pending selector call, which is read only while storageDevice is null.
		/// </summary>
		static private IAsyncResult	result;
		static private StorageContainer storageContainer;
		static private StorageDevice storageDevice;
		protected string playerName = string.Empty;
		private FileStream			stream;
		private EState state = EState.EUninitialiased;
		public override void Init(GraphicsDevice device)
		{
			// A device kept from an earlier scene is reused; otherwise the selector is shown.
			if (storageDevice == null)
			{
				restartConnection();
			}
		}

		public EState State
		{
			get
			{
				return state;
			}
		}

		public override void Deinit()
		{
			base.Deinit();
			if (stream != null)
			{
				stream.Close();
			}
		}

		private void restartConnection()
		{
			if (storageContainer != null)
			{
				// Dispose of the storage container.
				storageContainer.Dispose();
				storageContainer = null;
			}
			storageDevice = null;
			state = EState.EStarted;
			// The selector runs asynchronously, and Process polls result each frame until it
			// completes.
			result = Guide.BeginShowStorageDeviceSelector(Input.instance.PlayerIndex, null, null);
		}

		protected bool saving;
		protected bool loading;
		public static string lastError;
		public override void Process(float time)
		{
			if (storageDevice != null)
			{
				state = EState.EComplete;
			}
			else
			{
				if (!result.IsCompleted)
				{
					return;
				}
				state = EState.EComplete;

				storageDevice = Guide.EndShowStorageDeviceSelector(result);
				// A null device ends the scene with lastError set to an empty string.
				if (storageDevice == null)
				{
					lastError = "";
                    MyFramework.Scene.RemoveScene(this);
					return;
				}

				if (storageDevice.IsConnected)
				{
					try
					{
						storageContainer = storageDevice.OpenContainer("FinalRift");
					}
					catch (Exception e)
					{
						// If the container fails to open, the device is dropped so the next scene
						// asks again, and the exception message is kept in lastError.
						storageDevice = null;
						state = EState.EError;
						lastError = e.Message;
                        MyFramework.Scene.RemoveScene(this);
						return;
					}
				}
			}

			if (saving)
			{
				if (storageDevice.IsConnected)
				{
					saving = false;
					saveToDevice(storageDevice);
				}
				else
				{
					// A disconnected device restarts selection, and the flag stays set so the save
					// runs once a device is back.
					restartConnection();
				}
			}
			else if (loading)
			{
				if (storageDevice.IsConnected)
				{
					loading = false;
					loadFromDevice(storageDevice, playerName);
                    // After loading, this scene removes itself, builds the space scene from the
                    // saved data, and adds docked stats, the docked scene and a fade-in in that
                    // order.
                    MyFramework.Scene.RemoveScene(this);
					ObjectFactory.instance.CreateSpaceScene(SpaceScene.EInitType.ESavedGame);
                    MyFramework.Scene.AddScene(new DockedStats(), Device.instance.GraphicsDevice);
                    MyFramework.Scene.AddScene(new DockedScene(), Device.instance.GraphicsDevice);
                    MyFramework.Scene.AddScene(new FullScreenFadeFromBlackScene(), Device.instance.GraphicsDevice);
				}
				else
				{
					restartConnection();
				}
			}

			// Waits for the scene's text to expire; a zero time step never removes the scene.
			if (state == EState.EComplete && time != 0 && SceneText.List.Count == 0)
			{
                MyFramework.Scene.RemoveScene(this);
			}
			base.Process(time);
		}

		public string[] GetSaveFiles()
		{
			if (storageContainer != null)
			{
				return Directory.GetFiles(storageContainer.Path, "*.sav");
			}
			return null;
		}

		private bool getFileStream(StorageDevice device, string playerName, bool exists)
		{
			// Files are named after the player with a .sav extension inside the container folder.
			string filename = Path.Combine(storageContainer.Path, playerName + ".sav");
			if (exists)
			{
				if (File.Exists(filename))
				{
					stream = File.Open(filename, FileMode.Open, FileAccess.Read);
					return true;
				}
			}
			else
			{
				// For writing, FileMode.Create creates the file or truncates an existing one.
				stream = File.Open(filename, FileMode.Create);
				return true;
			}
			return false;
		}

		private void saveToDevice(StorageDevice device)
		{
			getFileStream(device, PersistentData.instance.PlayerName, false);
			// PreSave runs before serializing and PostSerialize after it; loading also calls
			// PostSerialize once the new data is in place.
			PersistentData.instance.PreSave();
			XmlSerializer serializer = new XmlSerializer(typeof(PersistentData.DynamicData));
			serializer.Serialize(stream, PersistentData.instance.SavableData);
			PersistentData.instance.PostSerialize();
		}

		private void loadFromDevice(StorageDevice device, string playerName)
		{
			if (!getFileStream(device, playerName, true))
			{
				return;
			}
			XmlSerializer serializer = new XmlSerializer(typeof(PersistentData.DynamicData));
			PersistentData.DynamicData data = (PersistentData.DynamicData)serializer.Deserialize(stream);

			// postLoad runs on the fresh data before it replaces the live savable data.
			data.postLoad();
			PersistentData.instance.SavableData = data;

			PersistentData.instance.PostSerialize();
		}
	}

	class AutoSaveScene : SaveLoadScene
	{
		public override void Init(GraphicsDevice device)
		{
			// The flag is set before base.Init, which may start the selector.
			this.saving = true;
			base.Init(device);
			string saving = "Autosaving..";

			Vector2 pos = new Vector2(0.5f, 0.05f);
			pos.X *= Device.instance.GraphicsDevice.Viewport.Width;
			pos.Y *= Device.instance.GraphicsDevice.Viewport.Height;
			pos.X -= Text.instance.getDimensions(saving).X / 2;
			SceneText.AddText(saving, pos, Color.White, 2.0f);
		}
	}
	class LoadAutoSaveScene : SaveLoadScene
	{
		public LoadAutoSaveScene(string player)
			: base()
		{
			playerName = player;
			PersistentData.instance.PlayerName = player;
		}

		public override void Init(GraphicsDevice device)
		{
			loading = true;
			// The current persistent state is torn down before loading begins.
			PersistentData.instance.Deinit();
			base.Init(device);
			string load = "Loading Autosave..";
			Vector2 pos = new Vector2(0.5f, 0.05f);
			pos.X *= Device.instance.GraphicsDevice.Viewport.Width;
			pos.Y *= Device.instance.GraphicsDevice.Viewport.Height;
			pos.X -= Text.instance.getDimensions(load).X / 2;
			SceneText.AddText(load, pos, Color.White, 2.0f);
		}
	}
    class PausingMessageBoxScene : MessageBoxScene
    {
        public static int pauseCount = 0;
        public PausingMessageBoxScene(string txt, MyFramework.Scene link)
            : base(txt, link)
        {
            // A zero fade-in timeout makes the box appear at once.
            fadeInTimeout = 0;
        }

        public override void Process(float time)
        {
            if (InGameMenu.InGameMenuActive)
            {
                return;
            }

            base.Process(time);
        }

        public override void Render(GraphicsDevice device)
        {
            if (InGameMenu.InGameMenuActive)
            {
                return;
            }

            base.Render(device);
        }
    }

}
