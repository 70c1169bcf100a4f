/*
 * Runs a weapon's firing cycle each frame. First it counts down any recharge, then the shot
 * cooldown, then checks the clip. If the subclass's isShooting agrees and any random delay has run
 * out, it fires through the Weapon and finally lets the Weapon update itself. Subclasses supply
 * the decision and the aim point: an automatic gunner checks range and firing arc and adds a
 * random miss, a player gun aims straight ahead, and an auto-aim variant points at the first
 * gathered target. A Weapon must be assigned before Process runs, because its Template is read
 * there.
 */
using System;
using Microsoft.Xna.Framework;
using MyFramework;

namespace SpaceShooter
{
  class WeaponModule : ProcessModule
  {
    protected Vector3 offset = Vector3.Zero;
    protected Weapon weapon;
    private Vector2 angle = Vector2.Zero;
    private Vector2 randomDelay = Vector2.Zero;
    private float delay;

    private float rechargeTime;
    private float shotTime;
    private int shots;

    public WeaponModule(ModuleObject obj) : base(obj)
    {
    }

    /// <summary>
    /// Sets a random timeout before the weapon will fire
    /// </summary>
    public Vector2 RandomDelay
    {
      set
      {
        randomDelay = value;
        setDelay();
      }
    }


    protected virtual Vector3 TargetPosition
    {
      get
      {
        return Vector3.Zero;
      }
    }

    protected virtual int TargetId
    {
      get
      {
        return -1;
      }
    }

    /// <summary>
    /// A zero RandomDelay leaves delay untouched, so no wait is added.
    /// </summary>
    private void setDelay()
    {
      if (randomDelay != Vector2.Zero)
      {
        delay = Rand.instance.Float(randomDelay.X, randomDelay.Y);
      }
    }

    protected virtual void resetAim()
    {
      setDelay();
    }

    protected virtual void resetWeapon()
    {
      // Starts a reload and refills the clip with the template's maxShots.
      rechargeTime = weapon.Template.rechargeTimeout;
      shotTime = weapon.Template.shotTimeout;
      shots = weapon.Template.maxShots;
    }

    public Weapon Weapon
    {
      set
      {
        weapon = value;
      }
    }

    public Vector3 Offset
    {
      set
      {
        offset = value;
      }
    }

    public Vector2 Angle
    {
      set
      {
        angle = value;
      }
    }

    /// <summary>
    /// Returns true while recharge time remains after this step. The frame on which it runs out
    /// goes on to the rest of Process.
    /// </summary>
    private bool timeClipReload(float time)
    {
      if (rechargeTime > 0)
      {
        rechargeTime -= time;
        if (rechargeTime > 0)
        {
          return true;
        }
      }
      return false;
    }

    public override void Process(float time)
    {
      base.Process(time);

      // Returning early here, or on the clip reset and delay wait below, also skips weapon.Process
      // for that frame.
      if (timeClipReload(time))
      {
        return;
      }

      // When the cooldown ends, the aim is rerolled and a new random delay is drawn.
      if (shotTime > 0)
      {
        shotTime -= time;
        if (shotTime <= 0)
        {
          resetAim();
        }
      }

      Vector3 targetPos = TargetPosition;

      if (shotTime <= 0)
      {
        // Only clips with maxShots above 0 are limited. shots starts at 0, so such a weapon
        // reloads before its first shot. With maxShots 0, shots simply keeps going down and never
        // triggers a reload.
        if (weapon.Template.maxShots > 0 && shots <= 0)
        {
          resetWeapon();
          return;
        }

        if (isShooting())
        {
          // The delay counts down only while the subclass wants to shoot, and it is redrawn only
          // when the next cooldown ends.
          if (delay > 0)
          {
            delay -= time;

            if (delay > 0)
            {
              return;
            }
          }

          shots--;
          fireWeapon(targetPos, TargetId);

          // The cooldown can run out and a new shot fire on the same frame.
          shotTime = weapon.Template.shotTimeout;
        }
      }

      weapon.Process(owner, offset, targetPos, time);
    }

    protected virtual void fireWeapon(Vector3 targetPos, int targetId)
    {
      weapon.Fire(owner, offset, targetPos, targetId);
    }

    protected virtual bool isShooting()
    {
      return false;
    }
  }

  class AutoFireWeaponModule :WeaponModule
  {
    private float firingAngle = 0.95f;
    private Vector2 ranges = Vector2.Zero;
    private float randomMiss = 0.3f;

    private Vector3 targetPos = Vector3.Zero;
    private int targetID = -1;
    private Vector3 facing = new Vector3(0, 0, -1);
    private Vector3 randomPos = Vector3.Zero;

    public AutoFireWeaponModule(ModuleObject obj)
      : base(obj)
    {
      resetAim();
    }

    public Vector2 Ranges
    {
      get
      {
        return ranges;
      }
      set
      {
        ranges = value;
      }
    }

