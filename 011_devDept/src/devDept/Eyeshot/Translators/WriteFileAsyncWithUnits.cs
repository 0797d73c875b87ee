using System.Collections.Generic;
using System.IO;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Base for the file writers that write lengths in given units.
	/// </summary>
	public abstract partial class WriteFileAsyncWithUnits : WriteFileAsync
	{
		protected WriteFileAsyncWithUnits(WriteParams writeParams, Stream stream) : base(writeParams, stream)
		{
		}

		protected WriteFileAsyncWithUnits(WriteParams writeParams, string filePath) : base(writeParams, filePath)
		{
		}

		protected WriteFileAsyncWithUnits(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units)
			: base(entList, layerList, blockDict, stream)
		{
			Units = units;
		}

		protected WriteFileAsyncWithUnits(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, linearUnitsType units)
			: base(entList, layerList, blockDict, filePath)
		{
			Units = units;
		}

		/// <summary>
		/// The units the file is written in.
		/// </summary>
		protected linearUnitsType units;

		/// <summary>
		/// The header of the file: who wrote it, for which organization, with which system.
		/// </summary>
		protected string author = string.Empty;

		protected string organization = string.Empty;

		protected string originatingSystem = string.Empty;

		/// <summary>
		/// Gets or sets the units the file is written in.
		/// </summary>
		public linearUnitsType Units
		{
			get { return units; }
			set { units = value; }
		}

		/// <summary>
		/// Takes the units and the header of <see cref="WriteParamsWithUnits"/>, when the parameters carry them.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			if (WriteParams is WriteParamsWithUnits withUnits)
			{
				units = withUnits.Units;
				author = withUnits.Author;
				organization = withUnits.Organization;
				originatingSystem = withUnits.OriginatingSystem;
			}
		}
	}
}
