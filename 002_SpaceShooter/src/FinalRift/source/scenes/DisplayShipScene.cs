/*
 * Shows one ship model turning above a ring panel, drawn over the details box it inherits.
 * Subclasses pick the mesh, scale and offset through the three virtual getters, which Init and
 * Render read. Process waits briefly, then spins the Y angle and runs alternating eased swings of
 * the X angle; Render draws the model with the camera built in the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyFramework;
using static MyFramework.Gui;
using static MyFramework.MeshesModule;

namespace SpaceShooter
{
  internal class DisplayShipScene : GenericDetailsScene
  {
    protected bool useBasicEffect = true;
    /// <summary>
    /// Y starts at pi, so the model begins half a turn round; X holds the eased swing angle.
    /// </summary>
    private Vector2 angle = new Vector2(0f, MathHelper.PiOver2*2f);
    private float initialTimeout = 0.5f;
    private float blendTimeout = 0f;
    private float rotateTimeout = 2f;
    private float currentAngle = 0f;
    private bool direction = false;
    private ModelContainer shipObj = null;
    protected bool centreBackground = false;
    
    public DisplayShipScene(string str)
      : base(str)
    {
      float aspectRatio = Device.instance.AspectRatio;

      cameraData.World = Matrix.CreateTranslation(0f, 0.750f, 0f);
      cameraData.View = Matrix.CreateLookAt(new Vector3(0f, 0.750f, 0f), new Vector3(0f, 0f, -2f), Vector3.Up);
      cameraData.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), aspectRatio, 0.5f, 10f);
    }
    
    protected virtual string      GetMesh() { return string.Empty; }
    protected virtual float       GetScale() { return 1f; }
    protected virtual Vector3     GetOffset() { return Vector3.Zero; }

    public override void Init(GraphicsDevice device)
    {
      base.Init(device);

      Panel p = new Panel();

      p.active = true;
      p.size = Device.instance.GetSquareSize(0.3f);
      p.position = new Vector2(0.50f, 0.35f);

      // Moves the ring left by half its width when set.
      if (centreBackground)
        p.position.X -= (p.size.X * 0.5f);
      
      p.texture = "ui/ring01";
      p.color = PersistentData.instance.UIColor;
      gui.AddPanel(p);

      shipObj = new ModelContainer();
      shipObj.createModel(GetMesh());
      shipObj.boneColors[0] = Color.White.ToVector3();
      shipObj.scale = Vector3.One * GetScale(); ;
      shipObj.clip = false;
      shipObj.useBasicEffect = useBasicEffect;
      shipObj.initEffects();
    }

    public override void Deinit()
    {
      base.Deinit();
      shipObj = null;
    }

    public override void Process(float time)
    {
      base.Process(time);
      
      if (initialTimeout > 0f)
      {
        initialTimeout -= time;
        return;
      }

      // The spin runs through both phases below: a 2 s rest counted by rotateTimeout, then a 2 s
      // blend.
      angle.Y += time;
      
      if (blendTimeout > 0f)
      {
        blendTimeout -= time;

        if (blendTimeout < 0f)
          blendTimeout = 0f;

        // Eased progress: v runs 0 to 1 as blendTimeout falls from 2 to 0, and (sin(v*pi - pi/2) +
        // 1) / 2 smooths it, e.g. 0 -> 0, 0.5 -> 0.5, 1 -> 1, so the quarter-turn swing starts and
        // ends slowly.
        float v = 1f - (blendTimeout / 2f);

        v = ((float)Math.Sin(v * MathHelper.Pi - MathHelper.PiOver2) + 1f);
        v *= 0.5f;

        if (direction)
          angle.X = (currentAngle + ((float)Math.PI / 2f) * v);
        else
          angle.X = (currentAngle - ((float)Math.PI / 2f) * v);
      }
      else
      {
        rotateTimeout -= time;

        if (rotateTimeout < 0f)
        {
          // Adding 2 keeps any overshoot; the next swing starts from the angle reached and turns
          // the other way.
          rotateTimeout += 2f;
          blendTimeout = 2f;
          currentAngle = angle.X;
          direction = !direction;
        }
      }
    }

    public override void Render(GraphicsDevice device)
    {
      base.Render(device);


      device.DepthStencilState = DepthStencilState.Default;
      Matrix m = Matrix.CreateRotationY(-0.11f);

      m *= Matrix.CreateRotationY(angle.Y);
      m *= Matrix.CreateTranslation(GetOffset());

      // Clearing only depth lets the model draw over whatever the base scene rendered without
      // being hidden by its depth values.
      device.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
      MeshRenderer.drawModel(device, shipObj, cameraData, m, false, true, null);

      m = Matrix.CreateScale(1.0f, 0.01f, 1.0f);
      m *= Matrix.CreateRotationY(-0.11f);
      m *= Matrix.CreateRotationY(angle.Y);
      m *= Matrix.CreateTranslation(GetOffset() + new Vector3(0f, -0.2f, 0f));
    }
  }
}
