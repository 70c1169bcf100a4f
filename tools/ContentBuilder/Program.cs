// Writes every asset of Assets into the game's folder (the first argument) as XNB files: blank placeholders
// for the art (grey textures, silent sounds, plain meshes, DejaVu Sans fonts) and the game's shaders.
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

namespace ContentBuilder
{
  static class Program
  {
    const int TextureSize = 64;
    const byte Grey = 128;
    const int SampleRate = 22050;
    const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
    const int FontPixels = 26;

    static string root;

    static int Main(string[] args)
    {
      // With no argument the files go under the current directory, and every path built below
      // starts from this root.
      root = args.Length > 0 ? args[0] : ".";
      foreach (string name in Assets.Textures)
        writeTexture(name);
      foreach (string name in Assets.Sounds)
        writeSound(name);
      foreach (string name in Assets.Models)
        writeModel(name);
      foreach (string name in Assets.Fonts)
        writeFont(name);
      writeEffect("shaders/textured", Shaders.Textured());
      writeEffect("shaders/BloomExtract", Shaders.BloomExtract());
      writeEffect("shaders/GaussianBlur", Shaders.GaussianBlur());
      writeEffect("shaders/BloomCombine", Shaders.BloomCombine());
      writeEffect("shaders/pointsprites", Shaders.PointSprites());
      return 0;
    }

    /// <summary>
    /// Maps an asset name to root/ContentFolder/name.xnb, so a name holding slashes, such as
    /// "sounds/x" or "shaders/textured", lands in a subfolder that XnbWriter.Write creates before
    /// writing.
    /// </summary>
    static string contentPath(string name)
    {
      return Path.Combine(root, Assets.ContentFolder, name + ".xnb");
    }

    static void writeTexture(string name)
    {
      // Four bytes per pixel in R, G, B, A order: 64 × 64 pixels give 16384 bytes, every pixel mid
      // grey and fully opaque.
      byte[] rgba = new byte[TextureSize * TextureSize * 4];
      for (int i = 0; i < rgba.Length; i += 4)
      {
        rgba[i] = rgba[i + 1] = rgba[i + 2] = Grey;
        rgba[i + 3] = 255;
      }
      // Only one type reader is listed and there are no shared resources, so the texture is
      // written as type id 1.
      XnbWriter.Write(contentPath(name), new[] { XnbWriter.Texture2DReader }, 0, w =>
      {
        w.WriteTypeId(XnbWriter.Texture2DReader);
        w.WriteTexture(TextureSize, TextureSize, rgba);
      });
    }

    // a tenth of a second of 16-bit mono silence (WAVEFORMATEX header, then the samples)
    static void writeSound(string name)
    {
      // 22050 / 10 = 2205 samples, which at two bytes each makes 4410 bytes of zeros.
      int samples = SampleRate / 10;
      XnbWriter.Write(contentPath("sounds/" + name), new[] { XnbWriter.SoundEffectReader }, 0, w =>
      {
        w.WriteTypeId(XnbWriter.SoundEffectReader);
        // Size of the format block that follows: 2+2+4+4+2+2+2 = 18 bytes for the three shorts,
        // two ints and three shorts.
        w.Write(18);
        w.Write((short)1);                   // PCM
        w.Write((short)1);                   // mono
        w.Write(SampleRate);
        // Average bytes per second, then the block align: one channel of 16 bits is 2 bytes per
        // sample.
        w.Write(SampleRate * 2);
        w.Write((short)2);
        w.Write((short)16);
        // No extra format bytes follow the block.
        w.Write((short)0);
        w.Write(samples * 2);
        w.Write(new byte[samples * 2]);
        w.Write(0);                          // loop start
        w.Write(samples);                    // loop length
        // Duration in milliseconds: 2205 × 1000 / 22050 = 100.
        w.Write(samples * 1000 / SampleRate);
      });
    }

    static void writeEffect(string name, EffectSource effect)
    {
      // The packed effect is written length-prefixed after its type id.
      byte[] code = Mgfx.Pack(effect);
      XnbWriter.Write(contentPath(name), new[] { XnbWriter.EffectReader }, 0, w =>
      {
        w.WriteTypeId(XnbWriter.EffectReader);
        w.Write(code.Length);
        w.Write(code);
      });
    }

