/*
 * Holds the options for saving a model to a file, on top of the entity, layer and drawing data
 * that the base parameters carry. The document-based constructors keep the DesignDocument so that
 * the thumbnail option can check for a workspace. The collection-based constructors never store a
 * document and always turn thumbnails off. The serializer version is fixed when the object is
 * built, and the file mode can change only through the internal SetFileMode; the public collection
 * constructor sets it to Standard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	public class WriteFileParams : WriteParamsWithDrawing
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int version = Serializer.LastVersion;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private serializationType serializationMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private fileType fileMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private contentType content = contentType.GeometryAndTessellation;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string tag;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool purge;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool saveThumbnail;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DesignDocument designDocument;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color thumbnailBackgroundColor = Color.Empty;

		public int Version => version;

		public serializationType SerializationMode
		{
			get
			{
				return serializationMode;
			}
			set
			{
				serializationMode = value;
			}
		}

		public fileType FileMode => fileMode;

		public contentType Content
		{
			get
			{
				return content;
			}
			set
			{
				content = value;
			}
		}

		public string Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		public bool Purge
		{
			get
			{
				return purge;
			}
			set
			{
				purge = value;
			}
		}

		public bool SaveThumbnail
		{
			get
			{
				return saveThumbnail;
			}
			set
			{
				// Turning thumbnails on needs a workspace, so the setter throws when the document
				// has none. Setting false skips the check and never reads designDocument, which
				// lets the collection constructor assign false when no document is stored.
				if (value && designDocument.workspace == null)
				{
					throw new EyeshotException(StringLookup.GetString(1159917543));
				}
				saveThumbnail = value;
			}
		}

		public Color ThumbnailBackgroundColor
		{
			get
			{
				return thumbnailBackgroundColor;
			}
			set
			{
				thumbnailBackgroundColor = value;
			}
		}

		public WriteFileParams(DesignDocument designDocument, contentType contentType = contentType.GeometryAndTessellation, serializationType serializationType = serializationType.Uncompressed, bool selectedOnly = false, bool? saveThumbnail = null, bool openBlockOnly = false)
			: this(designDocument, null, contentType, serializationType, selectedOnly, saveThumbnail, openBlockOnly)
		{
		}

		public WriteFileParams(DesignDocument designDocument, DrawingDocument drawing, contentType contentType = contentType.GeometryAndTessellation, serializationType serializationType = serializationType.Uncompressed, bool selectedOnly = false, bool? saveThumbnail = null, bool openBlockOnly = false)
			: base(designDocument, drawing, selectedOnly, openBlockOnly)
		{
			// This must be stored before SaveThumbnail is assigned below, because that setter
			// reads designDocument.workspace.
			this.designDocument = designDocument;
			Content = contentType;
			SerializationMode = serializationType;
			// With no explicit choice, a thumbnail is saved exactly when a workspace exists: null
			// with a workspace gives true, and null without one gives false. An explicit true
			// without a workspace throws in the setter.
			SaveThumbnail = saveThumbnail ?? (designDocument.workspace != null);
		}

		/// <summary>
		/// Public entry for collection-based parameters; it forwards every argument and fixes the
		/// file mode to Standard.
		/// </summary>
		public WriteFileParams(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, MaterialKeyedCollection materials = null, TextStyleKeyedCollection textStyles = null, LineTypeKeyedCollection lineTypes = null, contentType contentType = contentType.GeometryAndTessellation, serializationType serializationType = serializationType.Uncompressed, linearUnitsType units = linearUnitsType.Meters, bool selectedOnly = false, DrawingDocument drawing = null, HatchPatternKeyedCollection hatchPatterns = null)
			: this(entities, layers, blocks, materials, textStyles, lineTypes, contentType, serializationType, fileType.Standard, units, selectedOnly, drawing, hatchPatterns)
		{
		}

		internal WriteFileParams(IList<Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials, TextStyleKeyedCollection textStyles, LineTypeKeyedCollection lineTypes, contentType contentType, serializationType serializationType, fileType fileMode = fileType.Standard, linearUnitsType units = linearUnitsType.Meters, bool selectedOnly = false, DrawingDocument drawing = null, HatchPatternKeyedCollection hatchPatterns = null)
			: base(entities, layers, blocks, materials, textStyles, lineTypes, units, selectedOnly, drawing, hatchPatterns)
		{
			Content = contentType;
			SerializationMode = serializationType;
			SetFileMode(fileMode);
			// No document is stored on this path, so thumbnails are turned off; the false
			// assignment passes the setter without touching designDocument.
			SaveThumbnail = false;
		}

		/// <summary>
		/// This is the only way to change FileMode, since its public property is read-only.
		/// </summary>
		internal void SetFileMode(fileType mode)
		{
			fileMode = mode;
		}
	}
}
