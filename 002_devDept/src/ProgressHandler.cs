/// <summary>
/// Event callback signature carrying a sender and ValidationEventArgs.
/// </summary>
internal delegate void ProgressHandler(object sender, ValidationEventArgs e);