    // one bone, one mesh (or as many as the code turns) of one part: a unit box or a low sphere of radius one, position, normal and texture
    // coordinate per vertex, with a BasicEffect or the game's model effect
    static void writeModel(string name)
    {
      List<float> vertices = new List<float>();
      List<ushort> indices = new List<ushort>();
      // Names listed in Assets.BoxModels get the box, and any other name gets the sphere.
      if (Array.IndexOf(Assets.BoxModels, name) >= 0)
        Meshes.Box(vertices, indices);
      else
        Meshes.Sphere(vertices, indices);
      bool modelEffect = Array.IndexOf(Assets.ModelEffectModels, name) >= 0;
      string effectReader = modelEffect ? XnbWriter.EffectReader : XnbWriter.BasicEffectReader;
      // The model effect is packed only when used; in the BasicEffect branch effectCode stays null
      // and is not read.
      byte[] effectCode = modelEffect ? Mgfx.Pack(Shaders.Model()) : null;
      // Reader order fixes the type ids: model 1, vertex declaration 2, vertex buffer 3, index
      // buffer 4, effect 5.
      string[] readers =
      {
        XnbWriter.ModelReader, XnbWriter.VertexDeclarationReader, XnbWriter.VertexBufferReader,
        XnbWriter.IndexBufferReader, effectReader,
      };
      // Meshes fills one flat float list, so the vertex count is its length divided by the floats
      // per vertex.
      int vertexCount = vertices.Count / Meshes.FloatsPerVertex;

      // Three shared resources follow the model, in this order: the vertex buffer, the index
      // buffer and the effect.
      XnbWriter.Write(contentPath(name), readers, 3, w =>
      {
        w.WriteTypeId(XnbWriter.ModelReader);
        w.Write(1u);                         // bones
        w.Write7BitEncodedInt(0);            // name: null
        // The single bone's transform is the identity matrix, sixteen floats.
        foreach (float f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 })
          w.Write(f);
        // Bone references are written as single bytes, one-based, so 0 here means no parent and 1
        // below means bone 0.
        w.Write((byte)0);                    // parent: none
        w.Write(0u);                         // children
        // Every mesh writes the same part pointing at the same three shared resources, so all
        // meshes draw the same geometry.
        int meshes = Assets.MeshCount(name);
        w.Write(meshes);
        for (int mesh = 0; mesh < meshes; mesh++)
        {
          w.Write7BitEncodedInt(0);          // name: null
          w.Write((byte)1);                  // parent bone 0
          // Bounding sphere at the origin with radius 1, matching the unit shapes.
          w.Write(0f, 0f, 0f);               // bounding sphere
          w.Write(1f);
          w.Write7BitEncodedInt(0);          // tag
          w.Write(1);                        // parts
          w.Write(0);                        // vertex offset
          w.Write(vertexCount);
          w.Write(0);                        // start index
          // Primitive count: three indices per triangle, so 36 indices would give 12.
          w.Write(indices.Count / 3);
          w.Write7BitEncodedInt(0);          // tag
          // Shared resource references are one-based, in the order they are written after the
          // model.
          w.Write7BitEncodedInt(1);          // shared resources: vertex buffer, index buffer, effect
          w.Write7BitEncodedInt(2);
          w.Write7BitEncodedInt(3);
        }
        w.Write((byte)1);                    // root bone
        w.Write7BitEncodedInt(0);            // tag

        // First shared resource; its vertex declaration is written inline here rather than as an
        // object of its own.
        w.WriteTypeId(XnbWriter.VertexBufferReader);
        // Stride in bytes, four per float.
        w.Write(Meshes.FloatsPerVertex * 4); // declaration: stride, elements (offset, format, usage, index)
        w.Write(3);
        // Each triple is offset, format and usage: position at byte 0, normal at 12 with usage 3
        // and texture coordinate at 24 with usage 2, so position and normal take 12 bytes each;
        // the fourth int written is the usage index 0.
        foreach (int[] element in new[] { new[] { 0, 2, 0 }, new[] { 12, 2, 3 }, new[] { 24, 1, 2 } })
        {
          w.Write(element[0]);
          w.Write(element[1]);
          w.Write(element[2]);
          w.Write(0);
        }
        w.Write((uint)vertexCount);
        foreach (float f in vertices)
          w.Write(f);

        w.WriteTypeId(XnbWriter.IndexBufferReader);
        // true marks 16-bit indices, matching the ushort list, and the size that follows is in
        // bytes, two per index.
        w.Write(true);                       // 16-bit
        w.Write(indices.Count * 2);
        foreach (ushort i in indices)
          w.Write(i);

        // Third shared resource: either the packed model effect, length-prefixed, or the
        // BasicEffect fields below.
        w.WriteTypeId(effectReader);
        if (modelEffect)
        {
          w.Write(effectCode.Length);
          w.Write(effectCode);
        }
        else
        {
          w.Write("");                       // no texture
          w.Write(1f, 1f, 1f);                 // diffuse
          w.Write(0f, 0f, 0f);                 // emissive
          w.Write(0f, 0f, 0f);                 // specular
          w.Write(16f);                        // specular power
          w.Write(1f);                         // alpha
          w.Write(false);                      // vertex colours
        }
      });
    }

    // characters 32-126 of DejaVu Sans: each glyph a full-height cell in one white-on-transparent texture
    static unsafe void writeFont(string name)
    {
      // The font file is read and parsed again for each font name.
      StbTrueType.stbtt_fontinfo font = StbTrueType.CreateFont(File.ReadAllBytes(FontFile), 0);
      float scale = StbTrueType.stbtt_ScaleForPixelHeight(font, FontPixels);
      int ascent, descent, lineGap;
      StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &lineGap);
      // Ascent and descent are each rounded up to whole pixels; the cell height is their sum, and
      // line spacing adds the scaled line gap.
      int baseline = (int)Math.Ceiling(ascent * scale);
      int height = baseline + (int)Math.Ceiling(-descent * scale);
      int lineSpacing = height + (int)Math.Ceiling(lineGap * scale);

