using System;
using System.Collections.Generic;
using System.IO;
using devDept.Geometry;

internal sealed class ArcEntity : ProfileBase
{
    #region DataMembers

    double centerX, centerY, centerZ, startX, startY, endX, endY;

    #endregion Datamembers

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="x">X coord for the center</param>
    /// <param name="y">Y coord for the center</param>
    /// <param name="z">Z coord for the center</param>
    /// <param name="radius">Radius</param>
    /// <param name="startAngle">Start angle expressed in radians</param>
    /// <param name="endAngle">End angle expressed in radians</param>
    /// <param name="points">Points that define the 2D profile</param>
    /// <param name="closed">Closed Profile</param>
    /// <param name="layerName">Layer Name</param>
    /// <param name="color">Color</param>
    /// <param name="swappedNormal">Swapped Normal</param>
    public ArcEntity(double x, double y, double z, double radius, double startAngle, double endAngle, double[,] points, bool closed, string layerName, System.Drawing.Color color, bool swappedNormal)
        : base(points, closed, layerName, color)
    {
        // Start and end are stored as absolute points. GetArcGeometry subtracts the centre
        // to recover the radius and angles.
        centerX = x; centerY = y; centerZ = z; startX = x + radius * Math.Cos(startAngle); startY = y + radius * Math.Sin(startAngle); endX = x + radius * Math.Cos(endAngle); endY = y + radius * Math.Sin(endAngle);

        fdd = 100;
        fde = "81";
    }

    public ArcEntity(int a, int b, int c, int d, bool e, bool f, int g)
        : base(a, b, c, d, e, f, g)
    { }

    #endregion

    #region Methods

    /// <summary>
    /// Stores data in the dictionary
    /// </summary>
    /// <param name="dictionary"></param>
    public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> dictionary)
    {
        base.__naa05eddb6fd2209db336fa15(dictionary);

        // Z comes first, then the centre and the absolute start and end points. This order must
        // match the item indices read in LoadParameters. The last value ends the record with ';'
        // instead of ','.
        fet(centerZ, ','); fet(centerX, ','); fet(centerY, ','); fet(startX, ','); fet(startY, ',');
        fet(endX, ','); fet(endY, ';');
    }

    /// <summary>
    /// Function used to parse an entity from text.
    /// </summary>
    /// <param name="text">Text containing the entity definition.</param>
    /// <param name="vertices">List of Vertices</param>
    public override void LoadParameters(string text, List<EntityBase> vertices)
    {
        // Item 0 is skipped. Items 1 to 7 follow the order written by the data method.
        string[] items = EntityBase.few(text);

        centerZ = Utility.DoubleParse(items[1]);

        centerX = Utility.DoubleParse(items[2]);
        centerY = Utility.DoubleParse(items[3]);

        startX = Utility.DoubleParse(items[4]);
        startY = Utility.DoubleParse(items[5]);

        endX = Utility.DoubleParse(items[6]);
        endY = Utility.DoubleParse(items[7]);
    }

    /// <summary>
    /// Writes the entity to the text writer.
    /// </summary>
    /// <param name="writer">Textwriter</param>
    /// <param name="dictionary">The counter so far.</param>
    public override void WriteOutput(TextWriter writer, ref int dictionary)
    {
        int index = 0;
        // The reference index stays 0 when flh is null. Otherwise fdk chooses which of the two fdh
        // entries supplies it.
        if (flh != null)
        {
            if (fdk) { index = fdh[1].fdx(); }
            else { index = fdh[0].fdx(); }
        }
        feo(writer, fdf, 0, 0, 0, index, 0, dictionary, 0, 0);
        // Two record numbers are taken for this entity, so the counter moves on by 2.
        dictionary += 2;
    }

    public void GetArcGeometry(out Point3D a, out double b, out double c, out double d)
    {
        a = new Point3D(centerX, centerY, centerZ);
        // The radius is the distance from the centre to the start point.
        b = Math.Sqrt(((startX - centerX) * (startX - centerX)) + ((startY - centerY) * (startY - centerY)));
        c = Utility.ArcTanProblem(startX - centerX, startY - centerY);
        d = Utility.ArcTanProblem(endX - centerX, endY - centerY);
        // Adjusts the end angle against the start angle so the returned sweep is consistent.
        Utility.FixEndAngle(c, ref d);
    }
    #endregion
}
