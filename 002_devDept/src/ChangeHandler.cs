/// <summary>
/// Event callback signature carrying a sender and a PayloadEventArgs payload.
/// </summary>
internal delegate void ChangeHandler(object sender, PayloadEventArgs e);
