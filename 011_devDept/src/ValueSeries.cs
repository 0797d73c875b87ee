/*
 * Element2 taking its index and name from a CommandNode, with empty text, whose values are filled
 * from the command's row 0.
 */
#nullable enable
internal sealed class ValueSeries : Element2 {
	private System.Collections.Generic.List<double> values;
	internal ValueSeries(CommandNode command, System.Collections.Generic.Dictionary<int, Element2> elements, ref int counter, bool flag) : base(command.Index, command.Name, string.Empty, elements, ref counter, flag) {
		values = new System.Collections.Generic.List<double>();
		command.GetDoubleRow(0, ref values);
	}
}
