/// <summary>
/// Predicate that decides from a page context and a document whether to accept.
/// </summary>
internal delegate bool PageFilterPredicate(IPageContext context, Document document);
