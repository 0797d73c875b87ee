/*
 * Checks a triangulation held in ContourData. CheckConsistency walks the three edges of every
 * cell. It tests each cell's orientation, checks that twin links come back to the starting edge,
 * and checks that neighbours agree on shared vertices. CheckFaceOrder runs an in-circle test on
 * pairs of adjacent cells. It skips pairs that touch the three infinite vertices and, in strict
 * mode, constrained edges. Both checks clear the global validation flag and restore its saved
 * value before they return. They log through MessageQueue only when it is enabled, and they return
 * true only when no error was counted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;
internal static class MeshValidator
{
	/// <summary>
	/// One predicate set, created once and shared by both checks.
	/// </summary>
	private static StrategyFactory predicates = StrategyFactory.Create();
	public static bool CheckConsistency(ContourData data)
	{
		Edge3 edge = default(Edge3);
		Edge3 twin = default(Edge3);
		Edge3 back = default(Edge3);
		IEntityCollection<LogMessage> log = MessageQueue.GetInstance();
		bool previousFlag = ValidationOptions.GetGlobalFlag();
		ValidationOptions.SetGlobalFlag(false);
		int errors = 0;
		foreach (GraphNode2 cell in data.Cells)
		{
			edge.Cell = cell;
			edge.Edge = 0;
			while (edge.Edge < 3)
			{
				TaggedPlanePoint next = edge.GetNextVertex();
				TaggedPlanePoint previous = edge.GetPreviousVertex();
				if (edge.Edge == 0)
				{
					TaggedPlanePoint vertex = edge.GetVertex();
					// Tested on edge 0 only, so each cell's orientation is checked once. A zero or
					// negative area counts as an error.
					if (predicates.TriangleArea(next, previous, vertex) <= 0d)
					{
						if (MessageQueue.IsEnabled())
						{
							log.MoveEntry(string.Format(StringResources.GetString(923150402), (object)cell.level), StringResources.GetString(923150357));
						}
						errors++;
					}
				}
				edge.MoveToTwin(ref twin);
				// A twin in a cell of level -1 gets no further checks.
				if (twin.Cell.level != -1)
				{
					twin.MoveToTwin(ref back);
					// Going to the twin and back must return to the same cell and edge index. A
					// mismatch always counts as an error. It is logged only when the cell matches
					// and just the edge index differs.
					if ((object)edge.Cell != (object)back.Cell || edge.Edge != back.Edge)
					{
						if ((object)edge.Cell == (object)back.Cell && MessageQueue.IsEnabled())
						{
							log.MoveEntry(StringResources.GetString(923150322), StringResources.GetString(923150357));
						}
						errors++;
					}
					TaggedPlanePoint twinNext = twin.GetNextVertex();
					TaggedPlanePoint twinPrevious = twin.GetPreviousVertex();
					// Neighbours run along a shared edge in opposite directions. So this edge's
					// next vertex must equal the twin's previous vertex, and the other way round.
					if ((PlanePoint)next != (PlanePoint)twinPrevious || (PlanePoint)previous != (PlanePoint)twinNext)
					{
						if (MessageQueue.IsEnabled())
						{
							log.MoveEntry(StringResources.GetString(923150245), StringResources.GetString(923150357));
						}
						errors++;
					}
				}
				edge.Edge++;
			}
		}
		// Vertices whose tag has no cell are logged after the cell pass. They do not add to
		// errors, so they never change the result.
		data.MapVertices();
		foreach (TaggedPlanePoint vertex in data.Vertices.Values)
		{
			if (vertex.tag.Cell == null && MessageQueue.IsEnabled())
			{
				log.MoveEntry(StringResources.GetString(923150188) + vertex.Id.ToString() + StringResources.GetString(923150170), StringResources.GetString(923150357));
			}
		}
		ValidationOptions.SetGlobalFlag(previousFlag);
		return errors == 0;
	}
	public static bool CheckFaceOrder(ContourData data)
	{
		return CheckFaceOrder(data, false);
	}
	public static bool CheckFaceOrderStrict(ContourData data)
	{
		return CheckFaceOrder(data, true);
	}
	private static bool CheckFaceOrder(ContourData data, bool strict)
	{
		Edge3 edge = default(Edge3);
		Edge3 twin = default(Edge3);
		CursorState attribute = default(CursorState);
		IEntityCollection<LogMessage> log = MessageQueue.GetInstance();
		bool previousFlag = ValidationOptions.GetGlobalFlag();
		ValidationOptions.SetGlobalFlag(false);
		int errors = 0;
		TaggedPlanePoint superA = data.InfVertex1;
		TaggedPlanePoint superB = data.InfVertex2;
		TaggedPlanePoint superC = data.InfVertex3;
		foreach (GraphNode2 cell in data.Cells)
		{
			edge.Cell = cell;
			edge.Edge = 0;
			while (edge.Edge < 3)
			{
				TaggedPlanePoint next = edge.GetNextVertex();
				TaggedPlanePoint previous = edge.GetPreviousVertex();
				TaggedPlanePoint vertex = edge.GetVertex();
				edge.MoveToTwin(ref twin);
				TaggedPlanePoint opposite = twin.GetVertex();
				// Every interior edge is reached from both sides. Requiring the lower level on
				// this side tests each pair at most once, and pairs with equal levels are never
				// tested. Boundary cells, level -1 twins and any pair touching one of the three
				// infinite vertices are skipped.
				bool isCandidate = edge.Cell.level < twin.Cell.level && !Edge3.IsBoundaryCell(twin.Cell) && twin.Cell.level != -1 && (PlanePoint)next != (PlanePoint)superA && (PlanePoint)next != (PlanePoint)superB && (PlanePoint)next != (PlanePoint)superC && (PlanePoint)previous != (PlanePoint)superA && (PlanePoint)previous != (PlanePoint)superB && (PlanePoint)previous != (PlanePoint)superC && (PlanePoint)vertex != (PlanePoint)superA && (PlanePoint)vertex != (PlanePoint)superB && (PlanePoint)vertex != (PlanePoint)superC && (PlanePoint)opposite != (PlanePoint)superA && (PlanePoint)opposite != (PlanePoint)superB && (PlanePoint)opposite != (PlanePoint)superC;
				// In strict mode on constrained data, an edge whose constraint index is not -1 is
				// exempt.
				if ((strict && data.HasConstraints) & isCandidate)
				{
					edge.GetAttribute(ref attribute);
					if (attribute.Edge.ConstraintIndex != -1)
					{
						isCandidate = false;
					}
				}
				// A positive in-circle value for the twin's opposite vertex counts as an error.
				if (isCandidate && predicates.InCircle(next, previous, vertex, opposite) > 0d)
				{
					if (MessageQueue.IsEnabled())
					{
						log.MoveEntry(string.Format(StringResources.GetString(923150114), (object)edge.Cell.level, (object)twin.Cell.level), StringResources.GetString(923150057));
					}
					errors++;
				}
				edge.Edge++;
			}
		}
		ValidationOptions.SetGlobalFlag(previousFlag);
		return errors == 0;
	}
}

