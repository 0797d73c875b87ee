using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

internal sealed class SignatureAnnotation : DescriptorBase
{
    public SignatureAnnotation(ValueDictionary dictionary, string name, uint flags, LabelInfo label, int? page, PdfRectangle? bounds)
        : base(dictionary, name, flags, FormFieldKind.Signature, label, page, bounds)
    {
    }
}
