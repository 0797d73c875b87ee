namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		// The steps below stand where the other versions of this control call into the protector's
		// interpreter for hidden bodies (the report or license timer, its stop, the debugger-check timer,
		// the license-changed notice). Their bodies are not in this code base: each hands on to EventLogger,
		// which decodes nothing and throws, so a job that reaches one stops there.

		private void ShowWarnings() => RunHiddenStep(nameof(ShowWarnings));

		private void DisposeCamera() => RunHiddenStep(nameof(DisposeCamera));

		private void DisposeControls() => RunHiddenStep(nameof(DisposeControls));

		private void ResetAttached3dPrinterBitmapsLabel() => RunHiddenStep(nameof(ResetAttached3dPrinterBitmapsLabel));

		private void RunHiddenStep(string step)
		{
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), step, new object[] { this });
		}
	}
}
