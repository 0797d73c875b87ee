internal class GridVertex : devDept.Geometry.IVertex {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool flagged;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int index;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long gridX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long gridY;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public devDept.Geometry.Point2D point2D;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public devDept.Geometry.Point3D point3D;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Collections.Generic.LinkedList<devDept.Geometry.Point3D> chain;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double cost = -1d;
    public GridVertex(devDept.Geometry.Point2D point) {
        point2D = point;
        flagged = false;
        index = -1;
    }
    public GridVertex(int index, devDept.Geometry.Point2D point) {
        point2D = point;
        this.index = index;
        flagged = false;
    }
    public GridVertex(int index, devDept.Geometry.Point2D point, long gridX, long gridY) {
        point2D = point;
        this.gridX = gridX;
        this.gridY = gridY;
        this.index = index;
        flagged = false;
    }
    public GridVertex(int index, long gridX, long gridY, devDept.Geometry.IntegerGrid grid) {
        double worldX, worldY;
        grid.ScaleToWorld(gridX, gridY, out worldX, out worldY);
        this.gridX = gridX;
        this.gridY = gridY;
        point2D = new devDept.Geometry.Point2D(worldX, worldY);
        this.index = index;
        flagged = false;
    }
    /// <summary>
    /// Snaps the point to an integer grid of divisions cells over the larger extent of size. For
    /// example, an offset of 2.5 with size.Max 10 and divisions 4 gives grid 1, since 1.0 rounds to
    /// 1. Rounding uses banker's rounding, so 0.5 goes to 0. The index stays 0, not -1.
    /// </summary>
    public GridVertex(devDept.Geometry.Point3D point, devDept.Geometry.Point3D origin, devDept.Geometry.Size2D size, int divisions) {
        double scaledX = (point.X - origin.X) / size.Max * divisions;
        gridX = (long)System.Math.Round(scaledX);
        double scaledY = (point.Y - origin.Y) / size.Max * divisions;
        gridY = (long)System.Math.Round(scaledY);
        point2D = point;
    }
    /// <summary>
    /// The inverse of the snapping above: grid cell times the cell size size.Max / divisions,
    /// measured from the origin.
    /// </summary>
    public GridVertex(int gridX, int gridY, devDept.Geometry.Point3D origin, devDept.Geometry.Size2D size, int divisions) {
        this.gridX = gridX;
        this.gridY = gridY;
        point2D = new devDept.Geometry.Point3D(origin.X + gridX * size.Max / divisions, origin.Y + gridY * size.Max / divisions);
    }
    public GridVertex(int index, GridVertex other) : this(index, other.point2D) {
        gridX = other.gridX;
        gridY = other.gridY;
        cost = other.cost;
    }
    public override string ToString() {
        return string.Format(StringResources.GetString(922898350), base.ToString(), flagged, index);
    }
    public static bool SameGrid(GridVertex first, GridVertex second) {
        return first.gridX == second.gridX && first.gridY == second.gridY;
    }
    /// <summary>
    /// Euclidean distance in grid cells, not world units.
    /// </summary>
    public static double GridDistance(GridVertex first, GridVertex second) {
        double deltaX = second.gridX - first.gridX;
        double deltaY = second.gridY - first.gridY;
        return System.Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
    }
    public double[] ToArray() {
        return point2D.ToArray();
    }
}
