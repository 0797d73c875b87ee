using System.Collections.Generic;

/// <summary>
/// The faces, outlines and screen data of one entity for the hidden-lines computation (its
/// section-curve part stays in svgInterface1.Generated.cs).
/// </summary>
internal partial class HiddenLineWireData : devDept.Eyeshot.SilhoWireData
{
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   public SpatialRows[] Faces = null;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   public EdgeLoop[] Outlines = null;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   public System.Boolean[] HiddenFlags;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   public System.Double[] Depths;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   public devDept.Geometry.Vector3D[] FaceNormals = null;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   private System.Boolean reverseNormals;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   internal System.Boolean[] PlaneFlags;

   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   internal devDept.Geometry.Plane[] FacePlanes;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never)]
   public System.Collections.Generic.IList<System.Int32> VisibleIndices = null;

   public HiddenLineWireData ()
   {
   }

   public HiddenLineWireData (devDept.Eyeshot.Entities.Entity i_ent,System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> i_parents): base (i_ent,i_parents)
   {
   }

   /// <summary>
   /// The copy shares the Faces and Outlines arrays by reference rather than cloning them. Outlines
   /// is copied only when Faces is non-null. Normals, planes and flags are not carried over and
   /// must be recomputed.
   /// </summary>
   public HiddenLineWireData (HiddenLineWireData i_wireData): base (i_wireData)
   {
      if (i_wireData != null)
      {
         if (i_wireData.Faces != null)
         {
            this.Faces = i_wireData.Faces;
            this.Outlines = i_wireData.Outlines;
         }

         this.SetReverseNormals (i_wireData.GetReverseNormals ());
      }
   }

   public System.Boolean GetReverseNormals ()
   {
      return this.reverseNormals;
   }

   public void SetReverseNormals (System.Boolean i_value)
   {
      this.reverseNormals = i_value;
   }

   /// <summary>
   /// The capacity comes from Faces.Length, but the loop runs over HiddenFlags. The two arrays are
   /// expected to have the same length, and each index marks one face.
   /// </summary>
   internal void BuildVisibleIndices ()
   {
      this.VisibleIndices = new System.Collections.Generic.List<System.Int32>(this.Faces.Length);
      for (System.Int32 i = 0; i < this.HiddenFlags.Length; i++)
      {
         if (!this.HiddenFlags[i])
            this.VisibleIndices.Add (i);
      }
   }

   /// <summary>
   /// Fills FaceNormals and FacePlanes only at visible indices. The other slots stay null, so
   /// callers must index through VisibleIndices. BuildVisibleIndices must run first.
   /// </summary>
   internal void ComputeFaceNormals ()
   {
      this.FaceNormals = new devDept.Geometry.Vector3D[this.Faces.Length];
      this.FacePlanes = new devDept.Geometry.Plane[this.Faces.Length];
      System.Double[] origin = null;
      // Only the first row of each face is used; it must hold at least three vertex indices into
      // ScreenVertices, or the loop below leaves nextDir null.
      System.Int32[] polyon = null;
      System.Int32 index;
      foreach (System.Int32 i in this.VisibleIndices)
      {
         polyon = this.Faces[i].Rows[0];

         origin = new System.Double[] { this.ScreenVertices[polyon[0], 0], this.ScreenVertices[polyon[0], 1], this.ScreenVertices[polyon[0], 2] };
         System.Double[] endDouble = new System.Double[] { this.ScreenVertices[polyon[1], 0], this.ScreenVertices[polyon[1], 1], this.ScreenVertices[polyon[1], 2] };
         devDept.Geometry.Vector3D firstDir = new devDept.Geometry.Vector3D(endDouble[0] - origin[0], endDouble[1] - origin[1], endDouble[2] - origin[2]);
         firstDir.Normalize();
         devDept.Geometry.Vector3D nextDir = null;
         // Walk back from the last vertex towards index 2 until an edge from the origin is not
         // parallel to the first edge. If every candidate is parallel, the loop ends with nextDir
         // at polyon[2], so the cross product can be near zero.
         for (index = polyon.Length - 1; index > 1; index--)
         {
            System.Double[] tmp = new System.Double[] { this.ScreenVertices[polyon[index], 0], this.ScreenVertices[polyon[index], 1], this.ScreenVertices[polyon[index], 2] };
            nextDir = new devDept.Geometry.Vector3D(tmp[0] - origin[0], tmp[1] - origin[1], tmp[2] - origin[2]);
            nextDir.Normalize();
            if (!devDept.Geometry.Vector3D.AreParallel(firstDir, nextDir))
               break;
         }
         // The cross product of the first edge and the first non-parallel diagonal gives the face
         // normal. It is not normalized, and its length shrinks as the two directions approach
         // parallel.
         devDept.Geometry.Vector3D normal = devDept.Geometry.Vector3D.Cross(firstDir, nextDir);

         // The plane is stored before the normal is flipped towards positive Z, so FacePlanes
         // keeps the orientation of the polygon's winding. FaceNormals always face the viewer
         // side.
         if (this.PlaneFlags[i])
            this.FacePlanes[i] = new devDept.Geometry.Plane(new devDept.Geometry.Point3D(origin), normal);

         // The normal is flipped so its Z component is never negative. This makes FaceNormals
         // independent of winding order, which only matters for faces seen edge-on or from behind.
         if (normal.Z < 0)
            normal.Negate();

         this.FaceNormals[i] = normal;
      }
   }
}
