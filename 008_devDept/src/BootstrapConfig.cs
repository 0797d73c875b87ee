/*
 * Holds fixed static settings and a named handler registration whose action, ConfigureBuilder,
 * takes two items off the builder's primary buffer and then clears it.
 */
using System;

internal static class BootstrapConfig
{
	public static readonly byte Priority = 3;

	public static readonly byte? OptionalLevel = null;

	private static readonly bool enabled = true;

	private static readonly bool ready = true;

	/// <summary>
	/// Built once at type initialization; the handler name comes from ResourceStrings and the
	/// action is ConfigureBuilder.
	/// </summary>
	private static readonly NamedHandler registration = new NamedHandler(ResourceStrings.GetString(984688052), new Action<ItemIndex>(ConfigureBuilder));

	public static bool IsEnabled()
	{
		return enabled;
	}

	public static bool IsReady()
	{
		return ready;
	}

	public static NamedHandler GetRegistration()
	{
		return registration;
	}

	public static void ConfigureBuilder(ItemIndex builder)
	{
		builder.GetPrimaryBuffer().Dequeue();
		builder.GetPrimaryBuffer().Dequeue();
		builder.GetPrimaryBuffer().Clear();
	}
}
