/// <summary>
/// Event-style callback that takes a sender and CollectionChangedArgs.
/// </summary>
internal delegate void ResultEventHandler(object sender, CollectionChangedArgs e);
