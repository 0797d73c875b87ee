/// <summary>
/// The force flag is passed through to building the selection.
/// </summary>
internal interface ISelectionBuilder
{
    ModelContext Build(int index, ValueDictionary values, PendingRequestState state, bool force);
}