    public Vector3 TargetPos
    {
      set
      {
        targetPos = value;
      }
    }

    public int Target  { set { 
      targetID = value;
    } }
    public float FiringAngle { set { firingAngle = value; } }
    
    public float RandomMiss { set { randomMiss = value; } }
    public Vector3 Facing { set { facing = value; } }

    /// <summary>
    /// Rotates the facing vector by the owner's orientation, with translation removed, and compares
    /// its dot product with the normalized ray against firingAngle. The default 0.95 allows about
    /// 18 degrees off axis.
    /// </summary>
    public bool InFiringArc(Vector3 ray)
    {
      ray.Normalize();
      Matrix matrix = owner.World;
      matrix.Translation = Vector3.Zero;

      Vector3 vector = Vector3.Transform(facing, matrix);
      float intersection = Vector3.Dot(ray, vector);
      if (intersection >= firingAngle)
      {
        return true;
      }

      return false;
    }

    protected override void resetAim()
    {
      base.resetAim();

      if (randomMiss != 0)
      {
        // Rerolls the miss offset from Rand between randomMiss*0.25 and randomMiss, then gives
        // each axis a random sign.
        randomPos = Rand.instance.Vector3(randomMiss * 0.25f, randomMiss);
        if (Rand.instance.Float() < 0.5f)
        {
          randomPos.X *= -1;
        }
        if (Rand.instance.Float() < 0.5f)
        {
          randomPos.Y *= -1;
        }
        if (Rand.instance.Float() < 0.5f)
        {
          randomPos.Z *= -1;
        }
      }
    }

    public void StopFiring()
    {
      weapon.StopFiring();
    }
    
    /// <summary>
    /// Fires only while active and while the target object is found by id. Its distance from the
    /// gun's world position must lie within Ranges (X minimum, Y maximum) and it must be inside the
    /// firing arc.
    /// </summary>
    protected override bool isShooting()
    {
      if (active)
      {
        ModuleObject enemy = ModuleObject.GetObject(targetID);
        if (enemy != null)
        {
          Vector3 gunMatrix = Vector3.Transform(offset, owner.World);
          Vector3 enemyPosition = enemy.World.Translation;

          enemyPosition -= gunMatrix;

          float distance = enemyPosition.Length();
          if (distance >= ranges.X && distance <= ranges.Y)
          {
            if (InFiringArc(enemyPosition))
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    protected override Vector3 TargetPosition
    {
      get
      {
        // Aims at the externally set target position plus the current miss offset. The range and
        // arc check above uses the enemy's actual position instead.
        return targetPos + randomPos;
      }
    }

    protected override int TargetId
    {
      get
      {
        return targetID;
      }
    }
  }

  class UserInputWeaponModule : WeaponModule
  {

    public UserInputWeaponModule(MyFramework.ModuleObject obj)
      : base(obj)
    {
    }

    protected override bool isShooting()
    {
      // Player fire is allowed only with no map or docked scene open, no in-game menu, main ship
      // thrust at most 1, and the shoot control held.
      return (MapScene.activeMapScene == null && DockedScene.instance == null && 
        !SpaceShooter.InGameMenu.InGameMenuActive &&
        MainShip.instance.ThrustModule.Thrust <= 1.0f &&
        Controls.instance.Shooting());
    }

    protected override Vector3 TargetPosition
    {
      get
      {
        // A point 1000 units along the owner's local -Z axis, moved into world space, so the shot
        // goes straight ahead.
        Vector3 pos = Vector3.Zero;
        pos.Z -= 1000;

        pos = Vector3.Transform(pos, owner.World);
        return pos;
      }
    }
  }

  class AutoAimUserInputWeaponModule : UserInputWeaponModule
  {
    public AutoAimUserInputWeaponModule(MyFramework.ModuleObject obj)
      : base(obj)
    {

    }

    protected override void resetAim()
    {
      base.resetAim();
      // A small new aim jitter is drawn each time the cooldown ends.
      randomOffset = Rand.instance.Vector3(-0.1f, 0.1f);
    }

    private Vector3 randomOffset = Vector3.Zero;

    protected override Vector3 TargetPosition
    {
      get
      {
        // Aims at the first gathered target plus jitter, placed 1000 units from the owner's
        // position in that direction. Without a target it falls back to straight ahead.
        if (MainShip.instance.GatherTargetsModule != null)
        {
          GatherTargetsModule.Item item = MainShip.instance.GatherTargetsModule.getFirstItem();
          if (item != null)
          {
            Vector3 direction, position;
            position = owner.World.Translation;
            direction = item.pos + randomOffset;
            direction -= position;
            direction.Normalize();
            direction *= 1000;

            direction += owner.World.Translation;

            return direction;
          }
        }

        return base.TargetPosition;
      }
    }

  }
}
