/*
 * Surrogates that flatten entities and property objects into serializable fields and rebuild them.
 * Each rebuild first constructs the object from its key fields in `ConvertToObject`, then lets
 * `CopyDataToObject` fill in the rest. `CopyDataFromObject` does the reverse when saving. The arc
 * surrogate adds the angle domain to circle data and can instead rebuild a path from tessellation
 * vertices. The misc-properties surrogate wraps each XData value in a `ProtoObject` for storage
 * and unwraps it on load, and its implicit operators map null to null in both directions.
 */
using System;
using System.Linq;
using System.Web;
using System.Diagnostics;
using System.Reflection.Emit;
using devDept.Geometry;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Eyeshot;
using Attribute = devDept.Eyeshot.Entities.Attribute;

namespace devDept.Serialization
{
	public class ArcSurrogate : CircleSurrogate
	{
		public Interval Domain;
		public ArcSurrogate(Arc arc)
			: base(arc)
		{
		}

		protected override Entity ConvertToObject()
		{
			//Tessellation della entity
			if (DeserializationContent == contentType.Tessellation)
			{
				return CreateLinearPathOrGhostEntity(Vertices, typeof(Arc));
			}
			// The arc lies in `Plane`, is centred at the plane origin, and spans the stored domain
			// from t0 to t1.
			Arc arc = new Arc(Plane, Plane.Origin, Radius, Domain.t0, Domain.t1);
			CopyDataToObject(arc);
			return arc;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			// The domain is copied only when the entity really is an `Arc`; the base class copies
			// the circle fields either way.
			var arc = entity as Arc;
			if (arc != null)
			{
				this.Domain = arc.Domain;
			}
			base.CopyDataFromObject(entity);
		}

		protected override bool CheckSurrogateData(contentType content, string logMessage = null)
		{
			// Only tessellation content is checked: null or empty vertices are logged and
			// rejected, using the caller's message if one was given. Any other content passes.
			if (content == contentType.Tessellation)
			{
				if (Vertices == null || Vertices.Length == 0)
				{
					WriteLog(logMessage ?? global::StringResolver.Lookup(965898922));
					return false;
				}
			}
			return true;
		}
	}

	public class AttributeReferenceDataSurrogate : AttributeBaseSurrogate
	{
		internal AttributeReferenceDataSurrogate(AttributeReference attributeReferenceData)
			: base(attributeReferenceData)
		{
		}

		//CONVERT SURROGATE TO REAL OBJECT
		protected override Entity ConvertToObject()
		{
			var attributeReferenceData = new AttributeReference(Plane, Plane.Origin, TextString, Height);
			CopyDataToObject(attributeReferenceData);
			return attributeReferenceData;
		}
	}

	public class AttributeSurrogate : AttributeBaseSurrogate
	{
		public string Value;
		public string Prompt;

		public AttributeSurrogate(Attribute att)
			: base(att)
		{
		}

		protected override Entity ConvertToObject()
		{
			var attribute = new Attribute(Plane, Plane.Origin, TextString, Value, Height);
			CopyDataToObject(attribute);
			return attribute;
		}

		/// <summary>
		/// `Value` and `Prompt` are set before the shared data. `Prompt` is not a constructor
		/// argument, so this is the only place it is restored.
		/// </summary>
		protected override void CopyDataToObject(Entity entity)
		{
			(entity as Attribute).Value = Value;
			(entity as Attribute).Prompt = Prompt;
			base.CopyDataToObject(entity);
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			var attribute = entity as Attribute;
			Value = attribute.Value;
			Prompt = attribute.Prompt;
			base.CopyDataFromObject(entity);
		}
	}

	public class AutodeskMiscPropertiesSurrogate : Surrogate<AutodeskMiscProperties>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<KeyValuePair<short, ProtoObject>> xData;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double thickness;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Vector3D extrusionDir;

		public AutodeskMiscPropertiesSurrogate(AutodeskMiscProperties autodeskMiscProperties)
			: base(autodeskMiscProperties)
		{
		}

		public List<KeyValuePair<short, ProtoObject>> XData
		{
			get
			{
				return xData;
			}
			set
			{
				xData = value;
			}
		}

		public double Thickness
		{
			get
			{
				return thickness;
			}
			set
			{
				thickness = value;
			}
		}

		public Vector3D ExtrusionDir
		{
			get
			{
				return extrusionDir;
			}
			set
			{
				extrusionDir = value;
			}
		}

		protected override AutodeskMiscProperties ConvertToObject()
		{
			// XData is not a constructor argument; `CopyDataToObject` supplies it next.
			var properties = new AutodeskMiscProperties(Thickness, ExtrusionDir);
			CopyDataToObject(properties);
			return properties;
		}

		protected override void CopyDataToObject(AutodeskMiscProperties autodeskMiscProperties)
		{
			// When XData is null, the object keeps the XData it was constructed with. Otherwise a
			// new list replaces it, with keys and order kept. A null `ProtoObject` gives a null
			// value, so (1000, null) stays (1000, null).
			if (XData != null)
			{
				autodeskMiscProperties.XData = new List<KeyValuePair<short, object>>();
				foreach (KeyValuePair<short, ProtoObject> entry in XData)
				{
					ProtoObject protoObject = entry.Value;
					autodeskMiscProperties.XData.Add(new KeyValuePair<short, object>(entry.Key, protoObject?.Object));
				}
			}
		}

		protected override void CopyDataFromObject(AutodeskMiscProperties autodeskMiscProperties)
		{
			ExtrusionDir = autodeskMiscProperties.ExtrusionDir;
			Thickness = autodeskMiscProperties.Thickness;
			if (autodeskMiscProperties.XData != null)
			{
				XData = new List<KeyValuePair<short, ProtoObject>>();
				foreach (var item in autodeskMiscProperties.XData)
				{
					// Every value is wrapped, including null values, so the saved list has one
					// entry per source entry.
					XData.Add(new KeyValuePair<short, ProtoObject>(item.Key, new ProtoObject(item.Value)));
				}
			}
		}

		public static implicit operator AutodeskMiscProperties(AutodeskMiscPropertiesSurrogate surrogate)
		{
			// A null surrogate converts to null instead of failing.
			return surrogate?.ConvertToObject();
		}
		public static implicit operator AutodeskMiscPropertiesSurrogate(AutodeskMiscProperties source)
		{
			return source?.ConvertToSurrogate();
		}
	}
}
