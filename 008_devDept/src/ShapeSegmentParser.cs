/// <summary>
/// Collects bre entries from the result source into a list sized by a.ogz(), stops early at one
/// identifier value, and hands the list to the builder through SetLayers.
/// </summary>
internal sealed class ShapeSegmentParser : IMessageHandler<NumericObject>
{
    public ShapeSegmentParser()
    {
    }

    public void Handle(NumericObject a, IResultSource b, ResultBuilder c)
    {
        System.Collections.Generic.List<bre> d = new System.Collections.Generic.List<bre>(a.ogz());
        for (int e = 0; e < a.ogz(); e++)
        {
            // A failed source or a non-TextItem expression throws InvalidOperationException,
            // whereas the early-stop identifier breaks out without error.
            if (!b.IsSuccess())
            {
                throw new System.InvalidOperationException(ResourceStrings.GetString(984652208));
            }

            Identifier2 f = b.GetExpression() as Identifier2;
            if (f != null && f.GetValue() == ResourceStrings.GetString(984652413))
            {
                break;
            }

            TextItem g = b.GetExpression() as TextItem;
            if (g == null)
            {
                throw new System.InvalidOperationException(ResourceStrings.GetString(984652389) + b.GetExpression());
            }

            TextItem i;
            if (!b.IsSuccess() || (i = b.GetExpression() as TextItem) == null)
            {
                throw new System.InvalidOperationException(ResourceStrings.GetString(984652389) + b.GetExpression());
            }

            d.Add(new bre(g.xvu(), i.xvu()));
        }

        // Also runs after an early stop, so the list can be shorter than a.ogz() or empty.
        c.SetLayers(d);
    }
}
