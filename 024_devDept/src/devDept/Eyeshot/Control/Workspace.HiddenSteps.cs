namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		// These stand where the other versions of this control call into the protector's interpreter for
		// hidden bodies (a license service at construction, and the license object that picks the watermark
		// drawn on the scene). Their bodies are not in this code base: each hands on to EventLogger, which
		// decodes nothing and throws, so a job that reaches one stops there.

		private void LogDebugMessage()
		{
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), nameof(LogDebugMessage), new object[] { this });
		}

		private readonly HiddenLicenseObject splashLogo = new HiddenLicenseObject();

		private sealed class HiddenLicenseObject
		{
			internal bool IsFullLogoPresent()
			{
				return (bool)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), nameof(IsFullLogoPresent), null);
			}
		}
	}
}
