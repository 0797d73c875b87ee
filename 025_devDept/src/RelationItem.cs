/*
 * A relation record that links two other parsed records and exports the link. ClearDirty advances
 * a three-step state. In GotIt it parses two owner handles out of Expression; in
 * CastInstDimProperties it looks both up in the shared record dictionary; once both are found it
 * moves to Complete with IsDirty true. WriteReport then exports the left record by its concrete
 * type and writes two entity lines, the second referring to the left record's handle and to the
 * first line's handle.
 */
using System;
using System.IO;
using System.Collections.Generic;

internal sealed class RelationItem : ParsedRecord
{
	int secondOwnerHandle;
	int firstOwnerHandle;
	internal ParsedRecord left;
	internal ParsedRecord right;

	/// <summary>
	/// Initializes a new instance of the RelationItem class.
	/// </summary>
	internal RelationItem(int handle, string type, string name, Dictionary<int, ParsedRecord> allRecords, ref int bytesRead, bool deleted)
		: base(handle, type, name, allRecords, ref bytesRead, deleted)
	{
		// Handles start at -1 and owners at null, then ClearDirty runs once to parse Expression.
		// The lookup step waits for a later ClearDirty call, when the other records may exist.
		firstOwnerHandle = -1;
		secondOwnerHandle = -1;
		left = null;
		right = null;
		ClearDirty(allRecords, deleted);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> allObjs, bool deleted)
	{
		IsDirty = false;
		string seek;
		int n1, n2, r;

		switch(Kind)
		{
			case ParseState.GotIt:
				seek = Expression;
				
				n1 = seek.IndexOf(StringLookup.GetString(1159768709));
				n2 = seek.IndexOf(StringLookup.GetString(1159768733));
				// Takes the text between the two markers, so the first marker must come before the
				// second.
				string blocAssociation = seek.Substring(n1 + 1, n2 - n1 - 1);
				
				string blocFirstPlaneOwner = string.Empty;
				// Each token is parsed in turn and overwrites firstOwnerHandle, so the last token
				// decides. A token that fails to parse after trimming and dropping its first
				// character sets -1.
				while (blocAssociation.Length > 0)
				{
					TextScanner.NextToken(ref blocAssociation, ref blocFirstPlaneOwner);
					blocFirstPlaneOwner = blocFirstPlaneOwner.Trim();
					blocFirstPlaneOwner = blocFirstPlaneOwner.Remove(0, 1);
					if (int.TryParse(blocFirstPlaneOwner, out r))
						firstOwnerHandle = r;
					else
						firstOwnerHandle = -1;
				}
				
				// Drops everything through the second marker, then everything through the next
				// marker, leaving text whose first token carries the second handle.
				seek = seek.Remove (0, n2 + 1);

				int x = seek.IndexOf (StringLookup.GetString(1159775992));
				seek=seek.Remove(0, x+1);
				
				seek = seek.Trim();
				string blocSecondPlaneOwner = string.Empty;
				TextScanner.NextToken(ref seek, ref blocSecondPlaneOwner);
				blocSecondPlaneOwner = blocSecondPlaneOwner.Trim();
				blocSecondPlaneOwner = blocSecondPlaneOwner.Remove(0,1);
				if (int.TryParse (blocSecondPlaneOwner, out r))
					secondOwnerHandle = r;
				else
					secondOwnerHandle = -1;

				IsDirty = false;
				Kind = ParseState.CastInstDimProperties;
				break;

			case ParseState.CastInstDimProperties:
				left = FindByIndex(firstOwnerHandle, allObjs);
				right = FindByIndex(secondOwnerHandle, allObjs);

				// Until both handles resolve, the state stays here with IsDirty false, and each
				// later call repeats the lookup.
				if (right != null && left != null)
				{
					IsDirty = true;
					Kind = ParseState.Complete;
				}
				break;


			case ParseState.Complete:
				IsDirty = true;
				break;
		}
	}


	internal int WriteReport(StepExporter session)
	{
		int ownerHandle = -1;

		// Types are tested in this order and the first match does the export. A null left or an
		// unlisted type leaves ownerHandle at -1.
		if (left is LeafNodeE)
			ownerHandle = (left as LeafNodeE).Export(session);
		else if (left is LeafNodeF)
			ownerHandle = (left as LeafNodeF).Export(session);
		else if (left is AngleDimension)
			ownerHandle = (left as AngleDimension).Export(session);
		else if (left is LeafNodeG)
			ownerHandle = (left as LeafNodeG).Export(session);
		else if (left is SplineSegment)
			ownerHandle = (left as SplineSegment).Describe(session);
		else if (left is LeafNodeH)
			ownerHandle = (left as LeafNodeH).Export(session);
		else if (left is LeafNodeI)
			ownerHandle = (left as LeafNodeI).Export(session);
		else if (left is LeafNodeJ)
			ownerHandle = (left as LeafNodeJ).Export(session);
		else if (left is LeafNodeK)
			ownerHandle = (left as LeafNodeK).Export(session);
		else if (left is LeafNodeC)
			ownerHandle = (left as LeafNodeC).Export(session);
		else if (left is DimensionEntry)
			ownerHandle = (left as DimensionEntry).WriteCommand(session);
		else if (left is LeafNodeD)
			ownerHandle = (left as LeafNodeD).Export(session);
		else if (left is PlaneRecord)
			ownerHandle = (left as PlaneRecord).WriteRecord(session);
		else if (left is BlockDimension)
			ownerHandle = (left as BlockDimension).Export(session);
		else if (left is CurveDimension)
			ownerHandle = (left as CurveDimension).Export(session, false);
		else if (left is LeafNodeL)
			ownerHandle = (left as LeafNodeL).Export(session);
		else if (left is LeafNodeM)
			ownerHandle = (left as LeafNodeM).Export(session);

		string header = string.Empty;
		// The header entity is written first so its handle can be placed in the second line.
		int headerHandle = session.WriteEntity(StringLookup.GetString(1159833147), ref header);
		StreamWriter stream = session.GetWriter();
		stream.WriteLine(header);

		string line = string.Empty;
		int bytesWritten = session.WriteEntity(StringLookup.GetString(1159833248), ref line);
		line += string.Format(StringLookup.GetString(1159833310), ownerHandle, headerHandle);
		stream.WriteLine(line);

		// Returns the value produced by the second WriteEntity call, not the header's.
		return bytesWritten;
	}
}
