/*
 * Links a target element with either start and end values or two control points, plus a hidden
 * flag. ResolveState works in stages: from Initial it splits rawText into a target id, values or
 * point ids and the hidden flag and moves to Parsed; from Parsed it looks those ids up with
 * FindElement and moves to Resolved once the target is found. The parsing constructor runs the
 * first stage. Write goes the other way: it writes the target to get its record number, then emits
 * one line in a closed, two-point or value-only layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using devDept.Geometry;

internal sealed class ParsedDimension : Element2
{
	private string label;
	/// <summary>
	/// Stays -1 until parsed, and also when the id field does not parse.
	/// </summary>
	private int targetId;
	private double startValue;
	private double endValue;
	/// <summary>
	/// Point ids kept as doubles, -1 when absent; the Parsed step loads open-layout points only
	/// when both are above 0.
	/// </summary>
	private double startPointId;
	private double endPointId;
	/// <summary>
	/// Selects the point-index layout in Write and is what IsPointBased reports.
	/// </summary>
	private bool closed;
	internal Element2 target;
	/// <summary>
	/// Null after the value constructor, two entries after the point constructor, and filled by the
	/// Parsed step otherwise.
	/// </summary>
	private List<ControlPoint> points;
	/// <summary>
	/// Allocated only by the parsing constructor; failed id parses still add 0 here.
	/// </summary>
	private List<int> pointIds;
	public bool isHidden;

	/// <summary>
	/// Sets every value to its -1 or false sentinel before calling ResolveState, so the first parse
	/// starts from them.
	/// </summary>
	internal ParsedDimension(int ID, string label, string colorString, Hashtable colors) : base(ID, label, colorString, colors)
	{
		this.targetId = -1;
		this.target = null;
		this.startValue = -1.0;
		this.endValue = -1.0;
		this.startPointId = -1.0;
		this.endPointId = -1.0;
		this.isHidden = false;
		this.closed = false;
		this.pointIds = new List<int>();
		this.ResolveState();
	}

	/// <summary>
	/// Leaves points null, so when closed is false Write uses the value-only layout.
	/// </summary>
	public ParsedDimension(Entity2 entity, double startValue, double endValue, bool closed)
	{
		this.target = entity.Geometry;
		this.closed = closed;
		this.startValue = startValue;
		this.endValue = endValue;
	}

	/// <summary>
	/// p1 and p2 become the first and second ControlPoint, which Write turns into the two point
	/// indices.
	/// </summary>
	public ParsedDimension(Entity2 entity, double[] p1, double[] p2, bool closed)
	{
		this.points = new List<ControlPoint>();
		this.closed = closed;
		this.target = entity.Geometry;
		ControlPoint item = new ControlPoint(p1);
		this.points.Add(item);
		ControlPoint item2 = new ControlPoint(p2);
		this.points.Add(item2);
	}

	public string GetLabel()
	{
		return this.label;
	}

	public void SetLabel(string label)
	{
		this.label = label;
	}

	internal override void ResolveState()
	{
		// Cleared on every call; only the Resolved path sets it back to true.
		this.resolved = false;
		switch (this.state)
		{
		case ParseState.Initial:
		{
			string text = this.rawText;
			string text2 = string.Empty;
			// The marker selects the closed layout: a target id field followed by two fields
			// holding point ids in parentheses.
			if (text.Contains(StringResolver.Lookup(966214535)))
			{
				this.closed = true;
				ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
				text2 = text2.Trim();
				// Drops a one-character prefix, e.g. ' X12' trims to 'X12' and parses as 12;
				// anything unparseable gives -1.
				text2 = text2.Remove(0, 1);
				int num;
				if (int.TryParse(text2, out num))
				{
					this.targetId = num;
				}
				else
				{
					this.targetId = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
				text2 = text2.Trim();
				int num2 = text2.IndexOf('(');
				if (num2 > -1)
				{
					num2 = text2.IndexOf('(');
					text2 = text2.Remove(0, 1);
					text2 = text2.Remove(0, num2);
					text2 = text2.Trim();
					text2 = text2.Remove(0, 1);
					num2 = text2.IndexOf(')');
					int num3;
					if (int.TryParse(text2.Substring(0, num2), NumberStyles.Integer, CultureInfo.InvariantCulture, out num3))
					{
						this.pointIds.Add(num3);
					}
					else
					{
						// TryParse leaves num3 at 0 on failure, so 0 is still added.
						this.pointIds.Add(num3);
					}
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
				num2 = text2.IndexOf('(');
				if (num2 > -1)
				{
					num2 = text2.IndexOf('(');
					text2 = text2.Remove(0, 1);
					text2 = text2.Remove(0, num2);
					text2 = text2.Trim();
					text2 = text2.Remove(0, 1);
					num2 = text2.IndexOf(')');
					int num4;
					if (int.TryParse(text2.Substring(0, num2), NumberStyles.Integer, CultureInfo.InvariantCulture, out num4))
					{
						this.pointIds.Add(num4);
					}
					else
					{
						this.pointIds.Add(num4);
					}
				}
			}
			else
			{
				// Open layout: target id as above, then start and end fields that each hold either
				// a value or a point reference.
				ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
				text2 = text2.Trim();
				text2 = text2.Remove(0, 1);
				int num5;
				if (int.TryParse(text2, out num5))
				{
					this.targetId = num5;
				}
				else
				{
					this.targetId = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
				text2 = text2.Trim();
				int num6 = text2.IndexOf('(');
				string text3 = string.Empty;
				if (num6 > -1)
				{
					num6 = text2.IndexOf('(');
					text2 = text2.Remove(0, 1);
					text2 = text2.Remove(0, num6);
					text2 = text2.Trim();
					// With the point marker the start is a point id; otherwise the field holds a
					// plain value.
					if (text2.Contains(StringResolver.Lookup(966140020)))
					{
						text2 = text2.Remove(0, 1);
						int num7;
						if (int.TryParse(text2, out num7))
						{
							this.startPointId = num7;
							this.pointIds.Add(num7);
						}
						else
						{
							// When the rest is not a bare integer, the id before ')' is used
							// instead and marks the dimension closed, leaving startPointId at -1.
							num6 = text2.IndexOf(')');
							string text4 = text2.Substring(0, num6);
							if (int.TryParse(text4, out num7))
							{
								this.closed = true;
								this.pointIds.Add(num7);
							}
							else
							{
								this.startPointId = -1.0;
							}
						}
						// Reads the still unconsumed next field, up to its first comma, for the
						// value inside its parentheses; the split below then consumes that field.
						text2 = text;
						num6 = text2.IndexOf(',');
						string text5 = text2.Substring(0, num6);
						num6 = text5.IndexOf('(');
						text5 = text5.Remove(0, num6);
						text5 = text5.Remove(0, 1);
						text5 = text5.Trim();
						num6 = text5.IndexOf(')');
						text5 = text5.Substring(0, num6);
						double num8;
						if (Utility.DoubleTryParse(text5, out num8))
						{
							this.startValue = num8;
						}
						else if (text2.Contains(StringResolver.Lookup(966140020)))
						{
							text5 = text5.Remove(0, 1);
							if (int.TryParse(text5, out num7))
							{
								this.pointIds.Add(num7);
							}
							else
							{
								this.startValue = -1.0;
							}
						}
						else
						{
							this.startValue = -1.0;
						}
						ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
					}
					else
					{
						// Strips through any further '(' and parses up to ')': 'L(2.5)', after the
						// first '(' is removed above, yields startValue 2.5.
						if (text2.IndexOf('(') > 0)
						{
							int num9 = text2.IndexOf('(');
							text2 = text2.Remove(0, num9);
							text2 = text2.Trim();
							text2 = text2.Remove(0, 1);
						}
						string text4 = text2;
						num6 = text2.IndexOf(')');
						if (num6 != -1)
						{
							text4 = text2.Substring(0, num6);
						}
						double num8;
						if (Utility.DoubleTryParse(text4, out num8))
						{
							this.startValue = num8;
						}
						else
						{
							this.startValue = -1.0;
						}
					}
				}
				// The end field is parsed the same way, filling endPointId, endValue and pointIds.
				ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
				num6 = text2.IndexOf('(');
				if (num6 > -1)
				{
					num6 = text2.IndexOf('(');
					text2 = text2.Remove(0, 1);
					text2 = text2.Remove(0, num6);
					text2 = text2.Trim();
					if (text2.Contains(StringResolver.Lookup(966140020)))
					{
						text2 = text2.Remove(0, 1);
						int num7;
						if (int.TryParse(text2, out num7))
						{
							this.endPointId = num7;
							this.pointIds.Add(num7);
						}
						else
						{
							num6 = text2.IndexOf(')');
							string text4 = text2.Substring(0, num6);
							if (int.TryParse(text4, out num7))
							{
								this.closed = true;
								this.pointIds.Add(num7);
							}
							else
							{
								this.endPointId = -1.0;
							}
						}
						text2 = text;
						num6 = text2.IndexOf(',');
						string text5 = text2.Substring(0, num6);
						num6 = text5.IndexOf('(');
						text5 = text5.Remove(0, num6);
						text5 = text5.Remove(0, 1);
						text5 = text5.Trim();
						num6 = text5.IndexOf(')');
						text5 = text5.Substring(0, num6);
						double num8;
						if (Utility.DoubleTryParse(text5, out num8))
						{
							this.endValue = num8;
						}
						else
						{
							this.endValue = -1.0;
						}
						ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
					}
					else
					{
						if (text2.IndexOf('(') > 0)
						{
							int num9 = text2.IndexOf('(');
							text2 = text2.Remove(0, num9);
							text2 = text2.Trim();
							text2 = text2.Remove(0, 1);
						}
						string text4 = text2;
						num6 = text2.IndexOf(')');
						if (num6 != -1)
						{
							text4 = text2.Substring(0, num6);
						}
						double num8;
						if (Utility.DoubleTryParse(text4, out num8))
						{
							this.endValue = num8;
						}
						else
						{
							this.endValue = -1.0;
						}
					}
				}
				else if (num6 == -1 && text2.Contains(StringResolver.Lookup(966140020)))
				{
					text2 = text2.Remove(0, 1);
					num6 = text2.IndexOf(')');
					text2 = text2.Substring(0, num6);
					int num10;
					if (int.TryParse(text2, out num10))
					{
						this.startPointId = num10;
					}
					else
					{
						this.startPointId = -1.0;
					}
					// Added even when the parse failed, in which case num10 is 0.
					this.pointIds.Add(num10);
					text2 = text;
					num6 = text2.IndexOf(',');
					string text5 = text2.Substring(0, num6);
					num6 = text5.IndexOf('(');
					text5 = text5.Remove(0, num6);
					text5 = text5.Remove(0, 1);
					text5 = text5.Trim();
					num6 = text5.IndexOf(')');
					if (num6 != -1)
					{
						text5 = text5.Substring(0, num6);
					}
					int num11 = text5.IndexOf('(');
					text5 = text5.Remove(0, num11 + 1);
					text5 = text5.Trim();
					double num8;
					if (Utility.DoubleTryParse(text5, out num8))
					{
						this.endValue = num8;
					}
					else
					{
						this.endValue = -1.0;
					}
					ValueTextHelper.SplitTopLevelComma(ref text, ref text3);
					// Takes the end point id from the remaining text after its first character, up
					// to ')'.
					text3 = text.Remove(0, 1);
					int num12 = text3.IndexOf(')');
					text3 = text3.Substring(0, num12);
					int num13;
					if (int.TryParse(text3, out num13))
					{
						this.endPointId = num13;
					}
					else
					{
						this.endPointId = -1.0;
					}
					this.pointIds.Add(num13);
					ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
					text2 = text.Trim();
				}
			}
			// The last field must equal the hidden token exactly after trimming; anything else
			// leaves the dimension visible.
			ValueTextHelper.SplitTopLevelComma(ref text, ref text2);
			text2 = text2.Trim();
			if (text2 == StringResolver.Lookup(966188656))
			{
				this.isHidden = true;
			}
			else
			{
				this.isHidden = false;
			}
			this.resolved = false;
			// Parsing stops at Parsed with resolved false, so a second call is needed to look up
			// the target and points.
			this.state = ParseState.Parsed;
			return;
		}
		case ParseState.Parsed:
		{
			// Closed dimensions always load their points; elements that are not ControlPoints
			// become null entries through the as cast.
			if (this.closed)
			{
				this.target = this.FindElement(this.targetId, this.sourceLine);
				this.points = new List<ControlPoint>();
				for (int i = 0; i < this.pointIds.Count; i++)
				{
					int num14 = this.pointIds[i];
					object element = this.FindElement(num14, this.sourceLine);
					this.points.Add(element as ControlPoint);
				}
			}
			else
			{
				this.target = this.FindElement(this.targetId, this.sourceLine);
				if (this.startPointId > 0.0 && this.endPointId > 0.0)
				{
					this.points = new List<ControlPoint>();
					for (int i = 0; i < this.pointIds.Count; i++)
					{
						int num15 = this.pointIds[i];
						object element = this.FindElement(num15, this.sourceLine);
						this.points.Add(element as ControlPoint);
					}
				}
			}
			// Without a target the state stays Parsed and resolved stays false, so the next call
			// retries the lookup.
			if (this.target != null)
			{
				this.resolved = true;
				this.state = ParseState.Resolved;
				return;
			}
			break;
		}
		case ParseState.Resolved:
			// Restores the flag cleared at the top of the method.
			this.resolved = true;
			return;
		}
	}

	/// <summary>
	/// The target is written first so its record number can go into this record; a target of any
	/// other type leaves -1. Returns the number BeginRecord assigns to this record.
	/// </summary>
	internal int Write()
	{
		int num = -1;
		object entity = this.target;
		if (entity is RunSegmentParser)
		{
			num = (entity as RunSegmentParser).PrintReport();
		}
		else if (entity is ImportedCurve)
		{
			num = (entity as ImportedCurve).Save();
		}
		else if (entity is GroupLoader)
		{
			num = (entity as GroupLoader).Print();
		}
		else if (entity is ParsedSolidItem)
		{
			num = (entity as ParsedSolidItem).PrintSummary();
		}
		else if (entity is PairedVectorTask)
		{
			PairedVectorTask task = entity as PairedVectorTask;
			if (this.points != null)
			{
				// The first two points set the task's vectors before it runs.
				task.SetVectors(this.points[0].GetPosition(), this.points[1].GetPosition());
			}
			num = task.Execute(false);
		}
		else if (entity is Arc2)
		{
			num = (entity as Arc2).Write();
		}
		else if (entity is Cylinder)
		{
			num = (entity as Cylinder).Write();
		}
		else if (entity is PlaneEntity)
		{
			num = (entity as PlaneEntity).WriteSummary();
		}
		string text = string.Empty;
		if (this.isHidden)
		{
			// Uses the same token that ResolveState compares the last field against.
			text = StringResolver.Lookup(966188656);
		}
		else
		{
			text = StringResolver.Lookup(966188646);
		}
		string text2 = string.Empty;
		int num2;
		if (this.closed)
		{
			string text3 = StringResolver.Lookup(966214535);
			List<int> list = new List<int>();
			int count = this.points.Count;
			for (int i = 0; i < count; i++)
			{
				// Each point is written as the index ControlPoint.GetIndex gives for its position;
				// only the first two reach the format, so at least two are needed.
				int pointIndex = ControlPoint.GetIndex(this.points[i].GetPosition());
				list.Add(pointIndex);
			}
			string text4 = string.Empty;
			ValueTextHelper.AppendPrefixedIntList(list, ref text4);
			num2 = ModelExporter.BeginRecord(StringResolver.Lookup(966214505), ref text2);
			string text5 = string.Format(StringResolver.Lookup(966214513), new object[]
			{
				num,
				list[0],
				list[1],
				text,
				text3
			});
			text2 += text5;
		}
		else if (this.points != null)
		{
			List<int> list = new List<int>();
			int count = this.points.Count;
			for (int i = 0; i < count; i++)
			{
				int pointIndex = ControlPoint.GetIndex(this.points[i].GetPosition());
				list.Add(pointIndex);
			}
			string text3 = StringResolver.Lookup(966214484);
			// Invariant culture keeps the decimal separator the same whatever the user's locale.
			string start = this.startValue.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat);
			string end = this.endValue.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat);
			num2 = ModelExporter.BeginRecord(StringResolver.Lookup(966214505), ref text2);
			string text5 = string.Format(StringResolver.Lookup(966214438), new object[]
			{
				num,
				start,
				end,
				text,
				text3,
				list[0],
				list[1]
			});
			text2 += text5;
		}
		else
		{
			string text3 = StringResolver.Lookup(966207301);
			string start = this.startValue.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat);
			string end = this.endValue.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat);
			num2 = ModelExporter.BeginRecord(StringResolver.Lookup(966214505), ref text2);
			string text5 = string.Format(StringResolver.Lookup(966214387), new object[]
			{
				num,
				start,
				end,
				text,
				text3
			});
			text2 += text5;
		}
		// The whole record goes out as one line.
		ModelExporter.GetOutput().WriteLine(text2);
		return num2;
	}

	internal double GetStartValue()
	{
		return this.startValue;
	}

	internal double GetEndValue()
	{
		return this.endValue;
	}

	/// <summary>
	/// True for closed dimensions, which Write emits with point indices instead of values.
	/// </summary>
	public bool IsPointBased()
	{
		return this.closed;
	}

	internal List<ControlPoint> GetPoints()
	{
		return this.points;
	}
}
