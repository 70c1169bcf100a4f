/*
 * Builds a B-spline polyline from control points with bspline, then places an object along it by
 * distance with getPosition. bspline evaluates the curve at evenly spaced parameters over clamped
 * integer knots and appends the points to Output. getPosition walks those points, finds the
 * segment holding the requested distance and blends the look-at frames at its two ends. Output is
 * never cleared here, so a second bspline call appends after the first curve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MyFramework
{
  public class Spline
  {
    private List<Vector3> output = new List<Vector3>(32);

    public Spline()
    {
    }

    public List<Vector3> Output
    {
      get
      {
        return output;
      }
    }

    /// <summary>
    /// t is the order, degree plus one, used by the blend recursion.
    /// </summary>
    public void bspline(int t, ArrayList control, int num_output)
    {
      int n = control.Count - 1;
      /*  calculate the knots  */
      ArrayList u = new ArrayList(n + t + 1);
      // For 4 control points (n = 3) and t = 3 the knots are 0, 0, 0, 1, 2, 2, 2, so the parameter
      // runs from 0 to n - t + 2 = 2.
      compute_intervals(u, n, t);

      /*  calculate control points  */
      float increment = (n - t + 2) / (float)(num_output - 1);
      float interval = 0;
      for (int i = 0; i < num_output - 1; i++)
      {
        Vector3 result = compute_point(u, n, t, interval, control);
        output.Add(result);
        interval += increment;
      }
      // The final point is copied from the last control point because at the top parameter value
      // the order-1 test v < k1u fails for every k, which would make every blend zero.
      output.Add((Vector3)control[n]);
    }

    /// <summary>
    /// Returns a vector perpendicular to the segment that lies in the vertical plane containing it,
    /// used as the up vector for CreateLookAt.
    /// </summary>
    private Vector3 up(Vector3 pos1, Vector3 pos2)
    {
      Vector3 v1 = pos1;
      v1 -= pos2;
      v1.Normalize();
      Vector3 cross = Vector3.Cross(v1, Vector3.Up);
      Vector3 result = Vector3.Cross(cross, v1);
      
      return result;
    }

    public bool getPosition(float distance, ref Matrix world)
    {
      // Returns true only when distance is past the end of the polyline. False means either that
      // world was set, or that distance was zero and world was left unchanged.
      float subtotal = 0f;

      //Check if there is any distance

      if (distance == 0f)
      {
        return false;
      }

      /*    Loop through each spline piece                                    */
      for (int i = 0; i < output.Count - 1; ++i)
      {
        /*    Get the next piece                                                */

        Vector3 pos1 = output[i];
        Vector3 pos2 = output[i + 1];

        /*    Calculate the distance between the points                         */

        Vector3 relVect = pos2;
        relVect -= pos1;
        float tempDist = relVect.Length();

        /*    Check if the distance along the spline is found in this piece     */

        if (subtotal + tempDist >= distance)
        {
          Vector3 pos3 = Vector3.Zero;
          Matrix wldMtx1 = Matrix.Identity;
          Matrix wldMtx2 = Matrix.Identity;
          if (i < output.Count - 2)
          {
            /*    We know the orientation of both ends, so calculate it           */
            pos3 = output[i + 2];
            // Inverting a look-at view matrix gives a world matrix positioned at the first point
            // and facing the second.
            wldMtx1 = Matrix.Invert(Matrix.CreateLookAt(pos1, pos2,
              up(pos1, pos2)));
            wldMtx2 = Matrix.Invert(Matrix.CreateLookAt(pos2, pos3,
              up(pos2, pos3)));
          }
          else
          {
            wldMtx1 = Matrix.Invert(Matrix.CreateLookAt(pos1, pos2,
              up(pos1, pos2)));
            // On the last segment there is no following point, so the end frame reuses the start
            // orientation moved to pos2.
            wldMtx2 = wldMtx1;
            wldMtx2.Translation = pos2;
          }

          /*    Finalize the distance                                           */

          distance -= subtotal;
          distance /= tempDist;

          /*    Split the two locations                                         */

          Vector3 scale1 = Vector3.Zero;
          Quaternion rot1 = Quaternion.Identity;
          Vector3 tran1 = Vector3.Zero;
          wldMtx1.Decompose(out scale1, out rot1, out tran1);

          Vector3 scale2 = Vector3.Zero;
          Quaternion rot2 = Quaternion.Identity;
          Vector3 tran2 = Vector3.Zero;
          wldMtx2.Decompose(out scale2, out rot2, out tran2);

          Quaternion quatRes = Quaternion.Slerp(rot1, rot2, distance);
          world = Matrix.CreateFromQuaternion(quatRes);
          world.Translation = Vector3.Lerp(wldMtx1.Translation, wldMtx2.Translation,
            distance);

          return false;
        }
        subtotal += tempDist;
      }

      /*    Hit the end of the spline                                         */
      return true;
    }

    private Vector3 compute_point(ArrayList u, int n, int t, float v, ArrayList control)
    {
      /*  vector of the control points to fit into the matrix */
      Vector3 result = new Vector3(0f, 0f, 0f);

      /*  calculate blending functions  */
      for (int k = 0; k <= n; k++)
      {
        Vector3 ctr = (Vector3)control[k];
        float b = blend(k, t, u, v);
        result.X = result.X + ctr.X * b;
        result.Y = result.Y + ctr.Y * b;
        result.Z = result.Z + ctr.Z * b;
      }

      return result;
    }

    private float blend(int k, int t, ArrayList u, float v)
    {
      float b;

      // Knots are stored boxed as int, so they must be unboxed as int, not float.
      int ku = (int)u[k];
      int ktu = (int)u[k + t];
      int k1u = (int)u[k + 1];
      int ktu1 = (int)u[k + t - 1];

      if (t == 1)
      {
        if ((ku <= v) && (v < k1u))
          b = 1;
        else
          b = 0;
      }
      else
      {
        if (ktu1 == ku && ktu == k1u)
        {                    // Potential divide by zero
          b = 0;
        }
        else if (ktu1 == ku)
        {                  // Potential divide by zero
          b = (ktu - v) / (ktu - k1u) * blend(k + 1, t - 1, u, v);
        }
        else if (ktu == k1u)
        {
          b = (v - ku) / (ktu1 - ku) * blend(k, t - 1, u, v);
        }
        else
        {
          b = (v - ku) / (ktu1 - ku) * blend(k, t - 1, u, v)
            + (ktu - v) / (ktu - k1u) * blend(k + 1, t - 1, u, v);
        }
      }
      return b;
    }

    private void compute_intervals(ArrayList u, int n, int t)
    {
      for (int i = 0; i <= n + t; ++i)
      {
        if (i < t)
        {
          u.Add(0);
        }
        else if ((t <= i) && (i <= n))
        {
          u.Add(i - t + 1);
        }
        else if (i > n)
        {
          u.Add(n - t + 2);
        }
      }
    }
  }
}
