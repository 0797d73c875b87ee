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
		/// <summary>
		/// The units and the header texts written, taken from <see cref="WriteParamsWithUnits"/> when
		/// the parameters are of that kind.
		/// </summary>
		protected linearUnitsType units;
		protected string author = string.Empty;
		protected string organization = string.Empty;
		protected string originatingSystem = string.Empty;

		protected WriteFileAsyncWithUnits(WriteParams writeParams, Stream stream) : base(writeParams, stream)
		{
			ReadUnits(writeParams);
		}

		protected WriteFileAsyncWithUnits(WriteParams writeParams, string filePath) : base(writeParams, filePath)
		{
			ReadUnits(writeParams);
		}

		private void ReadUnits(WriteParams writeParams)
		{
			if (writeParams is WriteParamsWithUnits withUnits)
			{
				units = withUnits.Units;
				author = withUnits.Author;
				organization = withUnits.Organization;
				originatingSystem = withUnits.OriginatingSystem;
			}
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
		/// Gets or sets the units the file is written in.
		/// </summary>
		public linearUnitsType Units
		{
			get { return units; }
			set { units = value; }
		}
	}
}
