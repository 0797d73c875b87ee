/*
 * Stores a rational B-spline surface: knot vectors, degrees, a two-dimensional grid of weighted
 * control points, closure and periodic flags, and a parameter range. Two constructors build it
 * from geometry and tag it with entity type 128. The third passes only attribute values to the
 * base and leaves ReadParameters to fill in the geometry. WriteParameters and ReadParameters share
 * one comma-separated field layout, so a change to either must be matched in the other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class NurbsSurfaceEntity : ElementBase2
{

    #region Data members

    private double[] _knotU;
    private double[] _knotV;
    private int _degreeU;
    private int _degreeV;
    /// <summary>
    /// Indexed [u, v] and kept in homogeneous form.
    /// </summary>
    private Point4D[,] _controlPoints;
    private int _form = 0;
    private bool _closedU = false;
    private bool _closedV = false;
    private int _invertNormalCount = 0;
    private bool _periodicU = false;
    private bool _periodicV = false;

    private double _uMin;
    private double _uMax;
    private double _vMin;
    private double _vMax;

    #endregion

    #region Constructors

    /// <summary>
    /// Takes the parameter range from the first and last knots; for example, knots {0,0,0,1,2,2,2}
    /// give a range of 0 to 2 in that direction.
    /// </summary>
    public NurbsSurfaceEntity(int degreeU, double[] knotU, int degreeV, double[] knotV, Point4D[,] controlPoints, string layer)
        : base(StringResolver.Lookup(966157161), false, layer, System.Drawing.Color.Black)
    {
        this._knotU = knotU;
        this._knotV = knotV;
        this._degreeU = degreeU;
        this._degreeV = degreeV;
        this._controlPoints = controlPoints;
        _closedU = false;
        _closedV = false;
        _invertNormalCount = 0;
        _periodicU = false;
        _periodicV = false;

        this._uMin = knotU[0];
        this._uMax = knotU[knotU.Length - 1];
        this._vMin = knotV[0];
        this._vMax = knotV[knotV.Length - 1];

        this.EntityType = 128;
        this.EntityLabel = StringResolver.Lookup(966191958);
    }

    /// <summary>
    /// Takes the parameter range and closure flags as given instead of deriving them from the
    /// knots.
    /// </summary>
    public NurbsSurfaceEntity(int degreeU, double[] knotU, int degreeV, double[] knotV, Point4D[,] controlPoints, bool closedU, bool closedV, int invertNormalCount, double uMin, double uMax, double vMin, double vMax, bool visibility, string layer, Color color )
        : base( StringResolver.Lookup(966157161), visibility, layer, color )
    {
        this._knotU = knotU;
        this._knotV = knotV;
        this._degreeU = degreeU;
        this._degreeV = degreeV;
        this._controlPoints = controlPoints;
        _closedU = closedU;
        _closedV = closedV;
        _invertNormalCount = invertNormalCount;
        _periodicU = false;
        _periodicV = false;

        this._uMin = uMin;
        this._uMax = uMax;
        this._vMin = vMin;
        this._vMax = vMax;

        this.EntityType = 128;
        this.EntityLabel = StringResolver.Lookup(966191958);
    }

    public NurbsSurfaceEntity(int colorMethod, int layerIndex, int materialIndex, int lineTypeIndex, bool selected, bool toggleSelected, int lineWeightMethod)
        : base(colorMethod, layerIndex, materialIndex, lineTypeIndex, selected, toggleSelected, lineWeightMethod)
    { }

    #endregion

    #region Exposed methods

    /// <summary>
    /// Hands out the stored arrays themselves, so changes made through them alter this surface.
    /// </summary>
    public void GetData(out double[] knotU, out double[] knotV, out int degreeU, out int degreeV, out Point4D[,] controlPoints)
    {
        knotU = this._knotU;
        knotV = this._knotV;
        degreeU = this._degreeU;
        degreeV = this._degreeV;
        controlPoints = this._controlPoints;
    }

    #endregion

    #region Overridden methods

    public override void WriteParameters(Dictionary<string, int> classDictionary)
    {
        base.WriteParameters(classDictionary);

        // Counts are written as the highest index, one less than the grid size: a 4 by 3 grid
        // writes 3 and 2, and ReadParameters adds the 1 back.
        WriteValue(this._controlPoints.GetLength(0) - 1, ',');
        WriteValue(this._controlPoints.GetLength(1) - 1, ',');
        WriteValue(this._degreeU, ',');
        WriteValue(this._degreeV, ',');
        WriteValue(this._closedU, ',');
        WriteValue(this._closedV, ',');
        // These three zeros fill the flag slots that ReadParameters reads as invert count and
        // periodic flags, so those values are not round-tripped.
        WriteValue(0, ',');
        WriteValue(0, ',');
        WriteValue(0, ',');

        // Every knot is written, but ReadParameters reads exactly count plus degree plus one knots
        // per direction, so knot arrays of any other length shift all later fields.
        int xKnot;
        for (xKnot = 0; xKnot < this._knotU.Length; xKnot++)
            WriteValue(this._knotU[xKnot], ',');

        int yKnot;
        for (yKnot = 0; yKnot < this._knotV.Length; yKnot++)
            WriteValue(this._knotV[yKnot], ',');

        int j;
        int i;
        // U varies fastest inside each V row; ReadParameters uses the same order, so both loops must
        // change together.
        for (j = 0; j < this._controlPoints.GetLength(1); j++)
        {
            for (i = 0; i < this._controlPoints.GetLength(0); i++)
                WriteValue(this._controlPoints[i, j].W, ','); // weight
        }

        for (j = 0; j < this._controlPoints.GetLength(1); j++)
        {
            for (i = 0; i < this._controlPoints.GetLength(0); i++)
            {
                // Euclid divides out the weight; ReadParameters multiplies it back in, keeping the
                // stored points homogeneous.
                Point3D point = this._controlPoints[i, j].Euclid; // convert to euclidean space
                WriteValue(point.X, ',');
                WriteValue(point.Y, ',');
                WriteValue(point.Z, ',');
            }
        }

        WriteValue(this._uMin, ',');
        WriteValue(this._uMax, ',');
        WriteValue(this._vMin, ',');
        // The last field ends with ';' rather than ','.
        WriteValue(this._vMax, ';');
    }

    public override void ReadParameters(string data, List<ElementBase2> serializationList)
    {
        int xParam;

        // Fields are read from index 1: counts at 1 and 2, degrees at 3 and 4, closed flags at 5
        // and 6, invert count at 7, periodic flags at 8 and 9, and knots from 10 on.
        string[] dataArray = ElementBase2.SplitFields(data);

        int xCP = StringUtility.ParseCount(dataArray[1]);
        int yCP = StringUtility.ParseCount(dataArray[2]);

        this._controlPoints = new Point4D[xCP + 1, yCP + 1];

        this._degreeU = StringUtility.ParseCount(dataArray[3]);
        this._degreeV = StringUtility.ParseCount(dataArray[4]);

        // Convert.ToBoolean turns any nonzero value into true and zero into false.
        this._closedU = Convert.ToBoolean(StringUtility.ParseCount(dataArray[5]));
        this._closedV = Convert.ToBoolean(StringUtility.ParseCount(dataArray[6]));
        this._invertNormalCount = StringUtility.ParseCount(dataArray[7]);
        this._periodicU = Convert.ToBoolean(StringUtility.ParseCount(dataArray[8]));
        this._periodicV = Convert.ToBoolean(StringUtility.ParseCount(dataArray[9]));

        // Knot counts follow from the grid size and degrees: 4 control points of degree 3 give 4 +
        // 3 + 1 = 8 knots.
        this._knotU = new double[this._controlPoints.GetLength(0) + this._degreeU + 1];
        this._knotV = new double[this._controlPoints.GetLength(1) + this._degreeV + 1];

        xParam = 10;

        for (int i = 0; i < this._knotU.Length; i++)
            this._knotU[i] = Utility.DoubleParseIges(dataArray[xParam++]);

        for (int j = 0; j < this._knotV.Length; j++)
            this._knotV[j] = Utility.DoubleParseIges(dataArray[xParam++]);

        int jCoord, iCoord;

        // Weights must be read first, since the coordinate loop below multiplies each one in; a
        // weight of 2 with a stored X of 1.5 gives X = 3.
        for (jCoord = 0; jCoord < this._controlPoints.GetLength(1); jCoord++)
        {
            for (iCoord = 0; iCoord < this._controlPoints.GetLength(0); iCoord++)
            {
                this._controlPoints[iCoord, jCoord] = new Point4D();
                this._controlPoints[iCoord, jCoord].W = Utility.DoubleParseIges(dataArray[xParam++]);
            }
        }

        for (jCoord = 0; jCoord < this._controlPoints.GetLength(1); jCoord++)
        {
            for (iCoord = 0; iCoord < this._controlPoints.GetLength(0); iCoord++)
            {
                double w = this._controlPoints[iCoord, jCoord].W;
                this._controlPoints[iCoord, jCoord].X = Utility.DoubleParseIges(dataArray[xParam++]) * w;
                this._controlPoints[iCoord, jCoord].Y = Utility.DoubleParseIges(dataArray[xParam++]) * w;
                this._controlPoints[iCoord, jCoord].Z = Utility.DoubleParseIges(dataArray[xParam++]) * w;
            }
        }

        // Needs the fields to run at least through these four range values; fewer fields throw
        // IndexOutOfRangeException.
        this._uMin = Utility.DoubleParseIges(dataArray[xParam++]);
        this._uMax = Utility.DoubleParseIges(dataArray[xParam++]);
        this._vMin = Utility.DoubleParseIges(dataArray[xParam++]);
        this._vMax = Utility.DoubleParseIges(dataArray[xParam++]);
    }

    #endregion
}
