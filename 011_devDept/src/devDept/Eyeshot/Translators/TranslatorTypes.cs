using System.Collections.Generic;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// The export format to be used when writing AutoCAD files.
	/// </summary>
	public enum autodeskExportType : byte
	{
		/// <summary>
		/// 
		/// </summary>
		Embedded = 0,

		/// <summary>
		/// 
		/// </summary>
		ExternalReference = 1,

		/// <summary>
		/// 
		/// </summary>
		ExternalReferenceOverwrite = 2
	};

	/// <summary>
	/// 
	/// </summary>
	/// <exclude />
	public enum autodeskSourceType : byte
	{
		/// <summary>
		/// 
		/// </summary>
		Default = 0,

		/// <summary>
		/// 
		/// </summary>
		Anonymous,

		/// <summary>
		/// 
		/// </summary>
		Exploded
	}

	/// <summary>
	/// The version of the DWG file stream to be exported.
	/// </summary>
	public enum autodeskVersionType
	{
		/// <summary>
		/// 
		/// </summary>
		Release12,

		/// <summary>
		/// 
		/// </summary>
		Release13,

		/// <summary>
		/// 
		/// </summary>
		Release14,

		/// <summary>
		/// 
		/// </summary>
		Acad2000,

		/// <summary>
		/// 
		/// </summary>
		Acad2004,

		/// <summary>
		/// 
		/// </summary>
		Acad2007,

		/// <summary>
		/// 
		/// </summary>
		Acad2010,

		/// <summary>
		/// 
		/// </summary>
		Acad2013,

		/// <summary>
		/// 
		/// </summary>
		Acad2018
	};

	/// <summary>
	/// 
	/// </summary>
	public interface IEyeIfcObject
	{
		/// <summary>
		/// 
		/// </summary>
		string GUID { get; set; }

		/// <summary>
		/// 
		/// </summary>
		string Parent { get; set; }

		/// <summary>
		/// 
		/// </summary>
		Dictionary<string, string> Identification { get; set; }

		/// <summary>
		/// 
		/// </summary>
		Dictionary<string, Dictionary<string, object>> Properties { get; set; }

		/// <summary>
		/// 
		/// </summary>
		Geometry.Transformation LocalTransformation { get; set; }

		/// <summary>
		/// 
		/// </summary>
		Geometry.Transformation GlobalTransformation { get; set; }
	}
}
