using devDept.Geometry;

internal sealed class HomogeneousPoint
{
   private System.Int32 pointIndex;
   private System.Double[] coordinates = null;

   public HomogeneousPoint (System.Double iX,System.Double iY,System.Double iZ,
      System.Double iW)
   {
      this.SetPointIndex(-1);

      coordinates = new System.Double[4];
      coordinates[0] = iX;
      coordinates[1] = iY;
      coordinates[2] = iZ;
      coordinates[3] = iW;
   }

   public HomogeneousPoint (System.Double iX,System.Double iY,System.Double iZ,
      System.Double iW,System.Int32 iId)
   {
      this.SetPointIndex(iId);

      coordinates = new System.Double[4];
      coordinates[0] = iX;
      coordinates[1] = iY;
      coordinates[2] = iZ;
      coordinates[3] = iW;
   }

   /// <summary>
   /// Cartesian coordinates are lifted to homogeneous form with W = 1.
   /// </summary>
   internal HomogeneousPoint (CartesianPointData iSource)
   {
      this.SetPointIndex(-1);

      coordinates = new System.Double[4];
      coordinates[0] = iSource.GetPoint()[0];
      coordinates[1] = iSource.GetPoint()[1];
      coordinates[2] = iSource.GetPoint()[2];
      coordinates[3] = 1.0;
   }

   /// <summary>
   /// This returns the internal array, not a copy, so callers that change it also change the point.
   /// </summary>
   public System.Double[] GetCoordinates()
   {
      return coordinates;
   }

   internal System.Int32 GetPointIndex()
   {
      return pointIndex;
   }

   internal void SetPointIndex(System.Int32 iId)
   {
      pointIndex = iId;
   }

   /// <summary>
   /// The coordinates are written first to obtain their entity id. The point entity line then
   /// references that id, and the point's own id is returned.
   /// </summary>
   internal System.Int32 WriteDescription(StepExporter
         iStreamOut)
   {
      System.Int32 id = CartesianPointData.Write(GetCoordinates(),
         iStreamOut);
      System.String line = System.String.Empty;
      System.Int32 result = iStreamOut.WriteEntity(StringResources.GetString(923144633), ref line);
      System.String reference = string.Format(StringResources.GetString(923144662), id);

      line += reference;
      iStreamOut.GetWriter().WriteLine(line);

      return result;
   }
}
