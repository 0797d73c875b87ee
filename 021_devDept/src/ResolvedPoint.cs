/*
 * Resolves a point element from two references in a configuration record, taking its position and
 * source path from whichever referenced element is found. ResolveState prefers a shape over an
 * entry, and the first reference over the second.
 */
using System.Collections;

internal sealed class ResolvedPoint : Element2 {

    #region Fields

    internal ItemShape          vertexSource;
    internal SourceEntry        lineSource;
    private int                 firstIndex = -1;
    private int                 secondIndex = -1;

    #endregion

    #region Constructors

    internal ResolvedPoint(ConfigRecord record, Hashtable table) : base(record.Identifier, record.Kind, string.Empty, table) {
        firstIndex = record.GetReference(0, 0);
        secondIndex = record.GetReference(1, 0);
        // Coordinates start at zero and change only when a referenced shape is found.
        coordinates = new double[3];
    }

    #endregion

    #region Methods

    internal override void ResolveState() {
        var firstShape = FindElement(firstIndex, elements) as ItemShape;
        var secondShape = FindElement(secondIndex, elements) as ItemShape;
        var firstEntry = FindElement(firstIndex, elements) as SourceEntry;
        var secondEntry = FindElement(secondIndex, elements) as SourceEntry;

        if (firstShape != null) {
            vertexSource = firstShape;
            if (vertexSource != null) {
                sourcePath = vertexSource.Path;
                coordinates[0] = vertexSource.X;
                coordinates[1] = vertexSource.Y;
                coordinates[2] = vertexSource.Z;
            }
        } else if (secondShape != null) {
            vertexSource = secondShape;
            if (vertexSource != null) {
                sourcePath = vertexSource.Path;
                coordinates[0] = vertexSource.X;
                coordinates[1] = vertexSource.Y;
                coordinates[2] = vertexSource.Z;
            }
        } else if (firstEntry != null) {
            lineSource = firstEntry;
            sourcePath = lineSource.SourcePath;
        } else if (secondEntry != null) {
            lineSource = secondEntry;
            sourcePath = lineSource.SourcePath;
        }
    }

    #endregion
}
