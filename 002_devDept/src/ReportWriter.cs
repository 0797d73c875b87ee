/*
 * Writes a fixed sequence of labeled lines to the exporter's shared writer.
 * GeometryExporter.WriteLabel returns an id for each line, and later lines are formatted with
 * earlier ids, which links the entries to one another. WriteReport records the caller's key
 * against one entry's id and returns the id of another entry. WriteSummary adds a single line
 * linking two ids.
 */
using System.Collections;
using System.IO;

sealed class ReportWriter
{
    public ReportWriter()
    {
    }

    /// <summary>
    /// Returns 0 and leaves ids unchanged when there is no writer. Hashtable.Add throws if the key
    /// is already present, so each key can be reported only once per table.
    /// </summary>
    internal static int WriteReport(string name, int key, ref Hashtable ids)
    {
        StreamWriter writer = GeometryExporter.GetWriter();
        if (writer == null)
        {
            return 0;
        }

        // The header line is a label followed by a fixed suffix with no format arguments. Its id
        // is referenced by the next three entries.
        string header = string.Empty;
        int headerId = GeometryExporter.WriteLabel(StringTable.Get(-908879526), ref header);
        header += StringTable.Get(-908879427);
        writer.WriteLine(header);

        WriteEntry(writer, -908879378, -908879826, headerId);

        string context = string.Empty;
        int contextId = GeometryExporter.WriteLabel(StringTable.Get(-908879872), ref context);
        // The context line's label text is itself format argument 0, and the header id is argument
        // 1.
        context = string.Format(StringTable.Get(-908879767), context, headerId);
        writer.WriteLine(context);

        int definitionId = WriteEntry(writer, -908879790, -908879689, headerId);
        // The name is embedded twice, wrapped and separated by table strings, and passed as one
        // argument.
        string quotedName = StringTable.Get(-908941060) + name + StringTable.Get(-908957264) + name + StringTable.Get(-908941060);
        int productId = WriteEntry(writer, -908879719, -908879736, quotedName, definitionId);
        int shapeId = WriteEntry(writer, -908879637, -908878040, productId);
        int originId = WriteEntry(writer, -908878076);
        int axisId = WriteEntry(writer, -908877977, -908877889, productId);
        WriteEntry(writer, -908877918, -908877825, originId, axisId);
        int placementId = WriteEntry(writer, -908877849, -908877879, shapeId, contextId);
        // The key is mapped to the placement entry's id before the rest of the entries are
        // written.
        ids.Add(key, placementId);

        int resultId = WriteEntry(writer, -908878289, -908878321, placementId);
        int directionId = WriteEntry(writer, -908878214);
        int frameId = WriteEntry(writer, -908878265, -908878321, directionId);
        WriteEntry(writer, -908878170, -908878081, frameId, shapeId);
        int pointId = WriteEntry(writer, -908878101);
        int itemId = WriteEntry(writer, -908878138, -908878538, pointId);

        string skipped = string.Empty;
        GeometryExporter.WriteLabel(StringTable.Get(-908878554), ref skipped);

        int locationId = WriteEntry(writer, -908878482);
        int refDirectionId = WriteEntry(writer, -908878411, -908878425, locationId);
        int axisDirectionId = WriteEntry(writer, -908878445);
        int placementAxisId = WriteEntry(writer, -908878345, -908878372, axisDirectionId, refDirectionId);
        WriteEntry(writer, -908878386, -908878372, placementAxisId, itemId);
        int firstItemId = WriteEntry(writer, -908878800);
        int secondItemId = WriteEntry(writer, -908878833);
        // These two entries share a label and format and differ only in their item and final
        // reference. One ties to the placement entry, the other to the frame entry.
        WriteEntry(writer, -908878756, -908878666, placementAxisId, firstItemId, placementId);
        WriteEntry(writer, -908878756, -908878666, placementAxisId, secondItemId, frameId);
        int unitId = WriteEntry(writer, -908878689);
        int lengthUnitId = WriteEntry(writer, -908878593);
        int unitContextId = WriteEntry(writer, -908878627, -908878372, unitId, lengthUnitId);
        int uncertaintyId = WriteEntry(writer, -908881092);
        WriteEntry(writer, -908881123, -908881031, unitContextId, itemId, uncertaintyId);
        int representationId = WriteEntry(writer, -908881056);
        // The last four entries share a label key, and each references the unit context and its
        // own freshly written entry. Only the first of them takes both the shape and the placement
        // ids.
        WriteEntry(writer, -908880969, -908881021, unitContextId, representationId, shapeId, placementId);
        int relationshipId = WriteEntry(writer, -908880927);
        WriteEntry(writer, -908880969, -908878666, unitContextId, relationshipId, shapeId);
        int secondRelationshipId = WriteEntry(writer, -908881368);
        WriteEntry(writer, -908880969, -908878666, unitContextId, secondRelationshipId, frameId);
        int thirdRelationshipId = WriteEntry(writer, -908881298);
        WriteEntry(writer, -908880969, -908878666, unitContextId, thirdRelationshipId, productId);
        // Returns the id of the entry written right after the placement, not the placement id
        // stored in ids.
        return resultId;
    }

    /// <summary>
    /// Writes one labeled line with the two ids formatted through a table format string also used
    /// in WriteReport.
    /// </summary>
    internal static void WriteSummary(int first, int second)
    {
        string line = string.Empty;
        GeometryExporter.WriteLabel(StringTable.Get(-908881222), ref line);
        line += string.Format(StringTable.Get(-908878372), first, second);
        GeometryExporter.GetWriter().WriteLine(line);
    }

    /// <summary>
    /// This overload writes only the label and returns its id.
    /// </summary>
    private static int WriteEntry(StreamWriter writer, int labelKey)
    {
        string line = string.Empty;
        int id = GeometryExporter.WriteLabel(StringTable.Get(labelKey), ref line);
        writer.WriteLine(line);
        return id;
    }

    /// <summary>
    /// Appends the formatted arguments to the label and returns the label's id, so callers can pass
    /// it into later entries.
    /// </summary>
    private static int WriteEntry(StreamWriter writer, int labelKey, int formatKey, params object[] args)
    {
        string line = string.Empty;
        int id = GeometryExporter.WriteLabel(StringTable.Get(labelKey), ref line);
        line += string.Format(StringTable.Get(formatKey), args);
        writer.WriteLine(line);
        return id;
    }
}
