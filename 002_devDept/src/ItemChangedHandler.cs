/// <summary>
/// Event-style callback that takes a sender object and ChangedEventArgs.
/// </summary>
internal delegate void ItemChangedHandler(object sender, ChangedEventArgs e);