      const int width = 512;
      int rows = 1, x = 0;
      List<int[]> glyphs = new List<int[]>();   // char, x0, width, advance, cell x, cell row
      for (int c = 32; c <= 126; c++)
      {
        int advance, lsb, x0, y0, x1, y1;
        StbTrueType.stbtt_GetCodepointHMetrics(font, c, &advance, &lsb);
        StbTrueType.stbtt_GetCodepointBitmapBox(font, c, scale, scale, &x0, &y0, &x1, &y1);
        // Glyphs with no ink, such as the space, still get a one-pixel-wide cell.
        int w = Math.Max(x1 - x0, 1);
        // A glyph that would pass the right edge, counting its one-pixel gap, starts a new row: at
        // x = 500 a 15-pixel glyph needs 516 > 512 and wraps to x = 0.
        if (x + w + 1 > width)
        {
          x = 0;
          rows++;
        }
        glyphs.Add(new[] { c, x0, w, (int)Math.Round(advance * scale), x, rows - 1 });
        x += w + 1;
      }
      // Each row is one cell high plus a one-pixel gap.
      int textureHeight = rows * (height + 1);
      byte[] alpha = new byte[width * textureHeight];
      // The array is pinned so stb renders straight into it at the glyph's cell, using the texture
      // width as the row stride.
      fixed (byte* pixels = alpha)
      {
        foreach (int[] g in glyphs)
        {
          int x0, y0, x1, y1;
          StbTrueType.stbtt_GetCodepointBitmapBox(font, g[0], scale, scale, &x0, &y0, &x1, &y1);
          // y0 is the glyph's top relative to the baseline, negative above it, so the bitmap
          // starts at the row's top plus baseline plus y0.
          int top = g[5] * (height + 1) + baseline + y0;
          // Empty bitmaps, such as the space, and glyphs that would begin above the texture are
          // left blank.
          if (x1 > x0 && y1 > y0 && top >= 0)
            StbTrueType.stbtt_MakeCodepointBitmap(font, pixels + top * width + g[4], x1 - x0, y1 - y0, width, scale, scale, g[0]);
        }
      }
      // Every pixel becomes white with the rendered coverage as its alpha.
      byte[] rgba = new byte[alpha.Length * 4];
      for (int i = 0; i < alpha.Length; i++)
      {
        rgba[i * 4] = rgba[i * 4 + 1] = rgba[i * 4 + 2] = 255;
        rgba[i * 4 + 3] = alpha[i];
      }

      // Reader order gives the type ids written below: SpriteFont 1, Texture2D 2, the rectangle
      // list 3.
      string[] readers =
      {
        XnbWriter.SpriteFontReader, XnbWriter.Texture2DReader, XnbWriter.RectangleListReader, XnbWriter.RectangleReader,
        XnbWriter.CharListReader, XnbWriter.CharReader, XnbWriter.Vector3ListReader, XnbWriter.Vector3Reader,
      };
      XnbWriter.Write(Path.Combine(root, Assets.FontFolder, name + ".xnb"), readers, 0, w =>
      {
        w.WriteTypeId(XnbWriter.SpriteFontReader);
        w.WriteTypeId(XnbWriter.Texture2DReader);
        w.WriteTexture(width, textureHeight, rgba);
        w.WriteTypeId(XnbWriter.RectangleListReader);
        // Glyph bounds in the texture: cell x, row top, glyph width and the full cell height.
        w.Write(glyphs.Count);
        foreach (int[] g in glyphs)
        {
          w.Write(g[4]);
          w.Write(g[5] * (height + 1));
          w.Write(g[2]);
          w.Write(height);
        }
        w.WriteTypeId(XnbWriter.RectangleListReader);
        w.Write(glyphs.Count);
        // Cropping: x is the glyph's left offset x0 and y is 0, since each cell already spans the
        // full ascent-to-descent height.
        foreach (int[] g in glyphs)
        {
          w.Write(g[1]);
          w.Write(0);
          w.Write(g[2]);
          w.Write(height);
        }
        w.WriteTypeId(XnbWriter.CharListReader);
        w.Write(glyphs.Count);
        foreach (int[] g in glyphs)
          w.Write((char)g[0]);
        // After the characters come the line spacing in pixels and the extra spacing between
        // characters.
        w.Write(lineSpacing);
        w.Write(0f);                         // spacing
        w.WriteTypeId(XnbWriter.Vector3ListReader);
        w.Write(glyphs.Count);
        foreach (int[] g in glyphs)
          w.Write(0f, (float)g[3], 0f);      // bearings are in the cropping; the advance is the width
        w.Write(false);                      // no default character
      });
    }
  }
}
