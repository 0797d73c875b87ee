using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using devDept.Geometry;
using devDept.Serialization;

internal sealed class ReportTable : Element2
{
    internal ReferenceList2 target;

    public List<ModelWrapper> rows;

    private int targetId;

    /// <summary>
    /// targetId of -1 means no reference yet; it stays -1 when the id token is not a number.
    /// </summary>
    internal ReportTable(int key, string numberInFile, string data, Dictionary<int, Element2> dataContainer, ref int traceLevel, bool skipAxisDefinition) : base(key, numberInFile, data, dataContainer, ref traceLevel, skipAxisDefinition)
    {
        targetId = -1;
        target = null;
        Reset(dataContainer, skipAxisDefinition);
    }

    /// <summary>
    /// Only this constructor creates rows, so WriteTable needs an instance built this way.
    /// </summary>
    public ReportTable()
    {
        rows = new List<ModelWrapper>();
        target = null;
    }

    internal override void Reset(Dictionary<int, Element2> dataContainer, bool skipAxisDefinition)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                string text = Text;
                int index = text.IndexOf(StringResources.GetString(923163388));
                // Removes one leading character per match until the string no longer contains the
                // first marker at all.
                while (index > -1)
                {
                    text = text.Remove(0, 1);
                    index = text.IndexOf(StringResources.GetString(923163388));
                }
                index = text.IndexOf(StringResources.GetString(923163380));
                while (index > -1)
                {
                    text = text.Remove(index, 1);
                    index = text.IndexOf(StringResources.GetString(923163380));
                }
                string token = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref text, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                int id;
                if (int.TryParse(token, out id))
                {
                    targetId = id;
                }
                else
                {
                    targetId = -1;
                }
                Visited = false;
                Kind = ParseState2.Parsed;
                return;
            // The target is looked up by id once every entity has been read; it stays Parsed until
            // a ReferenceList2 with that id exists.
            case ParseState2.Parsed:
                target = Element2.Find(targetId, dataContainer) as ReferenceList2;
                if (target != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                return;
            case ParseState2.Resolved:
                Visited = true;
                return;
        }
    }

    /// <summary>
    /// Writes one table per sheet, then one sheet entity that points to it; each sheet id is added
    /// to ids and lastId ends as the last one.
    /// </summary>
    internal void WriteSheet(string name, List<int> ids, ref int lastId, StepExporter exporter)
    {
        const int sheetCount = 1;
        List<int> tableIds = new List<int>();
        StreamWriter writer = exporter.GetWriter();
        try
        {
            for (int i = 0; i < sheetCount; i++)
            {
                int tableId = 0;
                WriteTable(ref tableId, exporter);
                tableIds.Add(tableId);
            }
            foreach (int tableId in tableIds)
            {
                string line = string.Empty;
                int id = exporter.WriteEntity(StringResources.GetString(923166496), ref line);
                line += string.Format(StringResources.GetString(923166476), name, tableId);
                writer.WriteLine(line);
                lastId = id;
                ids.Add(id);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Writes the rows first so that their entity ids exist before the table line refers to them.
    /// </summary>
    private void WriteTable(ref int id, StepExporter exporter)
    {
        List<int> rowIds = new List<int>();
        int rowId = 0;
        foreach (ModelWrapper row in rows)
        {
            row.WriteElements(ref rowId, exporter);
            rowIds.Add(rowId);
        }
        string line = string.Empty;
        id = exporter.WriteEntity(StringResources.GetString(923166457), ref line);
        string references = string.Empty;
        StepValueHelper.AppendEntityReferences(rowIds, ref references);
        line += references;
        line += StringResources.GetString(923167892);
        exporter.GetWriter().WriteLine(line);
    }
}
