using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
	/// <summary>
	/// Represents an entity that make up a Sketch.
	/// </summary>
	/// <remarks>
	/// The <see cref="SketchItem"/> class is the base class of all sketch entities like points, lines, arcs, circles, ...
	/// </remarks>
	[Serializable()]
	public abstract class SketchItem : SketchBase
	{
		/// <summary>
		/// Reference to the associated <see cref="SketchInternal"/> entity.
		/// </summary>
		internal SketchInternal SketchInternal;

		#region Destroy

		/// <summary>
		/// Gets a value indicating whether the <see cref="SketchItem"/> is in the destroyed state.
		/// </summary>
		/// <value>
		/// <b>True</b> if the entity is in the destroyed state, otherwise <b>false</b>.
		/// Default value is <b>false</b>.
		/// </value>
		public bool IsDestroyed { get; private set; }

		/// <summary>
		/// Destroys the <see cref="SketchItem"/> object.
		/// </summary>
		public virtual void Destroy()
		{
			if (IsDestroyed)
				return;

			// The flag is set before the item is removed from its sketch, so any nested call to
			// Destroy during removal or OnDestroy returns at the guard above.
			IsDestroyed = true;

			// An item without a sketch is only flagged as destroyed; OnDestroy still runs.
			if (SketchInternal != null)
				SketchInternal.RemoveEntity(this);

			OnDestroy();
		}

		/// <summary>
		/// Method to be overridden to react to the destruction of the entity.
		/// </summary>
		private protected virtual void OnDestroy() { }

		#endregion

		#region Id

		/// <summary>
		/// Id of the entity.
		/// </summary>
		Id id;

		/// <summary>
		/// Gets the Id of the entity.
		/// </summary>
		internal override Id GetId()
		{
			return id;
		}

		internal override void SetId(Id value)
		{
			id = value;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SketchItem"/> class for a separate sketch system.		
		/// </summary>
		protected SketchItem(SketchItem another) : base(another)
		{
			IsDestroyed = another.IsDestroyed;
			SetId(another.GetId());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SketchItem"/> class for a separate sketch system.		
		/// </summary>
		protected SketchItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SketchItem"/> class for a sketch system.
		/// </summary>		
		internal SketchItem(SketchInternal parentSketchInternal)
		{
			if (parentSketchInternal != null)
			{
				SketchInternal = parentSketchInternal;
				// With a null parent the item gets no identifier and keeps the default value.
				SetId(parentSketchInternal.idGenerator.New());
			}
		}

		#endregion

		#region Serialization

		/// <summary>
		///  Initializes a new instance of the <see cref="SketchItem"/> class using another entity, a serialization info and streaming context.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected SketchItem(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			SketchInternal = (SketchInternal)info.GetValue("SketchInternal", typeof(SketchInternal));
		}

		#endregion

		#region Methods

		internal override SketchBase GetSketchBase()
		{
			return SketchInternal;
		}

		internal override ISketchBase FindSketch(Id id)
		{
			return null;
		}

		internal virtual IEnumerable<Param> EnumerateParams()
		{
			yield break;
		}

		internal virtual IEnumerable<Exp> EnumerateExps()
		{
			yield break;
		}

		#endregion

		#region WriteXml / ReadXml

		internal virtual void WriteXml(XmlTextWriter writer)
		{
			// The identifier is written as text and turned back into an Id by AssignId when read.
			writer.WriteAttributeString("id", GetId().ToString());
			WriteCustomXml(writer);
		}

		/// <summary>
		/// Method to be overridden for custom XML output.
		/// </summary>
		/// <param name="writer">writer</param>
		private protected virtual void WriteCustomXml(XmlTextWriter writer) { }

		internal virtual void ReadXml(XmlNode node)
		{
			// The node must carry an "id" attribute; if it is missing, the lookup returns null and
			// reading its value throws.
			AssignId(node.Attributes["id"].Value);
			ReadXmlContent(node);
		}

		internal void AssignId(string id)
		{
			// This requires the item to belong to a sketch; an item built without one has no
			// SketchInternal to create the identifier.
			Id idDes = SketchInternal.idGenerator.Create(id);

			// During an import the item keeps the identifier it already has, and the identifier
			// read from the file is mapped to it so references to the file's identifier can be
			// redirected. Without a mapping the item takes the file's identifier directly.
			if (SketchInternal.idMapping != null)
				SketchInternal.idMapping[idDes] = GetId();
			else
				SetId(idDes);
		}

		/// <summary>
		/// Method to be overridden for custom XML input.
		/// </summary>
		/// <param name="node">The XML node from that the data has to be loaded</param>
		private protected virtual void ReadXmlContent(XmlNode node) { }

		#endregion

		#region IsValid

		internal virtual bool IsValid()
		{
			return CheckValid();
		}

		/// <summary>
		/// Method to be overridden for the validity check of the <see cref="SketchItem"/>.
		/// </summary>
		private protected virtual bool CheckValid()
		{
			// An item is invalid unless a subclass overrides this check.
			return false;
		}

		#endregion

		#region Surrogates

		/// <summary>
		/// Converts the object to its serializable surrogate.
		/// </summary>
		/// <returns>The serializable surrogate.</returns>
		public virtual SketchItemSurrogate ConvertToSurrogate()
		{
			return null;
		}

		/// <summary>
		/// Converts the object into a <see cref="SerializationInfo"/> object of the <see href="https://learn.microsoft.com/en-us/dotnet/api/system.runtime.serialization">System.Runtime.Serialization</see>,
		/// used by the <see cref="SerializationInfo"/> to capture an object's state.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		/// <seealso href="https://learn.microsoft.com/en-us/dotnet/api/system.runtime.serialization.iserializable.getobjectdata">ISerializable.GetObjectData</seealso>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The key must match the one read in the serialization constructor.
			info.AddValue("SketchInternal", SketchInternal);
		}

		#endregion
	}
}
