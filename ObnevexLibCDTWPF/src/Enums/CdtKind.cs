namespace Obnevex.LibCDT.WPF.Enums
{
    /// <summary>
    /// Cdt specific geometry kinds.
    /// Integers are used to define layer rendering order
    /// </summary>
    public enum CdtKind
    {
        /// <summary>
        /// Renumbering any member changes the relative draw order of the geometry kinds.
        /// </summary>
        Studs = 0,
        Boards = 1,
        Membrane = 2,
        Fasteners = 3,
        Ink = 4,
        Drillings = 5,
        SawLines = 6,
        GlueLines = 7,
        Routings = 8,
        Waste = 9,
        Dimensions = 10


    }
}
