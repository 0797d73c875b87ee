/// <summary>
/// Event callback that receives the sender and a collection change argument object.
/// </summary>
internal delegate void ChangeEventHandler(object sender, CollectionChangeArgs e);
