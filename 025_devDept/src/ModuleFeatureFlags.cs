/*
 * Maps static module switches onto FeatureFlags2 trace flags: EnableFeatures sets to true the
 * traces tied to each switch that is on, DisableFeatures sets to false the traces tied to each
 * switch that is off, and both return true.
 */
#pragma warning disable 1591

internal sealed class ModuleFeatureFlags
{
	public static bool EnableCore;
	public static bool EnableGeometry;
	public static bool EnableRendering;
	public static bool EnableExport;
	public static bool EnableDiagnostics;
	public static bool EnableLegacy;

	public ModuleFeatureFlags()
	{
	}

	public static bool EnableFeatures()
	{
		if (EnableGeometry)
		{
			FeatureFlags2.TraceEntities = true;
			FeatureFlags2.TraceDetailed = true;
			FeatureFlags2.TraceVerbose = true;
		}

		if (EnableRendering)
		{				
			FeatureFlags2.TraceRendering = true;
			FeatureFlags2.TraceMultiline = true;
			FeatureFlags2.TraceVerbose = true;	
		}

		if (EnableLegacy)
		{
			FeatureFlags2.TraceEntities = true;
			FeatureFlags2.TraceDetailed = true;
			FeatureFlags2.TraceVerbose = true;
		}

		return true;
	}

	/// <summary>
	/// Geometry and legacy drive the same three flags, and TraceVerbose belongs to three groups, so
	/// here TraceVerbose is cleared when any one of geometry, rendering or legacy is off, even if
	/// another is on.
	/// </summary>
	public static bool DisableFeatures()
	{
		if (!EnableGeometry)
		{
			FeatureFlags2.TraceEntities = false;
			FeatureFlags2.TraceDetailed = false;
			FeatureFlags2.TraceVerbose = false;
		}

		if (!EnableRendering)
		{				
			FeatureFlags2.TraceRendering = false;
			FeatureFlags2.TraceMultiline = false;
			FeatureFlags2.TraceVerbose = false;	
		}

		if (!EnableLegacy)
		{
			FeatureFlags2.TraceEntities = false;
			FeatureFlags2.TraceDetailed = false;
			FeatureFlags2.TraceVerbose = false;
		}

		return true;
	}
}
