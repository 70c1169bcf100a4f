// Stand-in for Microsoft.Xna.Framework.Storage (the Xbox storage device), which MonoGame does not
// have: the device is a folder of this machine, the user's data folder, or the folder that the
// environment variable FINALRIFT_STORAGE names. Only the members that Final Rift calls.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
  public class StorageDevice
  {
    public static string RootPath
    {
      get
      {
        string root = Environment.GetEnvironmentVariable("FINALRIFT_STORAGE");
        if (string.IsNullOrEmpty(root))
          root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.Create), "FinalRift");
        return root;
      }
    }

    public bool IsConnected { get { return true; } }

    public StorageContainer OpenContainer(string titleName)
    {
      return new StorageContainer(Path.Combine(RootPath, titleName));
    }
  }

  public class StorageContainer : IDisposable
  {
    public StorageContainer(string path)
    {
      Directory.CreateDirectory(path);
      Path = path;
    }

    public string Path { get; private set; }

    public void Dispose() { }
  }
}
