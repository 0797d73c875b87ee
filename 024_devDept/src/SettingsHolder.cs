/// <summary>
/// Plain mutable holder for two option groups and a scene point.
/// </summary>
internal sealed class SettingsHolder
{
	internal OptionGroup Primary;
	internal OptionGroup Secondary;
	internal IntPoint Scene;

	public SettingsHolder()
	{
	}
}
