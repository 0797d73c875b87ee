/*
 * Declares the fixed value sets for IFC property enumerations, plus ReleaseVersion naming four IFC
 * schema releases. Each type is an internal enum whose int values count up from 0 in declaration
 * order. Forty-two of the forty-five PEnum types end with OTHER, NOTKNOWN and UNSET; the other
 * three end with USERDEFINED and NOTDEFINED instead.
 */
namespace GeometryGym.Ifc
{
	/// <summary>
	/// default(PEnum_AirTerminalLocation) is SIDEWALLHIGH (value 0), not UNSET. UNSET here is 8
	/// because it is the ninth member, so a field that is never assigned reads as a real choice.
	/// </summary>
	internal enum PEnum_AirTerminalLocation { SIDEWALLHIGH, SIDEWALLLOW, CEILINGPERIMETER, CEILINGINTERIOR, FLOOR, SILL, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// UNSET has a different number in each enum: here it is 5, in the line above it is 8. Compare
	/// against the member itself, never against a shared integer.
	/// </summary>
	internal enum PEnum_AirTerminalMountingType { SURFACE, FLATFLUSH, LAYIN, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AirTerminalShape { ROUND, RECTANGULAR, SQUARE, SLOT, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AssemblyPlace { FACTORY, OFFSITE, SITE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AssetAccountingType { FIXED, NONFIXED, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AssetInsuranceType { PERSONAL, REAL, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AssetTaxType { CAPITALISED, EXPENSED, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualAmplifierType { FIXED, VARIABLE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualCameraType { PHOTO, VIDEO, AUDIOVIDEO, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// NONE is a real answer, meaning no touch screen, and is kept apart from NOTKNOWN and UNSET.
	/// </summary>
	internal enum PEnum_AudioVisualDisplayTouchScreen { SINGLETOUCH, MULTITOUCH, NONE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualDisplayType { CRT, DLP, LCD, LED, PLASMA, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualPlayerType { AUDIO, VIDEO, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// Only the three generic members exist, so a projector value can only be OTHER, NOTKNOWN or
	/// UNSET.
	/// </summary>
	internal enum PEnum_AudioVisualProjectorType { OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualReceiverType { AUDIO, AUDIOVIDEO, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualSpeakerMounting { FREESTANDING, CEILING, WALL, OUTDOOR, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualSpeakerType { FULLRANGE, MIDRANGE, WOOFER, TWEETER, COAXIAL, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_AudioVisualTunerType { AUDIO, VIDEO, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_BoilerOperatingMode { FIXED, TWOSTEP, MODULATING, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// A member's name is also its text through ToString, so PHASE_L1 yields "PHASE_L1"; renaming a
	/// member changes that text.
	/// </summary>
	internal enum PEnum_ConductorFunctionEnum { PHASE_L1, PHASE_L2, PHASE_L3, NEUTRAL, PROTECTIVEEARTH, PROTECTIVEEARTHNEUTRAL, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_DistributionPortElectricalType { ACPLUG, DCPLUG, COAXIAL, CRIMP, RJ, RADIO, DIN, DSUB, DVI, EIAJ, HDMI, RCA, SOCKET, TRS, USB, XLR, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_DistributionPortGender { MALE, FEMALE, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// Has no NOTKNOWN or UNSET; an absent value is NOTDEFINED (16), while default(T) is
	/// BEADEDSLEEVE.
	/// </summary>
	internal enum PEnum_DuctConnectionType { BEADEDSLEEVE, COMPRESSION, CRIMP, DRAWBAND, DRIVESLIP, FLANGED, OUTSIDESLEEVE, SLIPON, SOLDERED, SSLIP, STANDINGSEAM, SWEDGE, WELDED, OTHER, NONE, USERDEFINED, NOTDEFINED }
	internal enum PEnum_ElectricActuatorType { MOTORDRIVE, MAGNETIC, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_ElementStatus { NEW, EXISTING, DEMOLISH, TEMPORARY, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_EnergySource { COAL, COAL_PULVERIZED, ELECTRICITY, GAS, OIL, PROPANE, WOOD, WOOD_CHIP, WOOD_PELLET, WOOD_PULVERIZED, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_FailPosition { FAILOPEN, FAILCLOSED, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_HeatTransferType { SENSIBLE, LATENT, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// Ends with USERDEFINED and NOTDEFINED and has no OTHER; default(T) is ACQUISITION, not
	/// NOTDEFINED.
	/// </summary>
	internal enum PEnum_LifeCyclePhase { ACQUISITION, CRADLETOSITE, DECONSTRUCTION, DISPOSAL, DISPOSALTRANSPORT, GROWTH, INSTALLATION, MAINTENANCE, MANUFACTURE, OCCUPANCY, OPERATION, PROCUREMENT, PRODUCTION, PRODUCTIONTRANSPORT, RECOVERY, REFURBISHMENT, REPAIR, REPLACEMENT, TRANSPORT, USAGE, WASTE, WHOLELIFECYCLE, USERDEFINED, NOTDEFINED }
	internal enum PEnum_LightFixtureMountingType { CABLESPANNED, FREESTANDING, POLE_SIDE, POLE_TOP, RECESSED, SURFACE, SUSPENDED, TRACKMOUNTED, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_LightFixturePlacingType { CEILING, FLOOR, FURNITURE, POLE, WALL, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// Follows the same tail as the duct connection set: OTHER, NONE, USERDEFINED, NOTDEFINED, with
	/// BRAZED as the default.
	/// </summary>
	internal enum PEnum_PipeEndStyleTreatment { BRAZED, COMPRESSION, GROOVED, OUTSIDESLEEVE, SOLDERED, SWEDGE, THREADED, WELDED, OTHER, NONE, USERDEFINED, NOTDEFINED }
	internal enum PEnum_PipeFittingJunctionType { TEE, CROSS, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_PropertyAgreementType { ASSIGNMENT, LEASE, TENANT, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// NONE means no base and is distinct from NOTKNOWN.
	/// </summary>
	internal enum PEnum_PumpBaseType { FRAME, BASE, NONE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_PumpDriveConnectionType { DIRECTDRIVE, BELTDRIVE, COUPLING, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_ReinforcementBarAllocationType { SINGLE, DOUBLE, ALTERNATE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_SpaceHeaterConvectorType { FORCED, NATURAL, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_SpaceHeaterHeatTransferDimension { POINT, PATH, SURFACE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_SpaceHeaterHeatTransferMedium { WATER, STEAM, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_SpaceHeaterPlacementType { BASEBOARD, TOWELWARMER, SUSPENDED, WALL, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_SpaceHeaterRadiatorType { FINNEDTUBE, PANEL, SECTIONAL, TUBULAR, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_SpaceHeaterTemperatureClassification { LOWTEMPERATURE, HIGHTEMPERATURE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_ValveMechanism { BALL, BUTTERFLY, CONFIGUREDGATE, GLAND, GLOBE, LUBRICATEDPLUG, NEEDLE, PARALLELSLIDE, PLUG, WEDGEGATE, OTHER, NOTKNOWN, UNSET }
	internal enum PEnum_ValveOperation { DROPWEIGHT, FLOAT, HYDRAULIC, LEVER, LOCKSHIELD, MOTORIZED, PNEUMATIC, SOLENOID, SPRING, THERMOSTATIC, WHEEL, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// Identifiers cannot start with a digit, so port counts sit inside the names, as in
	/// ANGLED_2_PORT.
	/// </summary>
	internal enum PEnum_ValvePattern { SINGLEPORT, ANGLED_2_PORT, STRAIGHT_2_PORT, STRAIGHT_3_PORT, CROSSOVER_4_PORT, OTHER, NOTKNOWN, UNSET }
	/// <summary>
	/// Values ascend IFC2x3=0, IFC4=1, IFC4A1=2, IFC4A2=3, so &lt; and &gt; follow this order.
	/// Inserting a member in the middle shifts every later value. default(T) is IFC2x3.
	/// </summary>
	internal enum ReleaseVersion { IFC2x3, IFC4, IFC4A1, IFC4A2 }
}
