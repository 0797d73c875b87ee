/*
 * Event arguments that carry an activation license, the license session and exception information.
 * They also hold a handled flag that handlers set and the raiser reads back.
 */
using System;

internal sealed class ResultEventArgs : System.EventArgs
{
	public ResultEventArgs(ActivationLicense primary, LicenseSession context, ExceptionInformation secondary)
	{
		this.context = context;
		this.primary = primary;
		this.secondary = secondary;
	}

	/// <summary>
	/// Only the session is set; license and exception information stay null and handled stays
	/// false.
	/// </summary>
	public ResultEventArgs(LicenseSession context)
	{
		this.context = context;
	}

	public ActivationLicense GetPrimary()
	{
		return this.primary;
	}

	public LicenseSession GetContext()
	{
		return this.context;
	}

	public ExceptionInformation GetSecondary()
	{
		return this.secondary;
	}

	public bool IsHandled()
	{
		return handled;
	}

	public void SetHandled(bool value)
	{
		handled = value;
	}

	private ActivationLicense primary;
	private LicenseSession context;
	private ExceptionInformation secondary;
	private bool handled;
}
