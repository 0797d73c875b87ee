/*
 * Element2 that refers to a list of other elements plus one root element, parsed from its Text and
 * then resolved against the shared id-to-element map. Reset is a state machine on Kind. An
 * Unparsed call extracts the index numbers, a Parsed call looks them up and sorts the found
 * elements into typed lists, and a Resolved call only marks the element visited. Each call
 * advances Kind at most one state, and the constructor makes one call.
 */
#nullable enable
internal sealed class Attribute2 : Element2
{
	internal System.Collections.Generic.List<int> Indices;
	internal int RootIndex;
	internal System.Collections.Generic.List<Element2> Objects;
	internal Element2 RootObject;

	private TargetReference currentBlock;
	private ReportTable currentPoint;
	private GroupEntity currentCurve;
	private ElementLink currentSurface;
	private CurveGroup currentSolid;
	private PlacementEntity currentFace;

	internal System.Collections.Generic.List<TargetReference> Blocks;
	internal System.Collections.Generic.List<ReportTable> Points;
	internal System.Collections.Generic.List<GroupEntity> Curves;
	internal System.Collections.Generic.List<ElementLink> Surfaces;
	internal System.Collections.Generic.List<CurveGroup> Solids;
	internal System.Collections.Generic.List<PlacementEntity> Faces;
	internal System.Collections.Generic.List<Element2> Others;

	internal Attribute2(int id, string name, string text, System.Collections.Generic.Dictionary<int, Element2> elements, ref int counter, bool flag) : base(id, name, text, elements, ref counter, flag) {
		Indices = null;
		RootIndex = - 1;

		Objects = null;
		RootObject = null;

		Reset(elements, flag);
	}

	internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool flag) {
		Visited = false;

		Element2 element;

		string text, item;
		int n, index, start, end;

		ParseState2 state = Kind;

		switch (state) {
			case ParseState2.Unparsed :
				text = Text;

				// The index list is the text after the first opening marker and before the first
				// closing marker; the Substring skips one character at the opening marker's
				// position.
				start = text.IndexOf(StringResources.GetString(923163388));
				end = text.IndexOf(StringResources.GetString(923163380));

				Indices = new System.Collections.Generic.List<int>();
				string list = text.Substring(start + 1, end - start - 1);

				item = string.Empty;

				index = - 1;
				while (list.Length > 0) {
					// The loop relies on SplitTopLevelComma shortening list by ref. Each item
					// loses its first character after trimming, and an item that does not parse
					// adds 0 because TryParse writes 0 on failure.
					StepValueHelper.SplitTopLevelComma(ref list, ref item);
					item = item.Trim();
					item = item.Remove(0, 1);
					int.TryParse(item, out index);
					Indices.Add(index);
				}

				// The root index comes from the first item after the separator that follows the
				// index list, stripped of its first character the same way.
				text = text.Remove(0, end + 1);

				int separator = text.IndexOf(StringResources.GetString(923167762));

				text = text.Remove(0, separator + 1);
				text = text.Trim();

				StepValueHelper.SplitTopLevelComma(ref text, ref item);
				item = item.Trim();
				item = item.Remove(0, 1);
				int.TryParse(item, out RootIndex);

				Visited = false;
				Kind = ParseState2.Parsed;

				return;

			case ParseState2.Parsed :
				Objects = new System.Collections.Generic.List<Element2>();

				Blocks = new System.Collections.Generic.List<TargetReference>();
				Surfaces = new System.Collections.Generic.List<ElementLink>();
				Solids = new System.Collections.Generic.List<CurveGroup>();
				Others = new System.Collections.Generic.List<Element2>();
				Faces = new System.Collections.Generic.List<PlacementEntity>();
				Curves = new System.Collections.Generic.List<GroupEntity>();
				Points = new System.Collections.Generic.List<ReportTable>();

				// Type tests run in a fixed order and the first match wins, so an element of
				// several of these types lands in only one typed list; an element matching none,
				// or a null lookup result, is still added to Objects.
				for (n = 0; n < Indices.Count; n++) {
					index = Indices[n];
					element = Element2.Find(index, elements);

					Objects.Add(element);

					if (element is TargetReference) {
						currentBlock = element as TargetReference;
						Blocks.Add(currentBlock);
					} else if (element is GroupEntity) {
						currentCurve = element as GroupEntity;
						Curves.Add(currentCurve);
					} else if (element is ReportTable) {
						currentPoint = element as ReportTable;
						Points.Add(currentPoint);
					} else if (element is ElementLink) {
						currentSurface = element as ElementLink;
						Surfaces.Add(currentSurface);
					} else if (element is PlacementEntity) {
						currentFace = element as PlacementEntity;
						Faces.Add(currentFace);
					} else if (element is CurveGroup) {
						currentSolid = element as CurveGroup;
						Solids.Add(currentSolid);
					}
				}

				RootObject = Element2.Find(RootIndex, elements);

				// If no objects were found or the root is missing, Kind stays Parsed, so the next
				// Reset rebuilds all the lists and tries the lookup again.
				if ((Objects.Count > 0) && (RootObject != null)) {
					Visited = true;
					Kind = ParseState2.Resolved;
				}

				break;

			case ParseState2.Resolved :
				Visited = true;
				break;

			default :
				return;
		}
	}
}
