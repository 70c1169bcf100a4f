/*
 * Renders one or more loaded models for its owner object, each wrapped in a ModelContainer that
 * carries per-mesh textures, lighting flags, colors and local matrices. addMesh loads a model and
 * returns the index that every other getter and setter takes. Init writes lighting, fog and
 * per-mesh textures into each mesh's effects through initEffects, for the containers added so far.
 * Render draws the containers without oneBlend and RenderTransparent draws those with it, both
 * through MeshRenderer with the scene camera, the owner's world matrix and this module's shared
 * flags.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace MyFramework
{
  public class MeshesModule : RenderModule
  {
    /// <summary>
    /// Per-model render state; every per-mesh array is indexed by the mesh's position in
    /// model.Meshes and is sized in InitModel.
    /// </summary>
    public class ModelContainer
    {
      public List<Matrix> meshLocals = new List<Matrix>(0);
      public Matrix local = Matrix.Identity;
      public Matrix world = Matrix.Identity;
      public Matrix[] boneTransforms;
      public Matrix[] finalWorldMtxs;
      public Vector3 scale = Vector3.One;
      public Vector3[] boneColors;
      public string[] textures;
      public string[] normalMaps;
      public bool[] lits;
      public bool[] enableZBufferWrites;
      public int boneCount;
      public BoundingSphere boundingSphere = new BoundingSphere();
      public bool specular = true;
      public bool clip = true;
      public bool useBasicEffect = true;
      public Model model;
      public bool directionClipOnly = false;
      public bool oneBlend = false;
      public bool forceTexture = false;
      public bool longProjection = false;

      public virtual void createModel(string name)
      {
        model = Models.instance.getModel(name);
        InitModel();
      }

      private void InitModel()
      {
        textures = new string[model.Meshes.Count];
        lits = new bool[model.Meshes.Count];
        enableZBufferWrites = new bool[model.Meshes.Count];
        finalWorldMtxs = new Matrix[model.Meshes.Count];
        normalMaps = new string[model.Meshes.Count];
        boneColors = new Vector3[model.Meshes.Count];
        int i = 0;
        foreach (ModelMesh mesh in model.Meshes)
        {
          meshLocals.Add(Matrix.Identity);
          lits[i] = true;
          enableZBufferWrites[i] = true;
          boneColors[i] = Vector3.One;
          ++i;
        }
        // The bone array is reused when the bone count matches, since CopyAbsoluteBoneTransformsTo
        // needs an array at least as long as the model's bone list.
        if (boneTransforms == null || boneCount != model.Bones.Count)
        {
          boneTransforms = new Matrix[model.Bones.Count];
          boneCount = model.Bones.Count;
        }

        model.CopyAbsoluteBoneTransformsTo(boneTransforms);
      }

      public void InitFinalWorldMtxs()
      {
        int i = 0;
        foreach (ModelMesh mesh in model.Meshes)
        {
          // Each mesh starts from the absolute transform of its parent bone. The scale is
          // multiplied on the right, so in XNA's row-vector order it is applied after the bone
          // transform and also scales the bone's translation.
          finalWorldMtxs[i] = boneTransforms[mesh.ParentBone.Index];
          if (scale != Vector3.One)
            finalWorldMtxs[i] *= Matrix.CreateScale(scale);

          ++i;
        }
      }

      public void initEffects()
      {
        Vector3 spec = Color.Black.ToVector3();
        Vector3 fogColor = Color.Black.ToVector3();
        float fogEnd = 100;
        InitFinalWorldMtxs();

        int i = 0;
        foreach (ModelMesh mesh in model.Meshes)
        {
          if (useBasicEffect)
          {
            // The foreach casts every effect to BasicEffect, so with useBasicEffect left true, a
            // mesh carrying any other effect type throws InvalidCastException.
            foreach (BasicEffect be in mesh.Effects)
            {
              if (!specular)
                be.SpecularColor = spec;

              if (lits[i])
              {
                be.EnableDefaultLighting();
                // The primary light is stored as a position, so its direction is that position
                // normalized and reversed: a position of (0, 10, 0) gives a direction of (0, -1,
                // 0), shining down toward the origin.
                Vector3 dir = Light.instance.PrimaryPosition;
                dir.Normalize();
									dir *= -1;
                be.DirectionalLight0.Direction = dir;
                be.DirectionalLight0.DiffuseColor = Light.instance.PrimaryColor;
                be.DirectionalLight0.SpecularColor = Light.instance.PrimaryColor;
                be.DirectionalLight1.Direction = Light.instance.SecondaryDirection;
                be.DirectionalLight1.DiffuseColor =
                  Light.instance.SecondaryColor;

                be.PreferPerPixelLighting = true;
              }

              // Fog is set on every BasicEffect, lit or not: black, running from 90 to 100 units.
              be.FogEnabled = true;
              be.FogStart = 90.0f;
              be.FogEnd = fogEnd;
              be.FogColor = fogColor;

              if (textures[i] != null)
              {
                be.Texture = Textures.instance.getTexture(textures[i]);
              }
            }
          }
          else
          {
            // In the custom effect path, the per-mesh color from setDiffuseColor feeds
            // AmbientLightColor with alpha fixed at 1, and every parameter named below must be
            // defined by the mesh's effect.
            Vector4 ambColor = new Vector4(boneColors[i], 1.0f);
            float shin = .2f;
            float specPow = 5f;
            
            foreach (Effect effect in mesh.Effects)
            {
              if (textures[i] != null)
              {
                effect.Parameters["Texture"].SetValue(Textures.instance.getTexture(textures[i]));
              }
              if (normalMaps[i] != null)
              {
                effect.Parameters["NormalMap"].SetValue(Textures.instance.getTexture(normalMaps[i]));
              }

              effect.Parameters["AmbientLightColor"].SetValue(ambColor);
              effect.Parameters["Shininess"].SetValue(shin);
              effect.Parameters["SpecularPower"].SetValue(specPow);
              effect.Parameters["LightPosition"].SetValue(
                Light.instance.PrimaryPosition);
            }
          }

          ++i;
        }
      }
    }

    /// <summary>
    /// An index into this list is the handle returned by addMesh.
    /// </summary>
    private List<ModelContainer> models = new List<ModelContainer>(1);
    private List<int> drawOrder;
    /// <summary>
    /// These fields and drawOrder are shared by all containers and passed unchanged to
    /// MeshRenderer.drawModel.
    /// </summary>
    private bool removeTranslation;
    private bool clearDepthBuffer;
    private bool enableZBufferWrite = true;

    public MeshesModule(ModuleObject obj)
      : base(obj)
    { }

    public List<int> DrawOrder
    {
      set
      {
        drawOrder = value;
      }
    }

    /// <summary>
    /// Recomputes the final mesh matrices at once, because they bake the scale in.
    /// </summary>
    public void setScale(int index, Vector3 s)
    {
      models[index].scale = s;
      models[index].InitFinalWorldMtxs();
    }
    public Vector3 getScale(int index)
    {
      return models[index].scale;
    }

    /// <summary>
    /// Sets the same color on every mesh; the three-argument overload sets a single mesh.
    /// </summary>
    public void setDiffuseColor(int index, Vector3 c)
    {
      for (int i = 0; i < models[index].boneColors.Length; ++i)
      {
        models[index].boneColors[i] = c;
      }
    }

    public void setDiffuseColor(int index, int m, Vector3 c)
    {
      models[index].boneColors[m] = c;
    }

    public void setUseBasicEffect(int index, bool b)
    {
      models[index].useBasicEffect = b;
    }
    public void setSpecular(int index, bool spec)
    {
      models[index].specular = spec;
    }

    public void setClip(int index, bool clip)
    {
      models[index].clip = clip;
    }

    public void setDirectionClipOnly(int index, bool clip)
    {
      models[index].directionClipOnly = clip;
    }
    public void setOneBlend(int index, bool oneBlend)
    {
      models[index].oneBlend = oneBlend;
    }
    public void setForceTexture(int index, bool force)
    {
      models[index].forceTexture = force;
    }
    public void useLongProjection(int index, bool use)
    {
      models[index].longProjection = use;
    }

    public void setLit(int index, bool lit)
    {
      for (int i = 0; i < models[index].lits.Length; ++i)
      {
        models[index].lits[i] = lit;
      }
    }

    public void setWorldMatrix(int index, Matrix mtx)
    {
      models[index].world = mtx;
    }

    public Matrix getWorldMatrix(int index)
    {
      return models[index].world;
    }

    public void setLocalMatrix(int index, Matrix mtx)
    {
      models[index].local = mtx;
    }

    public ModelContainer getModelContainer(int index)
    {
      return models[index];
    }

    public Matrix getLocalMatrix(int index)
    {
      return models[index].local;
    }

    public Model getModel(int index)
    {
      return models[index].model;
    }

    /// <summary>
    /// Returns the index of the first mesh with the given name and writes into translation the
    /// local translation of its parent bone's parent; on no match it returns -1 and leaves
    /// translation as it was.
    /// </summary>
    public int getMesh(int index, string name, ref Vector3 translation)
    {
      int i = 0;
      foreach (ModelMesh mesh in models[index].model.Meshes)
      {
        if (mesh.Name == name)
        {
          translation = mesh.ParentBone.Parent.Transform.Translation;
          return i;
        }
        ++i;
      }
      return -1;
    }

    public void setMeshLocalMatrix(int model, int mesh, Matrix mtx)
    {
      models[model].meshLocals[mesh] = mtx;
    }

    public Matrix getMeshLocalMatrix(int model, int mesh)
    {
      return models[model].meshLocals[mesh];
    }

    public void setTexture(int model, int mesh, string name)
    {
      models[model].textures[mesh] = name;
    }
    public void setNormalMap(int model, int mesh, string name)
    {
      models[model].normalMaps[mesh] = name;
    }

    public void setLit(int model, int mesh, bool lit)
    {
      models[model].lits[mesh] = lit;
    }

    public void setEnableZBufferWrite(int model, int mesh, bool b)
    {
      models[model].enableZBufferWrites[mesh] = b;
    }

    public bool RemoveTranslation
    {
      set
      {
        removeTranslation = value;
      }
    }

    public bool EnableZBufferWrite
    {
      set
      {
        enableZBufferWrite = value;
      }
    }

    public bool ClearDepthBuffer
    {
      set
      {
        clearDepthBuffer = value;
      }
    }

    /// <summary>
    /// Containers added after Init are not given initEffects by it.
    /// </summary>
    public virtual int addMesh(string name)
    {
      ModelContainer container = new ModelContainer();
      container.createModel(name);
      models.Add(container);
      return models.Count - 1;
    }

    public int GetMeshCount(int model)
    {
      return models[model].model.Meshes.Count;
    }

    public override void Init()
    {
      base.Init();
      foreach (ModelContainer container in models)
      {
        container.initEffects();
      }
    }

    public override void RenderTransparent(GraphicsDevice device)
    {
      if (models.Count > 0)
      {
        foreach (ModelContainer container in models)
        {
          // Only oneBlend containers are drawn here, the complement of Render, so each container
          // is drawn in exactly one of the two passes.
          if (container.oneBlend)
            MeshRenderer.drawModel(device, container, scene.CameraData, owner.World, removeTranslation, enableZBufferWrite, drawOrder);
        }
      }
    }

    public override void Render(GraphicsDevice device)
    {
      foreach (ModelContainer container in models)
      {
        if (!container.oneBlend)
          MeshRenderer.drawModel(device, container, scene.CameraData, owner.World, removeTranslation, enableZBufferWrite, drawOrder);
      }
      // Clearing depth after this module's opaque draws means later geometry is not hidden by
      // these models' depth.
      if (clearDepthBuffer)
      {
        device.Clear(ClearOptions.DepthBuffer,
              Color.Black, 1.0f, 0);
      }
    }
  }
}
