/// <summary>
/// The first record kind that an IndexedReference's parsed id resolves to (IndexedReference.PrimaryLink). Its
/// callers only test the element found for this type; no statement of the model text loader builds one yet.
/// </summary>
internal sealed class PrimaryTarget : Element2
{
}
