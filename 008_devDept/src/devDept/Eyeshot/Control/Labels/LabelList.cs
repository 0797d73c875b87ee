using System.Collections.Generic;

namespace devDept.Eyeshot.Control.Labels
{
	/// <summary>
	/// The labels of a viewport, drawn and picked in list order.
	/// </summary>
	public class LabelList : List<Label>
	{
	}
}
