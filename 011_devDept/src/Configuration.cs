using System.IO;

/// <summary>
/// Settings of one run of the mesher (MeshBuilder2) that its progress and error state (AdvanceResult)
/// reads: the options, the error and warning codes, and the progress callback.
/// </summary>
internal static class Configuration
{
    /// <summary>
    /// Progress callback: gets the current step label and the progress in percent; a false return
    /// asks the run to stop.
    /// </summary>
    public delegate bool MeshSource(string label, int percent);

    /// <summary>
    /// Options of a run.
    /// </summary>
    internal sealed class MeshOptions
    {
        /// <summary>Log of the run; messages of level 0 and 1 are written to it when set.</summary>
        public StreamWriter LogWriter;
        /// <summary>Report progress through the MeshSource callback.</summary>
        public bool UseTimer;
    }

    /// <summary>
    /// The error state of a run.
    /// </summary>
    internal sealed class ErrorCatalog
    {
        public enum ErrorCodes
        {
            CM2_NO_ERROR = 0,
            CM2_LICENSE_ERROR,
            CM2_MODE_ERROR,
            CM2_DATA_ERROR,
            CM2_NODES_LIMIT_ERROR,
            CM2_NODE_ERROR,
            CM2_EDGE_ERROR,
            CM2_FACE_ERROR,
            CM2_BOUNDARY_ERROR,
            CM2_DEGENERATED_ELEMENT,
            CM2_SYSTEM_MEMORY_ERROR,
        }

        public enum MeshWarning
        {
            CM2_NO_WARNING = 0,
            CM2_INTERRUPTION,
            CM2_NODES_LIMIT_WARNING,
            CM2_NODE_DISCARDED,
            CM2_EDGE_DISCARDED,
            CM2_FACE_DISCARDED,
            CM2_SHAPE_QUALITY_WARNING,
            CM2_BOUNDARY_WARNING,
        }
    }
}
