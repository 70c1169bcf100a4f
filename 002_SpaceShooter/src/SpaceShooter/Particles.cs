/*
 * Runs a single shared particle manager. Emitters (ParticleSystem) spawn Particle instances into
 * per-texture batches (TextureItem). Process first advances the emitters and drops finished ones,
 * then ages every batch's particles and drops expired ones. Render turns each visible particle
 * into a camera-facing quad and draws each texture's quads from double-buffered vertex and index
 * buffers, restoring the device states afterwards. Init must run before Render because it loads
 * the effect, and Deinit releases the GPU buffers and clears the static instance.
 */
using System;
using System.Collections.Generic;
using MyFramework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpaceShooter
{
  partial class Particles
  {
    /// <summary>
    /// Set by Init and cleared by Deinit.
    /// </summary>
    public static Particles instance;

    public class Particle
    {
      public Vector3 position = Vector3.Zero;
      public Vector3 velocity = Vector3.Zero;
      public float rotateSpeed;
      public Color startColor = new Color(Color.White, 150);
      public Color endColor = Color.Black;
      public float size = 1.0f;
      /// <summary>
      /// Remaining life in seconds; a negative value means the particle never expires.
      /// </summary>
      public float timeout;
      public float lifetime;
      public float angle;
      public bool cheapView = true;
      public float fadeInLifetime;
      public float fadeInTime;

      public Color getColor()
      {
        // At spawn timeout equals lifetime, so the color is startColor. It then moves toward
        // endColor, e.g. timeout 0.5 of lifetime 2 gives 25% start and 75% end.
        Color color = startColor;
        if (timeout >= 0)
        {
          color = Color.Lerp(endColor, startColor, timeout / lifetime);
        }
        if (fadeInTime > 0)
        {
          // While a fade-in is pending, the color is pulled toward black in proportion to the
          // fade-in time still left.
          color = Color.Lerp(color, Color.Black, fadeInTime / fadeInLifetime);
        }
        return color;
      }

      /// <summary>
      /// Advances rotation, position and fade-in, and returns false once the particle has expired
      /// so its batch removes it. A timeout of exactly 0 expires on the first call.
      /// </summary>
      public bool Process(float time)
      {
        if (rotateSpeed != 0)
        {
          angle += rotateSpeed * time;
        }

        if (velocity != Vector3.Zero)
        {
          position += velocity * time;
        }

        if (fadeInTime > 0)
        {
          fadeInTime -= time;
          if (fadeInTime < 0)
          {
            fadeInTime = 0;
          }
        }

        if (timeout >= 0)
        {
          timeout -= time;
          if (timeout <= 0)
          {
            return false;
          }
        }

        return true;
      }

    }

    /// <summary>
    /// Emitter that, after an optional start delay, spawns a burst of amount particles each time
    /// its frequency timer runs out, until its own lifetime ends.
    /// </summary>
    public class ParticleSystem
    {
      public Vector3 position = Vector3.Zero;
      public Vector2 size = Vector2.One;
      public Color startColor = Color.White;
      public Color endColor = Color.White;
      public string texture = string.Empty;
      public float angle = (float)Math.PI;
      public float rotateSpeed;
      public int amount = 1;
      public float offset;
      public float velocity;
      public float frequency;
      public float particleLifetime;
      public float lifetime;
      public float initialDelay;
      /// <summary>
      /// 999 is a marker meaning the original lifetime has not been captured yet.
      /// </summary>
      private float life = 999;
      private float timeout;

      public bool Process(Particles particles, float time)
      {
        bool result = true;

        // The call that brings the delay down to zero or below still returns without spawning.
        if (initialDelay > 0)
        {
          initialDelay -= time;
          return result;
        }

        // Remembers the starting lifetime so spawned colors can blend by the fraction of life
        // left. With a negative lifetime the ratio is 1, so particles get startColor.
        if (life == 999)
        {
          life = lifetime;
        }

        // A negative lifetime never counts down, so such an emitter is never reported finished. A
        // finishing emitter still spawns on this last call.
        if (lifetime >= 0)
        {
          lifetime -= time;
          if (lifetime < 0)
          {
            lifetime = 0;
            result = false;
          }
        }

        // The timer starts at 0, so the first active call spawns at once. At most one burst fires
        // per call, e.g. frequency 0.1 at 0.016 s per frame bursts about every seventh frame.
        timeout -= time;
        if (timeout < 0)
        {
          timeout += frequency;
          for (int i = 0; i < amount; ++i)
          {
            Particle particle = new Particle();
            particle.position = position + Rand.instance.Vector3(-offset, offset);
            // Later bursts start closer to endColor as the emitter's life runs out.
            particle.startColor = Color.Lerp(endColor, startColor, lifetime / life);
            particle.timeout = particleLifetime;
            particle.lifetime = particleLifetime;
            // The default angle of pi gives each particle a random starting rotation across the
            // full circle.
            particle.angle = Rand.instance.Float(-angle, angle);
            particle.size = Rand.instance.Float(size.X, size.Y);
            particle.velocity = Rand.instance.Vector3(-velocity, velocity);
            particle.rotateSpeed = Rand.instance.Float(-rotateSpeed, rotateSpeed);
            particles.AddParticle(particle, texture);
          }
        }

        return result;
      }
    }

    private List<ParticleSystem> particleSystems = new List<ParticleSystem>(12);
    /// <summary>
    /// Finished emitters are collected here and removed after the loop, because removing from a
    /// list while a foreach walks it throws.
    /// </summary>
    private List<ParticleSystem> systemsToRemove = new List<ParticleSystem>(128);

    public void Init()
    {
      effect = LocalServiceProvider.instance.ContentManager.Load<Effect>("content/shaders/textured");
      instance = this;
    }
    
    /// <summary>
    /// The two buffer pairs are created together, so a non-null first vertex buffer means all four
    /// exist.
    /// </summary>
    public void Deinit()
    {
      effect = null;
      if (vertDecl != null)
      {
        vertDecl.Dispose();
        vertDecl = null;
      }
      foreach (TextureItem item in textureItems)
      {
        if (item.vertexBuffer[0] != null)
        {
          for (int i = 0; i < 2; ++i)
          {
            item.vertexBuffer[i].Dispose();
            item.indexBuffer[i].Dispose();
          }
        }
      }
      textureItems.Clear();

      instance = null;
    }

    /// <summary>
    /// Finds a batch by linear search on the texture name. On first use of a name it creates a
    /// batch and allocates its vertex and index arrays.
    /// </summary>
    public void AddParticle(Particle particle, string texture)
    {
      TextureItem item = null;
      foreach (TextureItem i in textureItems)
      {
        if (i.texture == texture)
        {
          item = i;
          break;
        }
      }

      if (item == null)
      {
        item = new TextureItem(texture);
        item.init();
        textureItems.Add(item);
      }

      item.particles.Add(particle);
    }

    /// <summary>
    /// Removes the particle from the first batch that holds it.
    /// </summary>
    public void RemoveParticle(Particle particle)
    {
      foreach (TextureItem item in textureItems)
      {
        if (item.particles.Remove(particle))
        {
          break;
        }
      }
    }

    public void AddParticleSystem(ParticleSystem particleSystem)
    {
      particleSystems.Add(particleSystem);
    }
    public void RemoveParticleSystem(ParticleSystem particleSystem)
    {
      particleSystems.Remove(particleSystem);
    }

    /// <summary>
    /// Emitters run before particle aging, so particles spawned this call are aged by the same time
    /// step.
    /// </summary>
    public void Process(float time)
    {
      if (particleSystems.Count > 0)
      {
        foreach (ParticleSystem ps in particleSystems)
        {
          if (!ps.Process(this, time))
          {
            systemsToRemove.Add(ps);
          }
        }

        if (systemsToRemove.Count > 0)
        {
          foreach (ParticleSystem ps in systemsToRemove)
          {
            particleSystems.Remove(ps);
          }
          systemsToRemove.Clear();
        }
      }

      foreach (TextureItem item in textureItems)
      {
        item.process(time);
      }
    }

    public void Render(CameraData cameraData)
    {
      // Built on the first Render and reused until Deinit disposes it.
      if (vertDecl == null)
      {
        vertDecl = new VertexDeclaration(VertexPositionColorTexture.VertexDeclaration.GetVertexElements());
      }

      if (textureItems.Count > 0)
      {
        // Culling is turned off so quads show from either side, and depth is read but not written.
        // The previous states are saved and restored after drawing.
        RasterizerState oldCull = Device.instance.GraphicsDevice.RasterizerState;
        Device.instance.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

        DepthStencilState oldZWrite = Device.instance.GraphicsDevice.DepthStencilState;
        Device.instance.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

        BlendState oldBlend = Device.instance.GraphicsDevice.BlendState;
        Device.instance.GraphicsDevice.BlendState = RenderModules.AddBlend;
        

        effect.CurrentTechnique = effect.Techniques["Textured"];

        Matrix world = Matrix.Identity;
        effect.Parameters["xWorld"].SetValue(world);
        effect.Parameters["xView"].SetValue(cameraData.View);
        effect.Parameters["xProjection"].SetValue(cameraData.Projection);

        // The inverse view gives the camera's position and forward axis. Its rotation-only copy
        // turns quads to face the camera.
        Matrix invView = Matrix.Invert(cameraData.View);
        Matrix invView2 = invView;
        invView2.Translation = Vector3.Zero;

        Vector3 camPos = invView.Translation;
        Vector3 camForward = invView.Forward;

        const int vertices = 4;

        Vector3[] positions =
        {
          new Vector3(-0.5f, -0.5f, 0), 
          new Vector3(-0.5f, 0.5f, 0), 
          new Vector3(0.5f, -0.5f, 0), 
          new Vector3(0.5f, 0.5f, 0), 
        };

        Vector2[] unitCorners = 
        {
          new Vector2(0f,0f), 
          new Vector2(0,1f), 
          new Vector2(1f,0f), 
          new Vector2(1f,1f), 
        };

        // Two triangles, (0,1,2) and (1,3,2), cover the unit quad's four corners.
        int[] indices =
        {
          0,1,2,1,3,2
        };

        Viewport viewport = Device.instance.GraphicsDevice.Viewport;
        int width = Device.instance.Width;
        int height = Device.instance.Height;

        Vector3[] p = new Vector3[4];
        Vector3[] screen = new Vector3[4];

        foreach (TextureItem item in textureItems)
        {
          if (item.particles.Count > 0)
          {
            effect.Parameters["xTexture"].SetValue(Textures.instance.getTexture(item.texture));

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
              pass.Apply();

              int primitiveCount = 0;
              int currentVertex = 0;
              int currentIndex = 0;

              foreach (Particle particle in item.particles)
              {
                // Each batch holds 2048 vertices, so this stops after 511 quads (2044 + 4 reaches
                // the limit). Any further particles of that texture are not drawn in this pass.
                if (currentVertex + vertices >= TextureItem.maxVertices)
                {
                  break;
                }

                Vector3 pos = particle.position;
                pos -= camPos;

                // Particles behind the camera plane are skipped, as are those more than 100 units
                // away (10000 is 100 squared).
                float dist = Vector3.Dot(pos, camForward);
                if (dist < 0)
                {
                  continue;
                }

                if (pos.LengthSquared() > 10000)
                {
                  continue;
                }

                Matrix matrix = Matrix.Identity;
                if (particle.angle != 0)
                {
                  matrix = Matrix.CreateRotationZ(particle.angle);
                }

                // The cheap path rotates by the particle angle, cancels the current roll angle and
                // aligns the quad to the camera's orientation. The other path billboards the quad
                // toward the main ship's position with Y as up.
                if (particle.cheapView)
                {
                  matrix *= Matrix.CreateRotationZ(-SpaceShooter.SpaceShipInputModule.CurrentRollAngle);
                  matrix *= invView2;
                  matrix *= Matrix.CreateTranslation(particle.position);
                }
                else
                {
                  matrix *= Matrix.CreateBillboard(particle.position, MainShip.instance.World.Translation, new Vector3(0, 1, 0), null);
                }

                p[0] = Vector3.Transform(positions[0] * particle.size, matrix);
                p[1] = Vector3.Transform(positions[1] * particle.size, matrix);
                p[2] = Vector3.Transform(positions[2] * particle.size, matrix);
                p[3] = Vector3.Transform(positions[3] * particle.size, matrix);

                bool xFit = false;
                bool yFit = false;

                // Each corner is projected to the screen. The quad is kept if any corner has an
                // in-range X or any corner has an in-range Y, and the loop stops early once both
                // are found.
                for (int i = 0; i < 4; ++i)
                {
                  screen[i] = viewport.Project(p[i], cameraData.Projection, cameraData.View, Matrix.Identity);

                  if (screen[i].X >= 0 && screen[i].X < width)
                  {
                    xFit = true;
                    if (yFit)
                    {
                      break;
                    }
                  }

                  if (screen[i].Y >= 0 && screen[i].Y < height)
                  {
                    yFit = true;
                    if (xFit)
                    {
                      break;
                    }
                  }
                }

                if (xFit || yFit)
                {
                  primitiveCount += 2;
                  Color color = particle.getColor();

                  for (int i = 0; i < 6; ++i)
                  { //6 indices used
                    // Indices are offset by the quad's first vertex, e.g. the third quad (first
                    // vertex 8) uses 8,9,10,9,11,10.
                    item.indices[currentIndex] = currentVertex + indices[i];
                    ++currentIndex;
                  }

                  for (int i = 0; i < 4; ++i)
                  {
                    item.vertices[currentVertex].Position = p[i];
                    item.vertices[currentVertex].TextureCoordinate = unitCorners[i];
                    item.vertices[currentVertex++].Color = color;
                  }
                }
              }//particles

              if (primitiveCount > 0)
              {
                // Buffers are created at full batch capacity the first time this texture actually
                // has something to draw.
                if (item.vertexBuffer[0] == null)
                {
                  item.vertexBuffer[0] = new VertexBuffer(Device.instance.GraphicsDevice, vertDecl, item.vertices.Length, BufferUsage.WriteOnly);
                  item.vertexBuffer[1] = new VertexBuffer(Device.instance.GraphicsDevice, vertDecl, item.vertices.Length, BufferUsage.WriteOnly);
                  item.indexBuffer[0] = new IndexBuffer(Device.instance.GraphicsDevice, IndexElementSize.ThirtyTwoBits, item.indices.Length, BufferUsage.WriteOnly);
                  item.indexBuffer[1] = new IndexBuffer(Device.instance.GraphicsDevice, IndexElementSize.ThirtyTwoBits, item.indices.Length, BufferUsage.WriteOnly);
                }

                // The whole arrays are uploaded, including data left from earlier frames, but only
                // primitiveCount triangles are drawn.
                item.vertexBuffer[item.vertexIndex].SetData(item.vertices);
                item.indexBuffer[item.vertexIndex].SetData(item.indices);

                Device.instance.GraphicsDevice.Indices = item.indexBuffer[item.vertexIndex];
                Device.instance.GraphicsDevice.SetVertexBuffer(item.vertexBuffer[item.vertexIndex]);
                Device.instance.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, item.vertices.Length, 0, primitiveCount);

                // Alternates between the two buffer pairs, so each upload goes to a different
                // buffer than the one used by the previous draw.
                ++item.vertexIndex;
                item.vertexIndex %= 2;
              }
            }//pass
          }
        }//item

        Device.instance.GraphicsDevice.RasterizerState = oldCull;
        Device.instance.GraphicsDevice.DepthStencilState = oldZWrite;
        Device.instance.GraphicsDevice.BlendState = oldBlend;
      }
    }

    /// <summary>
    /// Per-texture batch holding its live particles, CPU-side vertex and index arrays sized for
    /// maxParticles quads, and two GPU buffer pairs.
    /// </summary>
    private class TextureItem
    {
      /// <summary>
      /// 512 quads give 2048 vertices (4 each) and 3072 indices (6 each).
      /// </summary>
      public const int maxParticles = 512;
      public const int maxVertices = maxParticles * 4;
      public const int maxIndices = maxParticles * 6;

      public VertexPositionColorTexture[] vertices;
      public int[] indices;
      public int vertexIndex;
      public VertexBuffer[] vertexBuffer = new VertexBuffer[2];
      public IndexBuffer[] indexBuffer = new IndexBuffer[2];
      public List<Particle> particles = new List<Particle>(12);
      private List<Particle> particlesToRemove = new List<Particle>(maxParticles);
      public string texture = string.Empty;

      public TextureItem(string tex)
      {
        texture = tex;
      }

      public void init()
      {
        vertices = new VertexPositionColorTexture[maxVertices];
        indices = new int[maxIndices];
      }

      public void process(float time)
      {
        // Expired particles are removed after the loop, because removing from a list while a
        // foreach walks it throws.
        foreach (Particle p in particles)
        {
          if (!p.Process(time))
          {
            particlesToRemove.Add(p);
          }
        }
        
        if (particlesToRemove.Count > 0)
        {
          foreach (Particle p in particlesToRemove)
          {
            particles.Remove(p);
          }
          particlesToRemove.Clear();
        }
      }
    }
  }

}
