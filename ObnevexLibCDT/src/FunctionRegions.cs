/*
 * Collects internal string constants naming machines (framing station, panel cut, panel stacker)
 * and panel regions for identification, nailing and drilling on the top rail, stud and bottom
 * rail.
 */
namespace Obnevex.LibCDT
{
    internal static class FunctionRegions
    {
        public const string MACHINE_FRAMINGSTATION = "FRAMING_STATION";
        public const string MACHINE_PANELCUT = "PANEL_CUT";
        public const string MACHINE_PANELSTACKER = "PANEL_STACKER";
        public const string PANEL_ID_TOPRAIL = "PANEL_IDENTIFICATION_TOPRAIL";
        public const string PANEL_ID_BOTTOMRAIL = "PANEL_IDENTIFICATION_BOTTOMRAIL";
        public const string NAILING_BOARD_OUTSIDE = "NAILING_BOARD_OUTSIDE";
        public const string DRILLING_TOPRAIL = "DRILLING_TOPRAIL";
        public const string DRILLING_STUD = "DRILLING_STUD";
        public const string DRILLING_BOTTOMRAIL = "DRILLING_BOTTOMRAIL";
    }
}
