// The placeholder meshes: position, normal, texture coordinate per vertex; triangles wound clockwise seen
// from outside (the front faces of XNA and MonoGame).
using System;
using System.Collections.Generic;

namespace ContentBuilder
{
  static class Meshes
  {
    /// <summary>
    /// Each vertex takes eight floats in this order: position x y z, normal x y z, then the two
    /// texture coordinates.
    /// </summary>
    public const int FloatsPerVertex = 8;

    static void vertex(List<float> v, float x, float y, float z, float nx, float ny, float nz, float u, float t)
    {
      v.AddRange(new[] { x, y, z, nx, ny, nz, u, t });
    }

    // adds triangle a b c, wound clockwise seen from the side the normal points to
    static void triangle(List<float> v, List<ushort> indices, int a, int b, int c)
    {
      // Gathers the three corner positions, so corner k's x, y and z land at p[3k] to p[3k+2].
      float[] p = new float[9];
      int[] corners = { a, b, c };
      for (int k = 0; k < 3; k++)
        for (int j = 0; j < 3; j++)
          p[k * 3 + j] = v[corners[k] * FloatsPerVertex + j];
      float ux = p[3] - p[0], uy = p[4] - p[1], uz = p[5] - p[2];
      float wx = p[6] - p[0], wy = p[7] - p[1], wz = p[8] - p[2];
      // The cross product of (b - a) and (c - a) points to the side from which a b c runs
      // counterclockwise.
      float cx = uy * wz - uz * wy, cy = uz * wx - ux * wz, cz = ux * wy - uy * wx;
      int n = a * FloatsPerVertex + 3;
      // Only corner a's normal is tested. A positive dot product means the given order is
      // counterclockwise from outside, so b and c are swapped below to make it clockwise.
      float facing = cx * v[n] + cy * v[n + 1] + cz * v[n + 2];
      if (facing > 0)
        indices.AddRange(new[] { (ushort)a, (ushort)c, (ushort)b });
      else
        indices.AddRange(new[] { (ushort)a, (ushort)b, (ushort)c });
    }

    // a cube of side one about the origin
    public static void Box(List<float> v, List<ushort> indices)
    {
      // Each triple lists the face's normal axis first, then the two axes that span the face.
      int[][] axes = { new[] { 0, 1, 2 }, new[] { 1, 2, 0 }, new[] { 2, 0, 1 } };
      foreach (int[] axis in axes)
      {
        foreach (float side in new[] { -0.5f, 0.5f })
        {
          // Each face gets four vertices of its own rather than sharing corners, so every face
          // keeps a flat normal. The box adds 24 vertices and 36 indices.
          int first = v.Count / FloatsPerVertex;
          for (int corner = 0; corner < 4; corner++)
          {
            float[] p = new float[3];
            float[] n = new float[3];
            p[axis[0]] = side;
            // side is ±0.5, so this gives a unit normal of ±1.
            n[axis[0]] = side * 2;
            p[axis[1]] = (corner & 1) == 0 ? -0.5f : 0.5f;
            p[axis[2]] = (corner & 2) == 0 ? -0.5f : 0.5f;
            vertex(v, p[0], p[1], p[2], n[0], n[1], n[2], corner & 1, corner >> 1);
          }
          triangle(v, indices, first, first + 1, first + 2);
          // The two triangles split the quad along the diagonal from corner 1 to corner 2.
          triangle(v, indices, first + 1, first + 3, first + 2);
        }
      }
    }

    // a sphere of radius one, 16 slices by 8 stacks
    public static void Sphere(List<float> v, List<ushort> indices)
    {
      const int slices = 16, stacks = 8;
      // The grid is (8+1) × (16+1) = 153 vertices. Column j = 16 repeats j = 0 so that u can reach
      // 1 at the seam.
      for (int i = 0; i <= stacks; i++)
      {
        double lat = Math.PI * i / stacks;
        for (int j = 0; j <= slices; j++)
        {
          double lon = 2 * Math.PI * j / slices;
          float x = (float)(Math.Sin(lat) * Math.Cos(lon)), y = (float)Math.Cos(lat), z = (float)(Math.Sin(lat) * Math.Sin(lon));
          // On a unit sphere the position is already the unit normal.
          vertex(v, x, y, z, x, y, z, (float)j / slices, (float)i / stacks);
        }
      }
      for (int i = 0; i < stacks; i++)
      {
        for (int j = 0; j < slices; j++)
        {
          // Indices count from zero, so this expects v to be empty on entry.
          int a = i * (slices + 1) + j, b = a + 1, c = a + slices + 1, d = c + 1;
          // Row 0 sits at the top pole, where a and b coincide. The triangle a b c would have no
          // area there, so it is skipped.
          if (i > 0)
            triangle(v, indices, a, b, c);
          // At the last stack, c and d both lie on the bottom pole, so the triangle b d c is
          // skipped.
          if (i < stacks - 1)
            triangle(v, indices, b, d, c);
        }
      }
    }
  }
}
