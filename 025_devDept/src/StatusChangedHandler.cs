/// <summary>
/// Event-style handler that receives the change data in a ChangedEventArgs.
/// </summary>
internal delegate void StatusChangedHandler(object sender, ChangedEventArgs e);
