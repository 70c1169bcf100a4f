/*
 * Saves or loads the device options as XML in "options.opt" inside a storage container. Init
 * starts the asynchronous storage device selector, and Process is polled until it completes. On
 * completion Process ends the selector once, opens the container if the device is connected, and
 * then saves or loads depending on which flag a subclass set. Process returns true only on the
 * call that performed the operation. Deinit closes the file stream and disposes the container.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using MyFramework;
using System.Xml.Serialization;

namespace SpaceShooter
{
    class SaveLoadOptions
    {
        private IAsyncResult result;
        private StorageContainer container;
        private StorageDevice device;
        private FileStream stream;

        protected bool saving;
        protected bool loading;

        public virtual void Init()
        {
            result = Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null);
        }

        public void Deinit()
        {
            if (stream != null)
            {
                stream.Close();
            }
            if (container != null)
                container.Dispose();
        }

        public bool Process()
        {
            // The device null check ensures EndShowStorageDeviceSelector is called only once.
            if (device == null && result.IsCompleted)
            {
                device = Guide.EndShowStorageDeviceSelector(result);

                // if we have a valid device, open container
                if (device != null && device.IsConnected)
                {
                    container = device.OpenContainer("FinalRift");
                }
            }

            if (saving)
            {
                if (result.IsCompleted)
                {
                    // The flag is cleared even when no device was chosen, so a cancelled selection
                    // is not retried and Process keeps returning false.
                    saving = false;
                    if (device != null && device.IsConnected)
                    {
                        saveToDevice(device);
                        return true;
                    }
                }
            }
            else if (loading)
            {
                if (result.IsCompleted)
                {
                    loading = false;
                    if (device != null && device.IsConnected)
                    {
                        loadFromDevice(device);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With exists true, opens for reading only when the file is already present; with false,
        /// FileMode.Create creates or truncates it. Container must already be open.
        /// </summary>
        private bool getFileStream(StorageDevice device, bool exists)
        {
            string filename = Path.Combine(container.Path, "options.opt");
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
                stream = File.Open(filename, FileMode.Create);
                return true;
            }
            return false;
        }
        private void saveToDevice(StorageDevice device)
        {
            if (getFileStream(device, false))
            {
                XmlSerializer ser = new XmlSerializer(typeof(Device.SaveData));
                // The stream stays open after writing and is closed only by Deinit.
                ser.Serialize(stream, Device.instance.saveData);
            }
        }

        private void loadFromDevice(StorageDevice device)
        {
            if (getFileStream(device, true))
            {
                XmlSerializer ser = new XmlSerializer(typeof(Device.SaveData));

                Device.SaveData data = (Device.SaveData)ser.Deserialize(stream);

                // Replaces the whole options object with the deserialized one.
                Device.instance.saveData = data;
            }
        }
    }

    class SaveOptions : SaveLoadOptions
    {
        public override void Init()
        {
            // The flag selects the save branch that Process takes once the selector completes.
            saving = true;
            base.Init();
        }
    }

    class LoadOptions : SaveLoadOptions
    {
        public override void Init()
        {
            loading = true;
            base.Init();
        }
    }
}
