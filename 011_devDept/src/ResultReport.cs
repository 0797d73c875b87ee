/*
 * Emits a fixed chain of numbered records through a StepExporter, one line per record. For each
 * record, WriteEntity returns its id, and later lines cite those ids in their formatted suffixes.
 * WriteReport builds the whole chain for one name, records one id in a caller-owned table under
 * the given key, and returns another id. WriteSummaryLine adds one record that ties two existing
 * ids together. Write order is fixed because an id exists only after its record is written, and a
 * line can cite only ids obtained before it.
 */
using System.Collections;
using System.IO;

internal sealed class ResultReport {
    public ResultReport() {
    }
    /// <summary>
    /// Each step follows one pattern: WriteEntity fills the line with the record's leading text and
    /// returns its id, a resource format string builds the remaining fields (often earlier ids),
    /// and the finished line is written. When the exporter has no writer, the method writes
    /// nothing, leaves idTable untouched and returns 0.
    /// </summary>
    internal static int WriteReport(string name, int key, ref Hashtable idTable, StepExporter exporter) {
        string suffix;
		// The writer is fetched once and reused, so every record lands in the same stream in the
		// order written below.
		StreamWriter writer = exporter.GetWriter();
		if (writer == null)
		{
			return 0;
		}
		int id5, id6, id10, id13;
		string line1 = string.Empty;
		// id1 is cited by line2, line3 and line4.
		int id1 = exporter.WriteEntity(StringResources.GetString(923166345), ref line1);
		suffix = StringResources.GetString(923166318);
		line1 += suffix;
		writer.WriteLine(line1);
		string line2 = string.Empty;
		// The id of this record is not kept; nothing later in the method cites it.
		exporter.WriteEntity(StringResources.GetString(923166237), ref line2);
		suffix = string.Format(StringResources.GetString(923166173), id1);
		line2 += suffix;
		writer.WriteLine(line2);
		string line3 = string.Empty;
		int id3 = exporter.WriteEntity(StringResources.GetString(923166131), ref line3);
		// Here the text from WriteEntity is passed into the format as its first argument instead
		// of having a suffix appended, so the format string decides where that text sits.
		line3 = string.Format(StringResources.GetString(923166106), line3, id1);
		writer.WriteLine(line3);
		string line4 = string.Empty;
		int id4 = exporter.WriteEntity(StringResources.GetString(923166081), ref line4);
		suffix = string.Format(StringResources.GetString(923166052), id1);
		line4 += suffix;
		writer.WriteLine(line4);
		string line5 = string.Empty;
		id5 = exporter.WriteEntity(StringResources.GetString(923166026), ref line5);
		// The name appears twice, each copy placed between resource strings. The combined text
		// becomes one format argument alongside id4.
		string quotedName = StringResources.GetString(923163797) + name + StringResources.GetString(923166011) + name + StringResources.GetString(923163797);
		suffix = string.Format(StringResources.GetString(923166001), quotedName, id4);
		line5 += suffix;
		writer.WriteLine(line5);
		string line6 = string.Empty;
		id6 = exporter.WriteEntity(StringResources.GetString(923165966), ref line6);
		suffix = string.Format(StringResources.GetString(923165905), id5);
		line6 += suffix;
		writer.WriteLine(line6);
		string line7 = string.Empty;
		// Records like this one are written with only the text WriteEntity produced. Their ids are
		// cited later; id7 is cited by line9.
		int id7 = exporter.WriteEntity(StringResources.GetString(923165869), ref line7);
		writer.WriteLine(line7);
		string line8 = string.Empty;
		int id8 = exporter.WriteEntity(StringResources.GetString(923165834), ref line8);
		suffix = string.Format(StringResources.GetString(923165794), id5);
		line8 += suffix;
		writer.WriteLine(line8);
		string line9 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923165767), ref line9);
		suffix = string.Format(StringResources.GetString(923165730), id7, id8);
		line9 += suffix;
		writer.WriteLine(line9);
		string line10 = string.Empty;
		id10 = exporter.WriteEntity(StringResources.GetString(923165706), ref line10);
		suffix = string.Format(StringResources.GetString(923165680), id6, id3);
		line10 += suffix;
		writer.WriteLine(line10);
		// Hashtable.Add throws ArgumentException when key is already present. A second call with
		// the same key therefore fails here, after line1 through line10 have already been written.
		idTable.Add(key, id10);
		string line11 = string.Empty;
		// id11 is the method's return value; no later line here cites it.
		int id11 = exporter.WriteEntity(StringResources.GetString(923165650), ref line11);
		suffix = string.Format(StringResources.GetString(923165618), id10);
		line11 += suffix;
		writer.WriteLine(line11);
		string line12 = string.Empty;
		int id12 = exporter.WriteEntity(StringResources.GetString(923165599), ref line12);
		writer.WriteLine(line12);
		string line13 = string.Empty;
		id13 = exporter.WriteEntity(StringResources.GetString(923165546), ref line13);
		// Same format as line11, applied to id12 instead of id10.
		suffix = string.Format(StringResources.GetString(923165618), id12);
		line13 += suffix;
		writer.WriteLine(line13);
		string line14 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923165515), ref line14);
		suffix = string.Format(StringResources.GetString(923165474), id13, id6);
		line14 += suffix;
		writer.WriteLine(line14);
		string line15 = string.Empty;
		int id15 = exporter.WriteEntity(StringResources.GetString(923165454), ref line15);
		writer.WriteLine(line15);
		string line16 = string.Empty;
		int id16 = exporter.WriteEntity(StringResources.GetString(923165419), ref line16);
		suffix = string.Format(StringResources.GetString(923165403), id15);
		line16 += suffix;
		writer.WriteLine(line16);
		string line17 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923165387), ref line17);
		// This record cites four earlier ids in this order: id16, id13, id6, id10.
		suffix = string.Format(StringResources.GetString(923165361), id16, id13, id6, id10);
		line17 += suffix;
		writer.WriteLine(line17);
		string line18 = string.Empty;
		int id18 = exporter.WriteEntity(StringResources.GetString(923165331), ref line18);
		writer.WriteLine(line18);
		string line19 = string.Empty;
		int id19 = exporter.WriteEntity(StringResources.GetString(923165276), ref line19);
		suffix = string.Format(StringResources.GetString(923165258), id18);
		line19 += suffix;
		writer.WriteLine(line19);
		string line20 = string.Empty;
		int id20 = exporter.WriteEntity(StringResources.GetString(923165238), ref line20);
		writer.WriteLine(line20);
		string line21 = string.Empty;
		int id21 = exporter.WriteEntity(StringResources.GetString(923165210), ref line21);
		// This two-id format is shared with line22, line29 and WriteSummaryLine.
		suffix = string.Format(StringResources.GetString(923165189), id20, id19);
		line21 += suffix;
		writer.WriteLine(line21);
		string line22 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923165171), ref line22);
		suffix = string.Format(StringResources.GetString(923165189), id21, id16);
		line22 += suffix;
		writer.WriteLine(line22);
		string line23 = string.Empty;
		int id23 = exporter.WriteEntity(StringResources.GetString(923165145), ref line23);
		writer.WriteLine(line23);
		string line24 = string.Empty;
		int id24 = exporter.WriteEntity(StringResources.GetString(923165106), ref line24);
		writer.WriteLine(line24);
		string line25 = string.Empty;
		// line25 and line26 use the same entity text and format and differ only in their last two
		// ids: id23 and id10, then id24 and id13.
		exporter.WriteEntity(StringResources.GetString(923165061), ref line25);
		suffix = string.Format(StringResources.GetString(923165019), id21, id23, id10);
		line25 += suffix;
		writer.WriteLine(line25);
		string line26 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923165061), ref line26);
		suffix = string.Format(StringResources.GetString(923165019), id21, id24, id13);
		line26 += suffix;
		writer.WriteLine(line26);
		string line27 = string.Empty;
		int id27 = exporter.WriteEntity(StringResources.GetString(923164994), ref line27);
		writer.WriteLine(line27);
		string line28 = string.Empty;
		int id28 = exporter.WriteEntity(StringResources.GetString(923164962), ref line28);
		writer.WriteLine(line28);
		string line29 = string.Empty;
		int id29 = exporter.WriteEntity(StringResources.GetString(923164932), ref line29);
		suffix = string.Format(StringResources.GetString(923165189), id27, id28);
		line29 += suffix;
		writer.WriteLine(line29);
		string line30 = string.Empty;
		int id30 = exporter.WriteEntity(StringResources.GetString(923164901), ref line30);
		writer.WriteLine(line30);
		string line31 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923164868), ref line31);
		suffix = string.Format(StringResources.GetString(923164832), id29, id16, id30);
		line31 += suffix;
		writer.WriteLine(line31);
		string line32 = string.Empty;
		int id32 = exporter.WriteEntity(StringResources.GetString(923164809), ref line32);
		writer.WriteLine(line32);
		string line33 = string.Empty;
		// line33, line35, line37 and line39 share one entity text, and each cites id29 first.
		// line33 takes four ids; the other three take three through a shared format.
		exporter.WriteEntity(StringResources.GetString(923164762), ref line33);
		suffix = string.Format(StringResources.GetString(923164710), id29, id32, id6, id10);
		line33 += suffix;
		writer.WriteLine(line33);
		string line34 = string.Empty;
		int id34 = exporter.WriteEntity(StringResources.GetString(923164680), ref line34);
		writer.WriteLine(line34);
		string line35 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923164762), ref line35);
		suffix = string.Format(StringResources.GetString(923165019), id29, id34, id6);
		line35 += suffix;
		writer.WriteLine(line35);
		string line36 = string.Empty;
		int id36 = exporter.WriteEntity(StringResources.GetString(923148241), ref line36);
		writer.WriteLine(line36);
		string line37 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923164762), ref line37);
		suffix = string.Format(StringResources.GetString(923165019), id29, id36, id13);
		line37 += suffix;
		writer.WriteLine(line37);
		string line38 = string.Empty;
		int id38 = exporter.WriteEntity(StringResources.GetString(923148179), ref line38);
		writer.WriteLine(line38);
		string line39 = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923164762), ref line39);
		suffix = string.Format(StringResources.GetString(923165019), id29, id38, id5);
		line39 += suffix;
		writer.WriteLine(line39);
		// The caller receives id11, not id10, which went into idTable.
		return id11;
	}
    /// <summary>
    /// Writes one record whose fields are firstId then secondId, using the same two-id format as
    /// line21. The id of the new record is discarded.
    /// </summary>
    internal static void WriteSummaryLine(int firstId, int secondId, StepExporter exporter) {
        string line = string.Empty;
		exporter.WriteEntity(StringResources.GetString(923148127), ref line);
		string suffix = string.Format(StringResources.GetString(923165189), firstId, secondId);
		line += suffix;
		exporter.GetWriter().WriteLine(line);
    }
}
