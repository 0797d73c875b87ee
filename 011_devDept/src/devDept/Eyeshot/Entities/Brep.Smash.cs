using System;
using System.Collections.Generic;
using devDept.Geometry;
using System.Drawing;

namespace devDept.Eyeshot.Entities {

  /// <summary>Boundary representation </summary>
  /// <remarks>
  /// <para><a href="http://en.wikipedia.org/wiki/Boundary_representation">Boundary representation (Wikipedia)</a>.</para>
  /// <para>A <see cref="Brep">Brep</see> entity representing a block is shown.</para>
  /// <para><img src="..\..\images\Brep_Block.jpg"/></para>
  /// </remarks>
  /// <example>
  /// <para>Example - how to add a Block </para>
  /// <para>With <a href="http://msdn.microsoft.com/en-us/library/bb383977.aspx">Named and Optional Arguments</a>.</para>
  /// <code language="cs" source="..\..\Examples\CS_Examples_WPF_NET452\Example_Brep.cs" region="Block1" /> 
  /// <code language="vb" source="..\..\Examples\VB_Examples_WPF_NET452\Example_Brep.vb" region="Block1" /> 
  /// <para>Without Named and Optional Arguments</para>
  /// <code language="cs" source="..\..\Examples\CS_Examples_WPF_NET452\Example_Brep.cs" region="Block2" /> 
  /// <code language="vb" source="..\..\Examples\VB_Examples_WPF_NET452\Example_Brep.vb" region="Block2" /> 
  /// </example>
  public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable {

    /// <summary>
    /// Essentially does the same that Brep.Explode() does but it constructs a set of Regions and shows them on the specified document.
    /// </summary>
    /// <param name="ws">Eyeshot workspace.</param>
    /// <param name="layerIndex">Layer on which the entities should be placed.</param>
    public void Smash(IWorkspace ws, int layerIndex)
    {
      Smash(ws.Document, layerIndex);
    }

    /// <summary>
    /// Essentially does the same that Brep.Explode() does but it constructs a set of Regions and shows them on the specified document.
    /// </summary>
    /// <param name="document">Eyeshot document.</param>
    /// <param name="layerIndex">Layer on which the entities should be placed.</param>
    public void Smash(Document document, int layerIndex)
    {
      Smash(document, document.Layers[layerIndex].Name);
    }

    /// <summary>
    /// Essentially does the same that Brep.Explode() does but it constructs a set of Regions and shows them on the specified document.
    /// </summary>
    /// <param name="ws">Eyeshot workspace.</param>
    /// <param name="layerName">Layer on which the entities should be placed.</param>
    public void Smash(IWorkspace ws, string layerName = "default")
    {
      Smash(ws.Document, layerName);
    }

    /// <summary>
    /// Essentially does the same that Brep.Explode() does but it constructs a set of Regions and shows them on the specified document.
    /// </summary>
    /// <param name="document">Eyeshot document.</param>
    /// <param name="layerName">Layer on which the entities should be placed.</param>
    public void Smash(Document document, string layerName = "default")
    {
      // The Brep is rebuilt first so that every face's Parametric data is current before it is
      // read.
      Rebuild(0.0, true);

      Region face;
      double offset = 0;

      Point3D boxmin, boxmax;
      GetBoundingBox(out boxmin, out boxmax, true);
      Size3D lay = new Size3D(boxmin, boxmax);
      // The bounding-box diagonal is used as a gap. The flat layout then starts clear of the solid
      // along X.
      var delta = lay.Diagonal;

      for (int k = 0; k < Faces.Length; k++)
      {
        Face actualFace = Faces[k];
        for (int i = 0; i < actualFace.Parametric.Length; i++)
        {
          // Each parametric patch is laid out separately. A face with several patches gets several
          // regions carrying the same face number.
          Surface.Reparametrize(actualFace.Parametric[i], out _, out _, out var s);
          face = (Region)s.Trimming.Clone();
          face.Regen(0.1);

          // Each region is moved so its box minimum sits at the origin. It is then placed at the
          // running X offset, so no two regions overlap.
          Vector3D al = face.BoxMin.AsVector;
          face.Translate(-1.0 * al);

          face.Translate(offset + delta, 0, 0);

          // Orientation is shown by colour: OrangeRed when Sense is true, LimeGreen otherwise. The
          // fill uses alpha 150 so the loops drawn on top stay visible.
          document.Entities.Add(face, layerName, Color.FromArgb(150, actualFace.Sense ? Color.OrangeRed : Color.LimeGreen));

          // Label heights scale with the smaller box side: one tenth for face numbers, one
          // twentieth for edge numbers.
          double s1 = Math.Min(face.BoxSize.X, face.BoxSize.Y);
          Text t1 = new Text(Plane.XY, Point3D.MidPoint(face.BoxMax, face.BoxMin), k.ToString(), s1 / 10, Text.alignmentType.MiddleCenter);
          // The label is lifted slightly in Z so it is drawn above the filled region.
          t1.Translate(0, 0, 0.01);
          document.Entities.Add(t1, layerName, actualFace.Sense ? Color.OrangeRed : Color.LimeGreen);

          // The next region starts one box diagonal further along X.
          offset += face.BoxSize.Diagonal;

          //Loops
          for (var j = 0; j < face.ContourList.Count; j++)
          {
            foreach (var crv in face.ContourList[j].GetIndividualCurves())
            {
              var trimcurve = (TrimCurve)crv.Clone();
              // On faces with Sense false the curve is reversed, so the loops are drawn in the
              // face's real direction.
              if (!actualFace.Sense)
                trimcurve.Reverse();

              document.Entities.Add(trimcurve, layerName, Color.Magenta);

              Text t2 = new Text(Plane.XY, trimcurve.PointAt(trimcurve.Domain.Mid), trimcurve.EdgeIndex.ToString(), s1 / 20, Text.alignmentType.MiddleCenter);
              // The text is regenerated here so that BoxSize is valid for the offset that follows.
              t2.Regen(new RegenParams(0.1) { Document = document });

              // Rotating the mid-point tangent by PI/2 about Z gives the in-plane normal. The edge
              // label is pushed off the curve by its own largest box dimension, to the side that
              // depends on Sense.
              var v1 = trimcurve.TangentAt(trimcurve.Domain.Mid);
              v1.TransformBy(new Rotation(Math.PI / 2, Vector3D.AxisZ, Point3D.Origin));
              v1.Normalize();

              t2.Translate(v1 * t2.BoxSize.Max * (actualFace.Sense ? -1 : 1));
              document.Entities.Add(t2, layerName);

            }
          }
        }
      }
    }

    /// <summary>
    /// This key is ordered: (a, b) and (b, a) are different keys, both in Matches and in the hash.
    /// </summary>
    internal struct FacePairKey
    {
      internal FaceKey First { get; set; }

      internal FaceKey Second { get; set; }

      public FacePairKey(FaceKey first, FaceKey second)
      {
        First = first;
        Second = second;
      }

      public bool Matches(FacePairKey other)
      {
        return First.Equals(other.First) && Second.Equals(other.Second);
      }

      public override int GetHashCode()
      {
        // Multiplication binds tighter than XOR, so this computes (First * 397) ^ Second.
        return First.GetHashCode() * 397 ^ Second.GetHashCode();
      }

      public override bool Equals(object obj)
      {
        if (obj == null)
          return false;

        return obj is FacePairKey && Matches((FacePairKey)obj);
      }
    }

    /// <summary>
    /// Two keys are equal only when group, face and loop indices all match.
    /// </summary>
    internal struct FaceKey
    {
      internal int GroupIndex { get; set; }

      internal int FaceIndex { get; set; }

      internal int LoopIndex { get; set; }

      public override bool Equals(object obj)
      {
        if (!(obj is FaceKey))
          return false;

        FaceKey other = (FaceKey)obj;
        if (other.GroupIndex == GroupIndex && other.FaceIndex == FaceIndex && other.LoopIndex == LoopIndex)
          return true;

        return false;
      }
    }
  }
}
