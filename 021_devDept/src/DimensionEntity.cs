/*
 * Parses a record whose parameters hold a parenthesized list of references followed by a closed
 * flag, then resolves those references in a second pass. ResolveState moves one stage per call:
 * ReadingParameters fills the id list, BuildingObject looks each id up, and Ready only reports
 * resolution. SetValues and GetValues copy three offsets and a label in and out.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class DimensionEntity : Element2 {
 private List<int> itemIds;
 private bool closed;

 internal List<ParsedRecord> Items;

 internal double[] Offsets;

 internal bool isOverridden;
 internal string Label = string.Empty;

 internal DimensionEntity(int number, string name, string text, Hashtable table) : base(number, name, text, table) {
  itemIds = null;
  Items = null;
  closed = false;
  Offsets = new double[3];
  // Each offset keeps -1 until SetValues runs.
  Offsets[0] = -1;
  Offsets[1] = -1;
  Offsets[2] = -1;
  ResolveState();
 }

 public bool IsClosed() {
  return closed;
 }

 internal override void ResolveState() {
  isResolved = false;
  string data, item;
  int index, id, open, close, value;
  ParseState current = state;
  switch(current) {
  case ParseState.ReadingParameters:
   data = parameters;
   item = string.Empty;
   id = -1;
   open = data.IndexOf("(");
   close = data.IndexOf(")");
   itemIds = new List<int>();
   string list = data.Substring(open + 1, close - open - 1);
   while(list.Length > 0) {
    ValueTextHelper.SplitTopLevelComma(ref list, ref item);
    item = item.Trim();
    // Drops the first character of each entry before parsing, so "#12" gives 12. An entry that
    // still fails to parse is stored as -1.
    item = item.Remove(0, 1);
    if(int.TryParse(item, out id)) {
     value = id;
    } else {
     value = -1;
    }
    itemIds.Add(value);
   }
   data = data.Remove(0, close + 1);
   // Removes the separator that follows the closing parenthesis, so "),T" leaves "T". Any other
   // flag text counts as not closed.
   data = data.Remove(0, 1);
   data = data.Trim();
   if(data == "T") {
    closed = true;
   } else {
    closed = false;
   }
   isResolved = false;
   state = ParseState.BuildingObject;
   break;
  case ParseState.BuildingObject:
   Items = new List<ParsedRecord>();
   for(index = 0; index < itemIds.Count; index++) {
    id = itemIds[index];
    // The as cast adds null for any element that is not a ParsedRecord.
    ParsedRecord record = FindElement(id, elements) as ParsedRecord;
    Items.Add(record);
   }
   // With an empty id list the state stays BuildingObject and isResolved stays false.
   if(itemIds.Count > 0) {
    isResolved = true;
    state = ParseState.Ready;
   }
   break;
  case ParseState.Ready:
   isResolved = true;
   break;
  }
 }

 internal void SetValues(double[] values, string label) {
  isOverridden = true;
  Offsets[0] = values[0];
  Offsets[1] = values[1];
  Offsets[2] = values[2];
  Label = label;
 }

 /// <summary>
 /// The values array must already hold at least three elements.
 /// </summary>
 public void GetValues(ref double[] values, ref string label) {
  values[0] = Offsets[0];
  values[1] = Offsets[1];
  values[2] = Offsets[2];
  label = Label;
 }
}
