/*
 * Declares the enumerations for a licensing module: admin and secure-storage requirements, custom
 * field kinds, theme styling, storage locations and their state, machine profile entries, and time
 * and use limits; two are combinable bit flags.
 */
using System;

namespace ZaltaVex.Licensing.v5
{
	enum AdminRunRequirement
	{
		No,
		ApplicationsAndServices,
		All
	}

	enum CustomFieldType
	{
		Text,
		MultiLine,
		Checkbox,
		/// <summary>
		/// Value 3 is skipped, so Password becomes 5.
		/// </summary>
		Header = 4,
		Password,
		Custom = 16,
	}

	enum EdgeScaling
	{
		Stretch,
		Tile,
	}

	enum GradientStyle
	{
		Linear,
		Reflected,
		Radial
	}

	[Flags]
	enum LocationDispositions
	{
		NotSet = 0,
		FileSystem = 1,
		Embedded = 2,
		Shared = 4
	}

	enum LocationState
	{
		Unknown,
		Altered,
		Unaltered
	}

	enum MachineProfileEntryType
	{
		NotSet = 0,
		Cpu,
		Memory,
		MACAddress,
		SystemDrive,
		CDRom,
		VideoCard,
		Scsi,
		Ide,
		Motherboard,
		Custom1 = 100,
		Custom2,
		Custom3,
		Custom4,
		/// <summary>
		/// PartialFlag sits outside this mask, so for example Cpu|PartialFlag (0x40000001) ANDed
		/// with TypeMask yields 1, which is Cpu.
		/// </summary>
		TypeMask = 0x0FFFFFFF,
		PartialFlag = 0x40000000
	}

	enum MachineType
	{
		Any,
		Desktop,
		Laptop,
		Physical,
		Virtual,
	}

	[Flags]
	enum SaveLocations
	{
		NotSet = 0,
		OriginalLocation = 1,
		SharedFolder = 2
	}

	enum SecureStorageRequirement
	{
		NotRequired,
		RequiredExceptWeb,
		Required
	}

	enum ShowFormOption
	{
		Never,
		Always,
		BeforeExpires,
		AfterExpires,
		FirstTimeAndExpires
	}

	enum ThemeFont
	{
		Normal = 0,
		Bold,
		Medium,
		Title,
		Header,
		Field
	}

	enum TimeLimitType
	{
		AtATime,
		Cumulative,
		FromFirstUse,
		SpecificDate
	}

	enum UseLimitType
	{
		AtATime,
		Cumulative
	}
}
