using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Serialization;
using System.Runtime.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Represents an <see href="http://www.buildingsmart-tech.org/ifc">IFC</see> block reference.
	/// </summary>
	[Serializable]
	public class IfcBlockReference : BlockReference, IIfcEntity, IEyeIfcObject
	{
		/// <summary>
		/// Constructor for defining block reference.
		/// </summary>
		/// <param name="blockName">Name of the block to which the reference is referring</param>
        public IfcBlockReference(string blockName)
			: base(blockName)
		{
			// Creates empty Identification, Materials and Properties so Dump can enumerate them
			// without a null check.
			InitializeCollections();
		}

		/// <summary>
		/// Constructor for defining block reference with a transformation.
		/// </summary>
		/// <param name="t">Transformation</param>
		/// <param name="blockName">Name of the block to which the reference is referring</param>
        public IfcBlockReference(Transformation t, string blockName)
			: base(t, blockName)
		{
			InitializeCollections();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected IfcBlockReference (IfcBlockReference another) : base (another)
        {
            // The copy shares the dictionaries, lists and transformations with the source rather
            // than duplicating them, so changing one instance's collections changes the other's
            // too.
            this.GUID = another.GUID;
            this.Parent = another.Parent;
            this.Identification = another.Identification;
            this.Materials = another.Materials;
            this.Properties = another.Properties;
            this.Axes = another.Axes;
            this.Openings = another.Openings;
            this.GlobalTransformation = another.GlobalTransformation;
            this.LocalTransformation = another.LocalTransformation;
		}

		/// <summary>
		/// Global unique identifier of this element.
		/// </summary>
		public string GUID { get; set; }

		/// <summary>
		/// Global unique identifier of the parent element.
		/// </summary>
		public string Parent { get; set; }
		/// <summary>
		/// Axes and Openings are not created here, so after the public constructors they stay null
		/// until assigned.
		/// </summary>
		private void InitializeCollections()
		{
			// Initialization code.
			this.Identification = new Dictionary<string, string>();
			this.Materials = new Dictionary<string, double>();
			this.Properties = new Dictionary<string, Dictionary<string, object>>();
		}
		/// <summary>
		/// Key/values pairs describing identification data for the group of IFC attributes that is referred to by pset_Collumn_Common
		/// This pset contain properties that are common to all occurrences of a specific column type.
		/// </summary>
		public Dictionary<string, string> Identification { get; set; }

		/// <summary>
		/// Key/values pairs containing the volume for each material composing this Block. Key is the material identification number in the project.
		/// </summary>
		public Dictionary<string, double> Materials { get; set; }
        /// <summary>
        /// Gets and sets local transformation
        /// </summary>
        public Transformation LocalTransformation { get; set; }
        /// <summary>
        /// Gets and sets global transformation
        /// </summary>
        public Transformation GlobalTransformation { get; set; }

		/// <summary>
		/// Key/values pairs describing the shared properties of this type for its occurrences.
		/// Key is the property group identification number.
		/// </summary>
		public Dictionary<string, Dictionary<string, object>> Properties { get; set; }
        /// <summary>
        /// Axes of the current block reference.
        /// </summary>
        public List<ICurve> Axes { get; set; }
        /// <summary>
        /// OpeningElements of the current block reference.
        /// </summary>
        public List<IfcMesh> Openings { get; set; }
		

		/// <summary>
		/// Converts an object into its surrogate.
		/// </summary>
		public override EntitySurrogate ConvertToSurrogate()
		{
			// The surrogate is built from this instance so that surrogate-based serialization
			// keeps the IFC-specific data.
			return new IfcBlockReferenceSurrogate(this);
		}

		/// <summary>
		/// Used in native serialization/deserialization
		/// </summary>
		public IfcBlockReference(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
            // The key strings must match those written in GetObjectData exactly; renaming any of
            // them makes previously saved data unreadable.
            this.GUID = info.GetString("glQja");
            this.Parent = info.GetString("glOMf");

            this.Identification = (Dictionary<string, string>)info.GetValue("pNu", typeof(Dictionary<string, string>));
            this.Materials = (Dictionary<string, double>)info.GetValue("r-x", typeof(Dictionary<string, double>));
            this.Properties = (Dictionary<string, Dictionary<string, object>>)info.GetValue("qKk", typeof(Dictionary<string, Dictionary<string, object>>));
            this.Axes = (List<ICurve>)info.GetValue("glOQu", typeof(List<ICurve>));
            this.Openings = (List<IfcMesh>)info.GetValue("glOFF", typeof(List<IfcMesh>));
            this.GlobalTransformation = (Transformation)info.GetValue("glONQ", typeof(Transformation));
            this.LocalTransformation = (Transformation)info.GetValue("glOby", typeof(Transformation));
		}

		/// <summary>
		/// Used in native serialization/deserialization
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);

            info.AddValue("glQja", this.GUID);
            info.AddValue("glOMf", this.Parent);

            // Each key here is read back by the serialization constructor with the same string and
            // type, so changing a key or a collection type on one side only breaks the round trip.
            info.AddValue("pNu", this.Identification);
            info.AddValue("r-x", this.Materials);
            info.AddValue("qKk", this.Properties);
            info.AddValue("glOQu", this.Axes);
            info.AddValue("glOFF", this.Openings);
            info.AddValue("glONQ", this.GlobalTransformation);
            info.AddValue("glOby", this.LocalTransformation);
		}

		/// <summary>
		/// Returns a copy of the current instance.
		/// </summary>
		public override object Clone()
		{
			// Uses the copy constructor, so the clone shares its collections with this instance.
			return new IfcBlockReference(this);
		}
		/// <summary>
		/// Returns a string containing all the entity's fields.
		/// </summary>
		public override string Dump()
		{
			// The IFC section is appended after the base dump, so the base entity's fields always
			// come first.
			string ret = base.Dump();

			ret += "------------------------------------ IFC block reference data ------------------------------------ \r\n";
            ret += "IFC block reference:\r\n";
			ret = ret + "     GUID: " + this.GUID + "\r\n";
			// Enumerating keys and then calling TryGetValue returns the value already present,
			// since the dictionary is not changed during the loop.
			foreach (string prop in this.Identification.Keys)
			{
				string tmpIdentificationItem;
				this.Identification.TryGetValue(prop, out tmpIdentificationItem);
				ret = ret + "     " + prop + ": " + tmpIdentificationItem + "\r\n";
			}
			ret += "     Materials:\r\n";
			foreach (string mat in this.Materials.Keys)
			{
				// The number is written with the current culture's formatting, so the decimal
				// separator in the dump depends on the machine settings.
				double tmpWeightItem;
				this.Materials.TryGetValue(mat, out tmpWeightItem);
				ret = ret + "     " + mat + ": " + tmpWeightItem + "\r\n";
			}
			foreach (KeyValuePair<string, Dictionary<string, object>> item in this.Properties)
			{
				ret = ret + "\r\n" + item.Key + "\r\n";
				foreach (KeyValuePair<string, object> property in item.Value)
				{
					string value;
					// Property values may be null; they are shown as an empty value instead of
					// throwing.
					if (property.Value != null)
						value = property.Value.ToString();
					else
						value = string.Empty;
					ret = ret + "     " + property.Key + ": " + value + "\r\n";
				}
			}

			return ret;
		}
	}
}
