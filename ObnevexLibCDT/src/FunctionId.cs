namespace Obnevex.LibCDT;

/// <summary>
/// Gives a readable name to a function-id constant.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class FunctionIdAttribute : Attribute
{
	public FunctionIdAttribute(string name)
	{
		Name = name;
	}

	public string Name { get; }
}

/// <summary>
/// The function ids that start the lines read by the components and operations.
/// </summary>
public static class FunctionID
{
	[FunctionId("Stud")]
	public const string STUD = "ST";
	[FunctionId("Angular Stud")]
	public const string STUD_ANGULAR = "STA";
	[FunctionId("Longitudinal Stud")]
	public const string STUD_LONGITUDINAL = "STL";
	[FunctionId("Top Sill")]
	public const string TOP_SILL = "TS";
	[FunctionId("Bottom Sill")]
	public const string BOTTOM_SILL = "BS";
	[FunctionId("Subassembly")]
	public const string SUBASSEMBLY = "SUB";
	[FunctionId("Multi-Stud")]
	public const string MULTISTUD = "MSB";
	[FunctionId("Cut")]
	public const string CUT = "CUT";
	[FunctionId("Notch")]
	public const string NOTCH = "NOT";
	[FunctionId("Board Inside")]
	public const string BOARD_INSIDE = "BOI";
	[FunctionId("Board Inside Layer 1")]
	public const string BOARD_INSIDE_1 = "BOI1";
	[FunctionId("Board Inside Layer 2")]
	public const string BOARD_INSIDE_2 = "BOI2";
	[FunctionId("Board Inside Layer 3")]
	public const string BOARD_INSIDE_3 = "BOI3";
	[FunctionId("Board Inside Layer 4")]
	public const string BOARD_INSIDE_4 = "BOI4";
	[FunctionId("Board Inside Layer 5")]
	public const string BOARD_INSIDE_5 = "BOI5";
	[FunctionId("Board Inside Layer 6")]
	public const string BOARD_INSIDE_6 = "BOI6";
	[FunctionId("Board Outside")]
	public const string BOARD_OUTSIDE = "BOO";
	[FunctionId("Board Outside Layer 1")]
	public const string BOARD_OUTSIDE_1 = "BOO1";
	[FunctionId("Board Outside Layer 2")]
	public const string BOARD_OUTSIDE_2 = "BOO2";
	[FunctionId("Board Outside Layer 3")]
	public const string BOARD_OUTSIDE_3 = "BOO3";
	[FunctionId("Board Outside Layer 4")]
	public const string BOARD_OUTSIDE_4 = "BOO4";
	[FunctionId("Board Outside Layer 5")]
	public const string BOARD_OUTSIDE_5 = "BOO5";
	[FunctionId("Board Outside Layer 6")]
	public const string BOARD_OUTSIDE_6 = "BOO6";
	[FunctionId("Absolute Cut")]
	public const string ABSOLUTE_CUT = "CPA";
	[FunctionId("Drilling Line")]
	public const string DRILLING_LINE = "DRI";
	[FunctionId("Fastener")]
	public const string FASTENER = "FST";
	[FunctionId("Ink Line")]
	public const string INK_LINE = "INK";
	[FunctionId("Ink Sheathing")]
	public const string INK_SHEATHING = "INKT";
	[FunctionId("Nail Line")]
	public const string NAIL_LINE = "NL";
	[FunctionId("Routing")]
	public const string ROUTING = "ROB";
	[FunctionId("Routing Line")]
	public const string ROUTING_LINE = "RL";
	[FunctionId("Stack")]
	public const string STACK = "STK";
	[FunctionId("Stud Position Marking")]
	public const string STUD_POSITION_MARKING = "STP";
}
