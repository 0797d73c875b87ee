/*
 * Three fixed lookup tables of 23 entries each, indexed by shape type, give a node count and a
 * minimum and maximum degree per shape. Each call builds its array anew, so the methods hold no
 * state.
 */
#nullable enable
internal sealed class ElementShapeTable
{
    public ElementShapeTable()
    {
    }

    public static uint GetMaxNodes(uint shapeType)
    {
        // Indices 0 to 22 are valid; a larger value throws IndexOutOfRangeException, and a value
        // above int.MaxValue makes Convert.ToInt32 throw OverflowException. The same bounds hold
        // for the two degree tables.
        return (new[]
        {
            0U,
            1U,
            2U,
            2U,
            3U,
            4U,
            3U,
            4U,
            6U,
            8U,
            9U,
            8U,
            4U,
            10U,
            5U,
            13U,
            14U,
            6U,
            15U,
            18U,
            8U,
            20U,
            27U
        })[System.Convert.ToInt32(shapeType)];
    }

    public static uint GetMinDegree(uint shapeType)
    {
        return (new[]
        {
            0U,
            0U,
            2U,
            2U,
            2U,
            4U,
            3U,
            4U,
            3U,
            4U,
            4U,
            6U,
            4U,
            4U,
            5U,
            5U,
            5U,
            5U,
            5U,
            5U,
            6U,
            6U,
            6U
        })[System.Convert.ToInt32(shapeType)];
    }

    public static uint GetMaxDegree(uint shapeType)
    {
        return (new[]
        {
            0U,
            0U,
            1U,
            1U,
            1U,
            2U,
            2U,
            2U,
            3U,
            3U,
            3U,
            4U,
            3U,
            6U,
            4U,
            8U,
            9U,
            4U,
            8U,
            9U,
            4U,
            8U,
            9U
        })[System.Convert.ToInt32(shapeType)];
    }
}
