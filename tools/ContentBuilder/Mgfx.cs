// Packs a GLSL effect in MonoGame's OpenGL effect format (MGFX version 10, profile 0): constant buffers
// (the vs_/ps_uniforms_vec4 arrays), the two shaders with their samplers and vertex attributes, the
// parameters, and one technique of one pass. Each parameter of a stage takes whole vec4 slots of that stage's
// uniform array (a matrix four, stored column by column); the GLSL prelude names each one with a #define.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
  /// <summary>
  /// Texture is the only type that takes no uniform slot; every other type is packed into vec4
  /// slots.
  /// </summary>
  enum ParamType { Float, Vector2, Vector3, Vector4, Matrix, Texture }

  class Param
  {
    public string Name;
    public ParamType Type;
    public int ArrayLength;                  // 0: not an array
    public bool Vertex;                      // the stage whose uniforms hold it (textures: ignored)

    /// <summary>
    /// A matrix takes 4 slots and any other type takes 1, multiplied by the array length; a Vector3
    /// array of 8 takes 8 slots, and a matrix array of 3 takes 12.
    /// </summary>
    public int Slots { get { return (Type == ParamType.Matrix ? 4 : 1) * Math.Max(ArrayLength, 1); } }
  }

  class EffectSource
  {
    public string Technique = "Technique1";
    public List<Param> Params = new List<Param>();
    public string VertexShader;               // null: the pass keeps the vertex shader already set (SpriteBatch's)
    public string PixelShader;
    /// <summary>
    /// Each attribute's usage number is written by writeShader as a byte, in list order.
    /// </summary>
    public List<(string name, int usage)> Attributes = new List<(string, int)>();
    public List<(string sampler, string texture)> Samplers = new List<(string, string)>();   // texture slot = place

    /// <summary>
    /// Builder methods return the effect so calls can chain. Parameters take slots in the order
    /// they are added, and that order fixes each #define and each buffer offset.
    /// </summary>
    public EffectSource Uniform(string name, ParamType type, bool vertex, int arrayLength = 0)
    {
      Params.Add(new Param { Name = name, Type = type, Vertex = vertex, ArrayLength = arrayLength });
      return this;
    }

    public EffectSource Sampler(string sampler, string texture)
    {
      // A sampler also adds a Texture parameter named after its texture, and writeShader records
      // that parameter's index for the sampler.
      Params.Add(new Param { Name = texture, Type = ParamType.Texture });
      Samplers.Add((sampler, texture));
      return this;
    }
  }

  static class Mgfx
  {
    const int Signature = 0x5846474D;        // "MGFX"

    /// <summary>
    /// Sums the slots of one stage's non-texture parameters; both the GLSL array length in prelude
    /// and the buffer size in Pack come from this, so the two always agree.
    /// </summary>
    static int slotsOf(EffectSource effect, bool vertex)
    {
      int slots = 0;
      foreach (Param p in effect.Params)
        if (p.Type != ParamType.Texture && p.Vertex == vertex)
          slots += p.Slots;
      return slots;
    }

    // uniform declarations and a #define for each parameter of the stage
    static string prelude(EffectSource effect, bool vertex)
    {
      string array = vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
      StringBuilder s = new StringBuilder("#version 120\n");
      int slots = slotsOf(effect, vertex);
      // A stage with no uniforms declares no array, because a GLSL array cannot have zero length.
      if (slots > 0)
        s.Append("uniform vec4 " + array + "[" + slots + "];\n");
      int slot = 0;
      foreach (Param p in effect.Params)
      {
        if (p.Type == ParamType.Texture || p.Vertex != vertex)
          continue;
        // An array parameter becomes a macro that takes an index; if a Matrix comes first in the
        // stage, the next array parameter sits at slot 4, so Name(i) expands to vs_uniforms_vec4[4
        // + (i)].
        string at = p.ArrayLength > 0 ? array + "[" + slot + " + (i)]" : array + "[" + slot + "]";
        string value;
        switch (p.Type)
        {
          case ParamType.Float: value = at + ".x"; break;
          case ParamType.Vector2: value = at + ".xy"; break;
          case ParamType.Vector3: value = at + ".xyz"; break;
          case ParamType.Matrix:
            value = "mat4(" + array + "[" + slot + "], " + array + "[" + (slot + 1) + "], " + array + "[" + (slot + 2) + "], " + array + "[" + (slot + 3) + "])";
            break;
          // Vector4 uses the whole slot.
          default: value = at; break;
        }
        s.Append("#define " + p.Name + (p.ArrayLength > 0 ? "(i) " : " ") + value + "\n");
        slot += p.Slots;
      }
      // Samplers are declared only in the pixel prelude; the vertex prelude gets posFixup instead,
      // which the lines of PositionFixup read.
      foreach (var sampler in effect.Samplers)
        if (!vertex)
          s.Append("uniform sampler2D " + sampler.sampler + ";\n");
      if (vertex)
        s.Append("uniform vec4 posFixup;\n");
      return s.ToString();
    }

    // MonoGame's fix-up of the clip-space position: flipped when drawing into a render target, GL depth range
    public const string PositionFixup =
      "gl_Position.y = gl_Position.y * posFixup.y;\n" +
      "gl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
      "gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n";

    /// <summary>
    /// VertexCode and PixelCode only prefix the stage's prelude and do not add PositionFixup, so a
    /// vertex shader that needs the fix-up must include it in its own source.
    /// </summary>
    public static string VertexCode(EffectSource effect)
    {
      return prelude(effect, true) + effect.VertexShader;
    }

    public static string PixelCode(EffectSource effect)
    {
      return prelude(effect, false) + effect.PixelShader;
    }

    public static byte[] Pack(EffectSource effect)
    {
      MemoryStream body = new MemoryStream();
      BinaryWriter w = new BinaryWriter(body, Encoding.UTF8);

      // constant buffers: [vertex], [pixel]
      List<bool> buffers = new List<bool>();
      // Vertex comes first, then pixel, and each buffer is added only if its stage has uniforms;
      // vertex uniforms are dropped when there is no vertex shader. A pixel-only effect with one
      // Float pixel uniform, for example, writes a single buffer at index 0.
      foreach (bool vertex in new[] { true, false })
        if (slotsOf(effect, vertex) > 0 && (!vertex || effect.VertexShader != null))
          buffers.Add(vertex);
      w.Write(buffers.Count);
      foreach (bool vertex in buffers)
      {
        w.Write(vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4");
        // The size is 16 bytes per vec4 slot, so a Matrix plus a Vector4 is 5 slots, or 80 bytes.
        // Because it is written as a short, a stage must stay below 2048 slots.
        w.Write((short)(slotsOf(effect, vertex) * 16));
        List<int> indexes = new List<int>();
        List<int> offsets = new List<int>();
        int slot = 0;
        // Indexes are positions in the full Params list, textures included, matching the order of
        // the parameter table written later; offsets are in bytes.
        for (int i = 0; i < effect.Params.Count; i++)
        {
          Param p = effect.Params[i];
          if (p.Type == ParamType.Texture || p.Vertex != vertex)
            continue;
          indexes.Add(i);
          offsets.Add(slot * 16);
          slot += p.Slots;
        }
        w.Write(indexes.Count);
        for (int i = 0; i < indexes.Count; i++)
        {
          w.Write(indexes[i]);
          w.Write((ushort)offsets[i]);
        }
      }

      // shaders
      int shaderCount = effect.VertexShader != null ? 2 : 1;
      w.Write(shaderCount);
      // When a vertex shader exists it is shader 0 and the pixel shader follows; the pass refers
      // to them by these indexes. IndexOf gives -1 for a stage without a buffer.
      if (effect.VertexShader != null)
        writeShader(w, effect, true, buffers.IndexOf(true));
      writeShader(w, effect, false, buffers.IndexOf(false));

      // parameters
      w.Write(effect.Params.Count);
      foreach (Param p in effect.Params)
        writeParam(w, p, p.Name, p.ArrayLength);

      // one technique, one pass
      w.Write(1);
      w.Write(effect.Technique);
      w.Write(0);                            // annotations
      // Writes one pass, "P0", with no annotations, followed by the vertex shader index (-1 when
      // there is none) and the pixel shader index (1 after a vertex shader, otherwise 0).
      w.Write(1);
      w.Write("P0");
      w.Write(0);
      w.Write(effect.VertexShader != null ? 0 : -1);
      w.Write(effect.VertexShader != null ? 1 : 0);
      w.Write(false);                        // no blend, depth or rasterizer state of its own
      w.Write(false);
      w.Write(false);
      // The signature is written again at the end of the body, after the pass.
      w.Write(Signature);
      w.Flush();

      byte[] code = body.ToArray();
      MemoryStream file = new MemoryStream();
      BinaryWriter f = new BinaryWriter(file);
      // The header carries the body's hash, so the hash is taken over the finished body bytes,
      // which exist only after the Flush above.
      f.Write(Signature);
      f.Write((byte)10);
      f.Write((byte)0);
      f.Write(hash(code));
      f.Write(code);
      f.Flush();
      return file.ToArray();
    }

    static void writeShader(BinaryWriter w, EffectSource effect, bool vertex, int buffer)
    {
      w.Write(vertex);
      // GLSL text is encoded as ASCII, so any non-ASCII character in a shader source becomes '?'.
      byte[] glsl = Encoding.ASCII.GetBytes(vertex ? VertexCode(effect) : PixelCode(effect));
      w.Write(glsl.Length);
      w.Write(glsl);
      if (vertex)
      {
        w.Write((byte)0);
      }
      else
      {
        // Each sampler's texture slot and sampler slot are both its position in Samplers, and it
        // records its texture's parameter index. Sampler("s0", "Tex") added after two uniforms,
        // for example, gets slot 0 and parameter index 2.
        w.Write((byte)effect.Samplers.Count);
        for (int i = 0; i < effect.Samplers.Count; i++)
        {
          w.Write((byte)0);                  // 2D
          w.Write((byte)i);                  // texture slot
          w.Write((byte)i);                  // sampler slot
          w.Write(false);                    // no sampler state of its own
          w.Write(effect.Samplers[i].sampler);
          w.Write((byte)effect.Params.FindIndex(p => p.Name == effect.Samplers[i].texture));
        }
      }
      // Writes 1 followed by the buffer index when the stage has a constant buffer, otherwise 0.
      if (buffer >= 0)
      {
        w.Write((byte)1);
        w.Write((byte)buffer);
      }
      else
      {
        w.Write((byte)0);
      }
      if (vertex)
      {
        w.Write((byte)effect.Attributes.Count);
        foreach (var attribute in effect.Attributes)
        {
          w.Write(attribute.name);
          w.Write((byte)attribute.usage);
          w.Write((byte)0);                  // usage index
          w.Write((short)0);                 // location, looked up when linked
        }
      }
      else
      {
        w.Write((byte)0);
      }
    }

    static void writeParam(BinaryWriter w, Param p, string name, int arrayLength)
    {
      // Float writes class 0, the vectors class 1 with their column count, and Matrix class 2 at
      // 4x4; all of these write type 3. A texture writes class 3, type 7, and no rows or columns.
      byte paramClass, paramType = 3, rows = 1, columns = 1;
      switch (p.Type)
      {
        case ParamType.Float: paramClass = 0; break;
        case ParamType.Vector2: paramClass = 1; columns = 2; break;
        case ParamType.Vector3: paramClass = 1; columns = 3; break;
        case ParamType.Vector4: paramClass = 1; columns = 4; break;
        case ParamType.Matrix: paramClass = 2; rows = 4; columns = 4; break;
        default: paramClass = 3; paramType = 7; rows = 0; columns = 0; break;
      }
      w.Write(paramClass);
      w.Write(paramType);
      w.Write(name);
      w.Write("");                           // semantic
      w.Write(0);                            // annotations
      w.Write(rows);
      w.Write(columns);
      w.Write(arrayLength);                  // elements
      // An array writes one nested record per element, each of the same type with an empty name
      // and no elements of its own; ArrayLength 3, for example, writes three records.
      for (int i = 0; i < arrayLength; i++)
        writeParam(w, p, "", 0);
      w.Write(0);                            // structure members
      // Zero default values are written only for non-array numeric parameters, rows * columns
      // floats (16 for a Matrix, 3 for a Vector3); array elements write their own through the
      // nested calls.
      if (arrayLength == 0 && p.Type != ParamType.Texture)
        for (int i = 0; i < rows * columns; i++)
          w.Write(0.0f);
    }

    // the effect's key in MonoGame's effect cache: distinct for distinct code
    static int hash(byte[] data)
    {
      // Each byte is XORed into h and h is then multiplied, wrapping within the uint, so both the
      // bytes and their order change the result; the unsigned value is then reinterpreted as an
      // int.
      uint h = 2166136261;
      foreach (byte b in data)
        h = (h ^ b) * 16777619;
      return (int)h;
    }
  }
}
