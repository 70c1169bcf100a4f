// XNB files as MonoGame's ContentManager reads them: "XNB", the target 'd' (DesktopGL), version 5, no
// compression, the file size, the type readers, the shared resource count, the asset, the shared resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
  /// <summary>
  /// BinaryWriter over an in-memory stream that also keeps the file's type reader list, so
  /// WriteTypeId can turn a reader name into its id.
  /// </summary>
  class XnbWriter : BinaryWriter
  {
    const string Graphics = ", Microsoft.Xna.Framework.Graphics";
    const string Framework = ", Microsoft.Xna.Framework";

    public const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader" + Graphics;
    public const string SoundEffectReader = "Microsoft.Xna.Framework.Content.SoundEffectReader" + Framework;
    public const string SpriteFontReader = "Microsoft.Xna.Framework.Content.SpriteFontReader" + Graphics;
    public const string RectangleListReader = "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle" + Framework + "]]" + Framework;
    public const string RectangleReader = "Microsoft.Xna.Framework.Content.RectangleReader" + Framework;
    public const string CharListReader = "Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, mscorlib]]" + Framework;
    public const string CharReader = "Microsoft.Xna.Framework.Content.CharReader" + Framework;
    public const string Vector3ListReader = "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Vector3" + Framework + "]]" + Framework;
    public const string Vector3Reader = "Microsoft.Xna.Framework.Content.Vector3Reader" + Framework;
    public const string ModelReader = "Microsoft.Xna.Framework.Content.ModelReader" + Graphics;
    public const string VertexBufferReader = "Microsoft.Xna.Framework.Content.VertexBufferReader" + Graphics;
    public const string VertexDeclarationReader = "Microsoft.Xna.Framework.Content.VertexDeclarationReader" + Graphics;
    public const string IndexBufferReader = "Microsoft.Xna.Framework.Content.IndexBufferReader" + Graphics;
    public const string BasicEffectReader = "Microsoft.Xna.Framework.Content.BasicEffectReader" + Graphics;
    public const string EffectReader = "Microsoft.Xna.Framework.Content.EffectReader" + Graphics;

    /// <summary>
    /// Type reader names in file order; their positions define the type ids.
    /// </summary>
    readonly List<string> readers;

    XnbWriter(Stream stream, string[] typeReaders) : base(stream, Encoding.UTF8)
    {
      readers = new List<string>(typeReaders);
    }

    // writes one XNB file: the body writes the asset (and its shared resources) after the header
    public static void Write(string path, string[] typeReaders, int sharedResources, Action<XnbWriter> body)
    {
      // Creates the asset's folder, such as the fonts or sounds subfolder, before the file is
      // written.
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      using (MemoryStream memory = new MemoryStream())
      {
        using (XnbWriter writer = new XnbWriter(memory, typeReaders))
        {
          // Magic and target take 4 bytes and are followed by the version and flag bytes, so the
          // size placeholder sits at offset 6.
          writer.Write(Encoding.ASCII.GetBytes("XNBd"));
          writer.Write((byte)5);
          writer.Write((byte)0);
          writer.Write(0);                   // file size, set below
          writer.Write7BitEncodedInt(typeReaders.Length);
          foreach (string reader in typeReaders)
          {
            // Each reader name is a length-prefixed UTF-8 string, followed by reader version 0.
            writer.Write(reader);
            writer.Write(0);
          }
          // Count of shared resources the body writes after the main asset.
          writer.Write7BitEncodedInt(sharedResources);
          body(writer);
          // Flushes so every written byte is in the memory stream before it is copied out.
          writer.Flush();
          byte[] bytes = memory.ToArray();
          // Patches the total file length into the placeholder at bytes 6 to 9.
          BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 6);
          File.WriteAllBytes(path, bytes);
        }
      }
    }

    // the type id that precedes an object: its reader's place in the list, plus one
    public void WriteTypeId(string reader)
    {
      // A reader missing from the list gives -1 + 1 = 0, the same id written for a null object.
      Write7BitEncodedInt(readers.IndexOf(reader) + 1);
    }

    /// <summary>
    /// Writes a Vector3 as its x, y and z floats in order.
    /// </summary>
    public void Write(float x, float y, float z)
    {
      Write(x);
      Write(y);
      Write(z);
    }

    /// <summary>
    /// rgba must hold width × height × 4 bytes, since the byte count written is taken from the
    /// array and only one mip level is declared.
    /// </summary>
    public void WriteTexture(int width, int height, byte[] rgba)
    {
      Write(0);                              // SurfaceFormat.Color
      Write(width);
      Write(height);
      Write(1);                              // one mip level
      Write(rgba.Length);
      Write(rgba);
    }
  }
}
