/*
 * Parses a record holding a parenthesized list of element references and a trailing target index.
 * In a second ResolveState call, it sorts each referenced element into one typed list and looks up
 * the target. ReadingParameters fills Indices and targetIndex and moves to BuildingObject.
 * BuildingObject fills the lists and moves to Ready only when its checks pass. Ready just reports
 * resolution.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class LayerGroup : Element2 {
 internal List<int> Indices;

 internal Element2 Target;

 internal List<ResolvedGroup> Texts;

 internal List<CompositeRecord> Points;

 internal List<ValueParser> Lines;

 internal List<IndexedGroup> Surfaces;

 internal List<CoordinateFrame> Meshes;

 internal List<EntityGroup> Solids;

 internal int targetIndex;

 internal LayerGroup(int number, string name, string text, Hashtable table) : base(number, name, text, table) {
  Target = null;
  targetIndex = -1;
  Lines = new List<ValueParser>();
  Points = new List<CompositeRecord>();
  Texts = new List<ResolvedGroup>();
  Surfaces = new List<IndexedGroup>();
  Meshes = new List<CoordinateFrame>();
  Solids = new List<EntityGroup>();
  ResolveState();
 }

 internal override void ResolveState() {
  isResolved = false;
  int index;
  string data, item;
  IndexedGroup surface;
  ValueParser lineItem;
  int open, close;
  ResolvedGroup text;
  CompositeRecord point;
  ParseState current = state;
  switch(current) {
  case ParseState.ReadingParameters:
   data = parameters;
   open = data.IndexOf("(");
   close = data.IndexOf(")");
   Indices = new List<int>();
   string list = data.Substring(open + 1, close - open - 1);
   item = string.Empty;
   int value = -1;
   while(list.Length > 0) {
    ValueTextHelper.SplitTopLevelComma(ref list, ref item);
    item = item.Trim();
    item = item.Remove(0, 1);
    // A failed parse sets value to 0, so an unreadable entry is stored as 0, not -1.
    int.TryParse(item, out value);
    Indices.Add(value);
   }
   data = data.Remove(0, close + 1);
   int comma = data.IndexOf(",");
   // Skips everything up to the first comma after the closing parenthesis. For example, "), 7"
   // leaves "7" for targetIndex, and a failed parse also gives 0.
   data = data.Remove(0, comma + 1);
   data = data.Trim();
   int.TryParse(data, out targetIndex);
   isResolved = false;
   state = ParseState.BuildingObject;
   break;
  case ParseState.BuildingObject:
   lineItem = null;
   surface = null;
   text = null;
   point = null;
   for(index = 0; index < Indices.Count; index++) {
    surface = FindElement(Indices[index], elements) as IndexedGroup;
    lineItem = FindElement(Indices[index], elements) as ValueParser;
    point = FindElement(Indices[index], elements) as CompositeRecord;
    text = FindElement(Indices[index], elements) as ResolvedGroup;
    CoordinateFrame mesh = FindElement(Indices[index], elements) as CoordinateFrame;
    EntityGroup solid = FindElement(Indices[index], elements) as EntityGroup;
    // Each element goes into at most one list, tested in the order surface, line, mesh, text,
    // point, solid. An element matching none of these is ignored.
    if(surface != null) {
     Surfaces.Add(surface);
    } else if(lineItem != null) {
     Lines.Add(FindElement(Indices[index], elements) as ValueParser);
    } else if(mesh != null) {
     Meshes.Add(FindElement(Indices[index], elements) as CoordinateFrame);
    } else if(text != null) {
     Texts.Add(FindElement(Indices[index], elements) as ResolvedGroup);
    } else if(point != null) {
     Points.Add(FindElement(Indices[index], elements) as CompositeRecord);
    } else if(solid != null) {
     Solids.Add(FindElement(Indices[index], elements) as EntityGroup);
    }
   }
   // After the loop, lineItem and surface hold only the final index's lookups. So this test
   // depends on the last entry alone; for example, entries [surface, text] leave both null.
   if(lineItem != null || surface != null) {
    isResolved = true;
    state = ParseState.Ready;
   }
   Target = FindElement(targetIndex, elements);
   // Independently of the test above, any non-empty list with a found target also reaches Ready.
   if(Indices.Count > 0 && Target != null) {
    isResolved = true;
    state = ParseState.Ready;
   }
   break;
  case ParseState.Ready:
   isResolved = true;
   break;
  }
 }
}
