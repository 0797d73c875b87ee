/// <summary>
/// Produces a NameTableBase from a dictionary, a Descriptor and an input table.
/// </summary>
internal interface IEntityTransformer
{
    NameTableBase Transform(PdfDictionary values, Descriptor descriptor, NameTableBase table);
}
