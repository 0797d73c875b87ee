/// <summary>
/// Event handler signature that receives the sender and progress event arguments.
/// </summary>
internal delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
