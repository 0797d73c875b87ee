using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using ProtoBuf.Meta;

namespace devDept.Serialization
{
	/// <summary>
	/// Base of the protobuf serializers: holds a type model that a subclass fills in
	/// <see cref="FillModel"/>, and writes and reads length-prefixed items with it.
	/// </summary>
	public abstract partial class FileSerializer
	{
		private RuntimeTypeModel model;
		private bool compiled;

		/// <summary>
		/// Gets or sets the version of the file header written.
		/// </summary>
		public int HeaderVersion { get; set; }

		/// <summary>
		/// Gets the type model; null until <see cref="InitializeModel"/> is called.
		/// </summary>
		protected RuntimeTypeModel Model
		{
			get { return model; }
		}

		/// <summary>
		/// Creates a new type model and fills it. With autoAddMissingTypes false only the types
		/// added in <see cref="FillModel"/> can be written.
		/// </summary>
		protected void InitializeModel(bool autoAddMissingTypes)
		{
			model = RuntimeTypeModel.Create();
			model.AutoAddMissingTypes = autoAddMissingTypes;
			compiled = false;
			FillModel();
		}

		/// <summary>
		/// Adds the serialized types to <see cref="Model"/>; subclasses add theirs after the base.
		/// </summary>
		protected virtual void FillModel()
		{
		}

		/// <summary>
		/// Compiles the model in place; it takes no new types afterwards.
		/// </summary>
		protected void CompileModel()
		{
			model.CompileInPlace();
			compiled = true;
		}

		protected bool ModelIsCompiled()
		{
			return compiled;
		}

		protected void SerializeWithLengthPrefix(Stream stream, object item, int fieldNumber)
		{
			model.SerializeWithLengthPrefix(stream, item, item.GetType(), PrefixStyle.Base128, fieldNumber);
		}

		/// <summary>
		/// Reads one item; haveObject is false (and the result default) when the stream holds none.
		/// </summary>
		protected T DeserializeWithLengthPrefix<T>(Stream stream, out long bytesRead, out bool haveObject, int fieldNumber)
		{
			object item = model.DeserializeWithLengthPrefix(stream, null, typeof(T), PrefixStyle.Base128, fieldNumber, null, out bytesRead);
			// Even an empty item takes its prefix bytes, so nothing read means no item.
			haveObject = bytesRead > 0;
			return haveObject ? (T)item : default(T);
		}

		/// <summary>
		/// Reads one item and adds the bytes read to bytesRead.
		/// </summary>
		protected T DeserializeWithLengthPrefix<T>(Stream stream, ref long bytesRead, int fieldNumber)
		{
			T item = DeserializeWithLengthPrefix<T>(stream, out long read, out bool _, fieldNumber);
			bytesRead += read;
			return item;
		}

		/// <summary>
		/// Reads the items up to the end of the stream.
		/// </summary>
		protected T[] DeserializeAllItemsWithLengthPrefix<T>(Stream stream, int fieldNumber)
		{
			List<T> items = new List<T>();
			foreach (object item in model.DeserializeItems(stream, typeof(T), PrefixStyle.Base128, fieldNumber, null))
				items.Add((T)item);
			return items.ToArray();
		}
	}
}
