/// <summary>
/// Event callback that receives a sender and PayloadEventArgs.
/// </summary>
internal delegate void LicenseErrorHandler(object sender, PayloadEventArgs e);
