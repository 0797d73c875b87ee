/*
 * Holds fixed settings and one named handler, built once from a resource-string name and
 * AdvancePosition. AdvancePosition takes the next step from the index's primary buffer and draws a
 * line on the last item, moved that far along X at the current Y. It then makes that end point the
 * current item and empties the buffer.
 */
using System;

internal static class Defaults
{
    public static readonly byte DefaultVersion = 6;
    public static readonly byte? OptionalCode = null;

    private static readonly bool primaryEnabled = true;
    private static readonly bool secondaryEnabled = true;
    private static readonly NamedHandler handlerRegistration =
        new NamedHandler(ResourceStrings.GetString(984688204), new Action<ItemIndex>(AdvancePosition));

    public static bool IsPrimaryEnabled()
    {
        return primaryEnabled;
    }

    public static bool IsSecondaryEnabled()
    {
        return secondaryEnabled;
    }

    public static NamedHandler GetHandlerRegistration()
    {
        return handlerRegistration;
    }

    public static void AdvancePosition(ItemIndex index)
    {
        double step = index.GetPrimaryBuffer().Dequeue();
        double x = index.GetCurrentItem().GetX() + step;
        // Needs a non-empty item list, since the last element is read by Count - 1.
        ContentElement last = index.GetItems()[index.GetItems().Count - 1];
        last.LineTo(x, index.GetCurrentItem().GetY());
        index.SetCurrentItem(new Point2D2(x, index.GetCurrentItem().GetY()));
        index.GetPrimaryBuffer().Clear();
    }
}
