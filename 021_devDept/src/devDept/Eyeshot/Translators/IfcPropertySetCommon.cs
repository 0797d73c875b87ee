namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Names of the IFC entity types the IFC reader gives a default colour, as the reader finds them in
	/// each object's KeyWord, and the key under which it keeps that KeyWord.
	/// </summary>
	internal static class IfcPropertySetCommon
	{
		internal const string KeyWord = "KeyWord";
		internal const string IfcCurtainWall = "IfcCurtainWall";
		internal const string IfcCovering = "IfcCovering";
		internal const string IfcDoor = "IfcDoor";
		internal const string IfcFlowFitting = "IfcFlowFitting";
		internal const string IfcFlowSegment = "IfcFlowSegment";
		internal const string IfcFlowTerminal = "IfcFlowTerminal";
		internal const string IfcFurnishingElement = "IfcFurnishingElement";
		internal const string IfcFurniture = "IfcFurniture";
		internal const string IfcMember = "IfcMember";
		internal const string IfcPlate = "IfcPlate";
		internal const string IfcRailing = "IfcRailing";
		internal const string IfcRamp = "IfcRamp";
		internal const string IfcRampFlight = "IfcRampFlight";
		internal const string IfcRoof = "IfcRoof";
		internal const string IfcSIUnit = "IfcSIUnit";
		internal const string IfcSpace = "IfcSpace";
		internal const string IfcStairFlight = "IfcStairFlight";
		internal const string IfcWall = "IfcWall";
		internal const string IfcWallStandardCase = "IfcWallStandardCase";
	}
}
