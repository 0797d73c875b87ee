/*
 * Holds the end-marker lines that close nested CDT blocks, each tagged with a readable name, plus
 * enums naming element kinds and faces. Parsers compare whole lines against these markers, so a
 * marker line must match exactly, semicolon included.
 */
using Obnevex.LibCDT.Components;
using System.Text.Json.Serialization;

namespace Obnevex.LibCDT
{
    internal static class FunctionEnds
    {
        [FunctionId("Subpanel End")]
        public const string SUBPANEL_END = "SPE;";
        [FunctionId("Subassembly End")]
        public const string SUBASSEMBLY_END = "SUE;";
        [FunctionId("Angular Stud End")]
        public const string STUD_ANGULAR_END = "STE;";
        [FunctionId("Routing End")]
        public const string ROUTING_END = "ROE;";
        [FunctionId("Board End")]
        public const string BOARD_END = "BE;";
        [FunctionId("Multi-Stud End")]
        public const string MULTISTUD_END = "MSE;";
    }

    public enum ElementDescription
    {
        Manual,
        Interior,
        Exterior,
        Floor,
        Roof,
        Apex
    }

    public enum ElementFace
    {
        Inside,
        Outside,
        Up,
        Down,
    }
}
