/*
 * Plane point carrying one Body edge reference. EnumerateEdges yields lazily from that edge,
 * stepping by GetPrevious().GetNext() until an edge with the start edge's index comes back, so a
 * cycle that never returns to that index never ends. A null Edge throws once enumeration begins.
 */
using System.Collections.Generic;
using System.Diagnostics;

	internal sealed class VertexFan : PlanePoint
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Body Edge;
        public VertexFan(double x, double y) : base(x, y)
        {
        }
        public VertexFan(double x, double y, Body vertex) : base(x, y)
        {
            Edge = vertex;
        }
        public Body GetEdge()
        {
            return Edge;
        }
        public void SetEdge(Body vertex)
        {
            Edge = vertex;
        }
        public IEnumerable<Body> EnumerateEdges()
        {
            Body current = GetEdge();

			int startVertexA = current.GetIndex();

			do
            {
                yield return current;
				current = current.GetPrevious().GetNext();

			} while (current.GetIndex() != startVertexA);
        }
        public override string ToString()
        {
            return string.Format(StringResources.GetString(923196704), Id);
        }
    }
