/// <summary>
/// Builds a ModelContext from an index, a dictionary, a pending state and a force flag.
/// </summary>
internal interface ISelectionBuilder
{
    ModelContext Build(int index, PdfDictionary values, PendingRequestState state, bool force);
}
