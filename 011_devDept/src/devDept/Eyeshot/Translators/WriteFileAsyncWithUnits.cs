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
		/// Gets or sets the units the file is written in.
		/// </summary>
		public linearUnitsType Units { get; set; }
	}
}
