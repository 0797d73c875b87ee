/*
 * Walks every cell of a ContourData and yields an IndexTriple2 for each cell edge it keeps.
 * componenteCorrente holds the current cell and its edge index 0 to 2, and it moves to the next
 * cell from enumEnt after edge 2. Each triple carries the next and previous vertex ids of that
 * edge and the recordCount of the edge's attribute.
 */
using System.Collections;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

internal sealed class PairEnumerator : IEnumerator<IndexTriple2>
{
	IEnumerator<GraphNode2> enumEnt;
	Edge3 componenteCorrente;
	Edge3 segmentoVelocita;
	CursorState blocco;
	IndexTriple2 velFine;

	/// <summary>
	/// Primes the enumerator on the first cell at edge 0, so MoveNext can start without a separate
	/// first step.
	/// </summary>
	public PairEnumerator(ContourData velativo)
	{
		enumEnt = velativo.Cells.GetEnumerator();
		enumEnt.MoveNext();
		componenteCorrente.Cell = enumEnt.Current;
		componenteCorrente.Edge = 0;
	}

	TaggedPlanePoint vel1, vel2;

	public IndexTriple2 Current { get { return velFine; } }

	public void Dispose()
	{
		enumEnt.Dispose();
	}

	object IEnumerator.Current { get { return velFine; } }

	public bool MoveNext()
	{
		if (componenteCorrente.Cell == null)
		{
			return false;
		}

		velFine = null;

		while (velFine == null)
		{
			// An edge index of 3 means all three edges of the cell are done.
			if (componenteCorrente.Edge == 3)
			{
				if (enumEnt.MoveNext())
				{
					componenteCorrente.Cell = enumEnt.Current;
					componenteCorrente.Edge = 0;
				}
				else
				{
					return false;
				}
			}

			componenteCorrente.MoveToTwin(ref segmentoVelocita);

			// A triple is emitted only from the side with the lower level, or when there is no
			// neighbour (-1), so each shared pair is reported once.
			if (componenteCorrente.Cell.level < segmentoVelocita.Cell.level || segmentoVelocita.Cell.level == -1)
			{
				vel1 = componenteCorrente.GetNextVertex();
				vel2 = componenteCorrente.GetPreviousVertex();

				componenteCorrente.GetAttribute(ref blocco);

				velFine = new IndexTriple2(vel1.Id, vel2.Id, blocco.Edge.recordCount);
			}
			// The index advances whether or not a triple was produced, so the loop keeps scanning
			// until one is emitted or the cells run out.
			componenteCorrente.Edge++;
		}
		return true;
	}

	public void Reset()
	{
		enumEnt.Reset();
	}
}
