namespace devDept.Eyeshot
{
    /// <summary>
    /// Command codes of a compiled shape-font symbol; codes 0 to 14 are the special codes stored in the file,
    /// RegularLine stands for a length-and-direction vector byte (16 and over).
    /// </summary>
    internal enum ShapeCommand : byte
    {
        EndOfShape = 0,
        PenDown = 1,
        PenUp = 2,
        DivideVectorLengths = 3,
        MultiplyVectorLengths = 4,
        PushCurrentLocationOntoStack = 5,
        PopCurrentLocationFromStack = 6,
        DrawSubshapeNumberGiven = 7,
        XYDisplacement = 8,
        MultipleXYDisplacements = 9,
        OctantArc = 10,
        FractionalArc = 11,
        ArcDefinedByXYDisplacementAndBulge = 12,
        MultipleBulgeSpecifiedArcs = 13,
        ProcessNextCommandOnlyIfVerticalText = 14,
        RegularLine = 16
    }
}
