/*
 * Writes a block of text records for a set of analysis items through ModelExporter's shared output
 * writer, and adds the id of each top-level record to a caller's list. WriteReport picks one of
 * three paths. When Entries is non-empty, it indexes entries and sections, writes one record per
 * tag, then writes one or more group records that refer to those tag records. Otherwise it writes
 * one list record from SecondaryItems, or from Items if there are none. Each record is started by
 * ModelExporter.BeginRecord, which returns its id. The record text is then completed and written
 * as a single line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class ReportWriter4 : Element2 {
    public List<AnalysisModel> Items;
    public List<AnalysisModel> SecondaryItems;
    public List<Entity2> Sections;
    public List<int> Indexes;
    public List<int> Counts;
    /// <summary>
    /// Keyed by int and read only through FindSection and GetSectionTable. FindSection's `as` cast
    /// returns null both for a missing key and for a value that is not an Entity2.
    /// </summary>
    private Hashtable sectionTable;
    private Hashtable entryTable;
    /// <summary>
    /// A non-empty Entries list makes WriteReport take the tag and group path, even if Items or
    /// SecondaryItems also hold data.
    /// </summary>
    public List<HomogeneousPoint> Entries;
    public List<Entity2> OrderedSections;
    /// <summary>
    /// Filled by BuildSectionIndex with one value per section layer, then read by WriteTags through
    /// each tag's joo key. Because this is a field, a second WriteReport on the same instance adds
    /// the same layers again and throws inside the try.
    /// </summary>
    private Hashtable sectionValues;
    public List<GroupEntry> Tags;
    /// <summary>
    /// Maps each tag's jon key to the id of the tag record written for it. WriteRootGroup and
    /// WriteGroups hand it to hlb, so WriteTags must fill it before either of them runs.
    /// </summary>
    private Hashtable tagRecords;
    public EntryCollections RootGroup;
    public List<EntryCollections> Groups;
    public ReportWriter4() {
        Items = new List<AnalysisModel>();
        SecondaryItems = new List<AnalysisModel>();
        Sections = new List<Entity2>();
        Indexes = new List<int>();
        Counts = new List<int>();
        sectionTable = new Hashtable();
        entryTable = new Hashtable();
        Entries = new List<HomogeneousPoint>();
        OrderedSections = new List<Entity2>();
        Tags = new List<GroupEntry>();
        sectionValues = new Hashtable();
        tagRecords = new Hashtable();
        RootGroup = new EntryCollections();
        Groups = new List<EntryCollections>();
    }
    public List<AnalysisModel> GetItems() {
        return Items;
    }
    public Hashtable GetSectionTable() {
        return sectionTable;
    }
    public Hashtable GetEntryTable() {
        return entryTable;
    }
    public void AddItems(List<AnalysisModel> items) {
        foreach (var item in items) {
            Items.Add(item);
        }
    }
    public void AddItems(AnalysisModel item) {
        Items.Add(item);
    }
    public List<AnalysisModel> GetItemList() {
        return Items;
    }
    public Entity2 FindSection(int index) {
        return sectionTable[index] as Entity2;
    }
    public HomogeneousPoint FindEntry(int index) {
        return entryTable[index] as HomogeneousPoint;
    }
    /// <summary>
    /// lastRecord ends as the id of the last top-level record written, and records gains that same
    /// id. In every branch, list holds exactly one value, so exactly one top-level record is
    /// written. The unit parameters are used only on the SecondaryItems path.
    /// </summary>
    internal void WriteReport(String name, List<int> records, ref int lastRecord, linearUnitsType linearUnits, angularUnitsType angularUnits) {
        var list = new List<int>();
        var patternFilter = 0;
        var groupRecord = 0;
        var output = ModelExporter.GetOutput();
        try {
            if (Entries.Count>0) {
                // The steps run in a fixed order. Entry info feeds the section values, the section
                // values feed the tag records, and the tag record ids feed the group entries.
                var hashtable = BuildEntryIndex(Entries);
                BuildSectionIndex(OrderedSections, hashtable);
                WriteTags(Tags, sectionValues);
                // WriteGroups writes the root group as well, so patternFilter receives the root
                // record id on both paths.
                if (Groups.Count != 0) {
                    WriteGroups(ref groupRecord, ref patternFilter);
                }
                else {
                    WriteRootGroup(ref patternFilter);
                }
                list.Add(patternFilter);
                // groupRecord changes from 0 only when WriteGroups wrote at least one link record.
                // In that case, one record that names the instance and carries both ids takes the
                // place of the plain list reference.
                if (groupRecord != 0) {
                    var record = string.Empty;
                    var recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966216732), ref record);
                    var instanceName = name;
                    var text = string.Format(StringResolver.Lookup(966221283), instanceName, patternFilter, groupRecord);
                    record += text;
                    output.WriteLine(record);
                    lastRecord = recordId;
                    records.Add(recordId);
                }
                else {
                    using (var enumerator = list.GetEnumerator()) {
                        while (enumerator.MoveNext()) {
                            var current = enumerator.Current;
                            var record = string.Empty;
                            var recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966216753), ref record);
                            // Here current and patternFilter are the same number, the root group
                            // record id, so that id appears both in the prefix and as the
                            // referenced value.
                            var prefix = StringResolver.Lookup(966221261) + Convert.ToString(patternFilter);
                            var text = string.Format(StringResolver.Lookup(966212659), prefix, current);
                            record += text;
                            output.WriteLine(record);
                            lastRecord = recordId;
                            records.Add(recordId);
                        }
                    }
                }
            }
            else if (SecondaryItems.Count>0) {
                for (var i = 0; i<1; i++) {
                    var patternReport = 0;
                    WriteSecondaryGroup(ref patternReport);
                    list.Add(patternReport);
                }
                using (var enumerator = list.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        var current = enumerator.Current;
                        var unitsRecord = -1;
                        unitsRecord = UnitsReportWriter.WriteUnitsHeader(linearUnits, angularUnits);
                        var record = string.Empty;
                        var recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966221274), ref record);
                        // Nothing on this path assigns patternFilter, so the prefix is built from
                        // its initial 0, for example the resolved prefix text followed by "0".
                        var prefix = StringResolver.Lookup(966221261) + Convert.ToString(patternFilter);
                        var text = string.Format(StringResolver.Lookup(966221188), prefix, current, unitsRecord);
                        record += text;
                        output.WriteLine(record);
                        lastRecord = recordId;
                        records.Add(recordId);
                    }
                }
            }
            else {
                // Used when both Entries and SecondaryItems are empty. An empty Items list still
                // produces a list record, just with no values.
                for (var i = 0; i<1; i++) {
                    var patternBoolean = 0;
                    WritePrimaryGroup(ref patternBoolean);
                    list.Add(patternBoolean);
                }
                using (var enumerator = list.GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        var current = enumerator.Current;
                        var record = string.Empty;
                        var recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966216753), ref record);
                        var prefix = StringResolver.Lookup(966221261) + Convert.ToString(patternFilter);
                        var text = string.Format(StringResolver.Lookup(966212659), prefix, current);
                        record += text;
                        output.WriteLine(record);
                        lastRecord = recordId;
                        records.Add(recordId);
                    }
                }
            }
        }
        catch (Exception) {
        }
    }
    /// <summary>
    /// Maps each entry's group to its printed info. Two entries with the same group make
    /// Hashtable.Add throw an ArgumentException, which is caught in WriteReport.
    /// </summary>
    private Hashtable BuildEntryIndex(List<HomogeneousPoint> entries) {
        var hashtable = new Hashtable();
        foreach (var item in entries) {
            var info = item.PrintInfo();
            hashtable.Add(item.GetGroup(), info);
        }
        return hashtable;
    }
    private Hashtable BuildSectionIndex(List<Entity2> sections, Hashtable index) {
        foreach (var item in sections) {
            // The int unboxing casts throw if a section's FirstIndex or SecondIndex has no entry
            // in the index, because the lookup returns null.
            var first = (int)index[item.FirstIndex];
            var second = (int)index[item.SecondIndex];
            var value = item.PrintCounts(first, second);
            sectionValues.Add(item.GetLayer(), value);
        }
        return sectionValues;
    }
    private void WriteTags(List<GroupEntry> tags, Hashtable values) {
        var patternFilter = -1;
        foreach (var item in tags) {
            // Each tag's joo must name a layer that BuildSectionIndex stored. A missing key
            // returns null, and the unboxing cast then throws.
            patternFilter = (int)values[item.joo];
            var flagText = string.Empty;
            flagText = (item.jop ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646));
            var record = string.Empty;
            var recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966214810), ref record);
            var text = string.Format(StringResolver.Lookup(966217541), patternFilter, flagText);
            record += text;
            // A duplicate jon makes Add throw after the tag's record has been started but before
            // its line is written.
            tagRecords.Add(item.jon, recordId);
            ModelExporter.GetOutput().WriteLine(record);
        }
    }
    /// <summary>
    /// One int is collected per item through hlb, reusing the same ref variable for each. The ints
    /// are then written in order as a single list record, and its id is handed back through
    /// recordId.
    /// </summary>
    private void WritePrimaryGroup(ref int recordId) {
        var list = new List<int>();
        var value = 0;
        foreach (var item in GetItems()) {
            item.hlb(ref value);
            list.Add(value);
        }
        var record = string.Empty;
        recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966212614), ref record);
        var listText = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(list, ref listText);
        record += listText;
        record += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(record);
    }
    /// <summary>
    /// Same shape as WritePrimaryGroup, but it reads SecondaryItems through hlc and starts a
    /// different record kind.
    /// </summary>
    private void WriteSecondaryGroup(ref int recordId) {
        var list = new List<int>();
        var value = 0;
        foreach (var item in SecondaryItems) {
            item.hlc(ref value);
            list.Add(value);
        }
        var record = string.Empty;
        recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966221166), ref record);
        var listText = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(list, ref listText);
        record += listText;
        record += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(record);
    }
    /// <summary>
    /// Produces the same record kind and content as WritePrimaryGroup from the same Items.
    /// </summary>
    private void WriteItemGroup(ref int recordId) {
        var list = new List<int>();
        var value = 0;
        foreach (var item in GetItems()) {
            item.hlb(ref value);
            list.Add(value);
        }
        var record = string.Empty;
        recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966212614), ref record);
        var listText = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(list, ref listText);
        record += listText;
        record += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(record);
    }
    /// <summary>
    /// patternRecord receives the root group's record id. groupRecord ends as the id of the link
    /// record written for the last group.
    /// </summary>
    private void WriteGroups(ref int groupRecord, ref int patternRecord) {
        String listText = null;
        String linkRecord = null;
        var groupRecords = new List<int>();
        WriteRootGroup(ref patternRecord);
        // values is created once, outside the loop, so each group's record repeats the values of
        // all earlier groups. For example, groups with 2 and then 3 entries give records listing 2
        // and then 5 values.
        var values = new List<int>();
        foreach (var group in Groups) {
            var entries = group.GetTertiaryEntries();
            var value = 0;
            foreach (var entry in entries) {
                entry.hlb(ref value, tagRecords);
                values.Add(value);
            }
            var record = string.Empty;
            var recordId = 0;
            recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966212614), ref record);
            groupRecords.Add(recordId);
            listText = string.Empty;
            ValueTextHelper.AppendPrefixedIntList(values, ref listText);
            record += listText;
            record += ValueTextHelper.DefaultText;
            var writer = ModelExporter.GetOutput();
            writer.WriteLine(record);
            linkRecord = string.Empty;
            groupRecord = ModelExporter.BeginRecord(StringResolver.Lookup(966217678), ref linkRecord);
            // groupRecords[0] is always the record of the first group, so every link record
            // written by this loop points at that same id.
            var text = string.Format(StringResolver.Lookup(966217643), groupRecords[0]);
            linkRecord += text;
            linkRecord += ValueTextHelper.DefaultText;
            writer.WriteLine(linkRecord);
        }
    }
    /// <summary>
    /// Lists one value per root entry, each obtained by hlb with tagRecords, and returns the new
    /// record id through recordId.
    /// </summary>
    private void WriteRootGroup(ref int recordId) {
        var list = new List<int>();
        var value = 0;
        foreach (var item in RootGroup.GetTertiaryEntries()) {
            item.hlb(ref value, tagRecords);
            list.Add(value);
        }
        var record = string.Empty;
        recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966212614), ref record);
        var listText = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(list, ref listText);
        record += listText;
        record += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(record);
    }
}
