/*
 * Descriptor node that adds a non-null child list to the DescriptorBase data and passes no integer
 * value and no rectangle to the base; a null list throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;

internal class Container : DescriptorBase
{
    private readonly IReadOnlyList<DescriptorBase> children;

    internal Container(ValueDictionary dictionary, string name, uint number, LabelInfo label, FormFieldKind kind, IReadOnlyList<DescriptorBase> children)
        : base(dictionary, name, number, kind, label, default(int?), default(PdfRectangle?))
    {
        this.children = children ?? throw new ArgumentNullException(ResourceStrings.GetString(984740910));
    }

    public IReadOnlyList<DescriptorBase> GetChildElements()
    {
        return children;
    }
}
