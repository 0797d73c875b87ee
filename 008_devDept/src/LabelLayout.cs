/*
 * Builds one label for each link annotation whose action is a URI. It collects the page elements
 * whose anchor points fall inside the annotation rectangle widened by half a unit on every side,
 * and joins the text resolved from them. It then stores the rectangle, the elements, the text, the
 * target URI and the annotation together. An annotation of another kind, or one with no action, no
 * action type or no URI entry, is skipped.
 */
using System.Collections.Generic;
using System.Linq;

internal static class LabelLayout
{
	public static IReadOnlyList<LabelItem> CreateLabelItems(ReportElement page, ComponentKind kind, AnnotationSet annotations)
	{
		var labels = new List<LabelItem>();
		foreach (FontFaceInfo annotation in annotations.GetAnnotations())
		{
			ValueDictionary action;
			ComponentTypes actionType;
			IValueProvider<string> uri;
			if (annotation.GetLayout() != AnnotationKind.Link
				|| !LookupExtensions.TryGetTable<ValueDictionary>(annotation.Source, ComponentTypes.Action, kind, out action)
				|| !LookupExtensions.TryGetTable<ComponentTypes>(action, ComponentTypes.ActionType, kind, out actionType)
				|| actionType != ComponentTypes.Uri
				|| !LookupExtensions.TryGetTable<IValueProvider<string>>(action, ComponentTypes.Uri, kind, out uri))
			{
				continue;
			}

			PdfRectangle rect = annotation.GetMetadata();
			Point2D2 corner = rect.GetMin();
			// Example: a rectangle from (10,20) to (30,40) is searched from (9.5,19.5) to
			// (30.5,40.5), so anchors just outside the edge still count.
			Point2D2 lower = corner.Offset(-0.5, -0.5);
			corner = rect.GetMax();
			var searchArea = new PdfRectangle(lower, corner.Offset(0.5, 0.5));

			var elementsInArea = new List<ShapeElement>();
			foreach (ShapeElement element in page.GetElements())
			{
				if (GeometryUtils.Contains(searchArea, element.GetAnchorPoint(), true))
				{
					elementsInArea.Add(element);
				}
			}

			IEnumerable<ResourceSource> sources = ElementSources.GetDefault().Resolve(elementsInArea);
			string text = string.Join(ResourceStrings.GetString(984740881), sources.Select(s => s.GetText()));

			labels.Add(new LabelItem(rect, elementsInArea, text, uri.GetValue(), annotation));
		}

		return labels;
	}
}
