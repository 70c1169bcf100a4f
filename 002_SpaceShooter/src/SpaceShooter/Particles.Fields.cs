/*
 * Per-texture particle batches, the textured shader and the lazily created vertex declaration used
 * by the particle renderer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
  partial class Particles
  {
    private string currentTexture = string.Empty;
    private List<TextureItem> textureItems = new List<TextureItem>(12);
    private VertexDeclaration vertDecl;

    private Effect effect;
  }

}
