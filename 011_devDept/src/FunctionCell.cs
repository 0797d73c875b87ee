/*
 * Links a point element to a direction element. Reset parses two reference numbers from Text and
 * then, one stage per call, resolves them to a CartesianPointData and a DirectionStepEntity.
 * Export writes the cell either through an ArrayCell or as a record built from the start point and
 * the direction from start to end.
 */
using System;
using System.Collections.Generic;
using System.Resources;

internal sealed class FunctionCell : Element2
{
	private int leftIndex;

	private int rightIndex;

	internal CartesianPointData leftNode;

	internal DirectionStepEntity rightNode;

	/// <summary>
	/// Export reads startPoint and endPoint, which are set only by the (start, end) constructor and
	/// by SetCoords.
	/// </summary>
	private double[] startPoint;

	private double[] endPoint;

	internal FunctionCell(int id, string type, string text, Dictionary<int, Element2> elements, ref int count, bool flag)
		: base(id, type, text, elements, ref count, flag)
	{
		leftIndex = -1;
		rightIndex = -1;
		Reset(elements, flag);
	}

	public FunctionCell(double[] start, double[] end)
	{
		startPoint = start;
		endPoint = end;
	}

	/// <summary>
	/// Builds both nodes directly, leaving the parse indices at 0 and the coordinates unset.
	/// </summary>
	internal FunctionCell(double[] point, double magnitude, double[] direction)
	{
		leftNode = new CartesianPointData(point);
		rightNode = new DirectionStepEntity(ref magnitude, ref direction);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		Visited = false;
		switch (Kind)
		{
		case ParseState2.Unparsed:
		{
			string remaining = Text;
			int markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
			while (markerIndex > -1)
			{
				remaining = remaining.Remove(0, 1);
				markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
			}
			markerIndex = remaining.IndexOf(StringResources.GetString(923163380));
			while (markerIndex > -1)
			{
				remaining = remaining.Remove(markerIndex, 1);
				markerIndex = remaining.IndexOf(StringResources.GetString(923163380));
			}
			string token = string.Empty;
			StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
			token = token.Trim();
			// The leading character of each reference token is dropped before parsing; a failed
			// parse stores −1.
			token = token.Remove(0, 1);
			int parsedIndex;
			if (int.TryParse(token, out parsedIndex))
			{
				leftIndex = parsedIndex;
			}
			else
			{
				leftIndex = -1;
			}
			StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			if (int.TryParse(token, out parsedIndex))
			{
				rightIndex = parsedIndex;
			}
			else
			{
				rightIndex = -1;
			}
			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
			leftNode = Element2.Find(leftIndex, elements) as CartesianPointData;
			rightNode = Element2.Find(rightIndex, elements) as DirectionStepEntity;
			// Both nodes must be found with the right types. Otherwise Kind stays Parsed and a
			// later Reset retries.
			if (leftNode != null && rightNode != null)
			{
				Visited = true;
				Kind = ParseState2.Resolved;
			}
			break;
		case ParseState2.Resolved:
			Visited = true;
			break;
		}
	}

	internal void SetCoords(double[] start, double[] end)
	{
		startPoint = start;
		endPoint = end;
	}

	internal int Export(StepExporter exporter, bool asArray)
	{
		int result = -1;
		if (asArray)
		{
			result = new ArrayCell(new GeometryEntry(this), startPoint, endPoint, true)
			{
				isAligned = true
			}.WriteDimension(exporter);
		}
		else
		{
			string record = string.Empty;
			int directionId = -1;
			double[] directionComponents = new double[3];
			// The direction is end minus start and is not normalized. Start (1, 2, 3) and end (4,
			// 6, 3) give (3, 4, 0).
			ComputeDirection(startPoint, endPoint, ref directionComponents);
			// The direction and the point are written first because the cell's record refers to
			// their ids.
			DirectionStepEntity.Export(directionComponents, ref directionId, exporter);
			int pointId = CartesianPointData.Write(startPoint, exporter);
			record = string.Empty;
			// WriteEntity fills record with the entity's header and returns its id. The formatted
			// ids are appended before the finished line is written.
			result = exporter.WriteEntity(StringResources.GetString(923144817), ref record);
			string str = string.Format(StringResources.GetString(923165189), pointId, directionId);
			record += str;
			exporter.GetWriter().WriteLine(record);
		}
		return result;
	}

	private void ComputeDirection(double[] start, double[] end, ref double[] direction)
	{
		double dx = end[0] - start[0];
		double dy = end[1] - start[1];
		double dz = end[2] - start[2];
		direction[0] = dx;
		direction[1] = dy;
		direction[2] = dz;
	}
}
