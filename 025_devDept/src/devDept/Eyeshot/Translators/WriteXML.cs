using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using devDept.Geometry;

using Layer = devDept.Eyeshot.Layer;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// XML exporter for the <see cref="Workspace" />.
	/// </summary>
	public class WriteXML : WriteFileAsyncWithUnits
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="workspace">Workspace to export.</param>
		/// <param name="filePath">Name of file to export.</param>
		public WriteXML(IWorkspace workspace, string filePath)
			: this(workspace.Document, filePath)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document">Document to export.</param>
		/// <param name="filePath">Name of file to export.</param>
		public WriteXML(Document document, string filePath)
			: this(new WriteParamsWithUnits(document), filePath)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="workspace">Workspace to export.</param>
		/// <param name="stream">Stream used to export data.</param>
		public WriteXML(IWorkspace workspace, Stream stream)
			: this(workspace.Document, stream)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document">Document to export.</param>
		/// <param name="stream">Stream used to export data.</param>
		public WriteXML(Document document, Stream stream)
			: this(new WriteParamsWithUnits(document), stream)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="writeParams">Settings to control the conversion.</param>
		/// <param name="filePath">Name of file to export.</param>
		public WriteXML(WriteParamsWithUnits writeParams, string filePath)
			: base(writeParams, filePath)
		{
			Initialize();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="writeParams">Settings to control the conversion.</param>
		/// <param name="stream">Stream used to export data.</param>
		public WriteXML(WriteParamsWithUnits writeParams, Stream stream)
			: base(writeParams, stream)
		{
			Initialize();
		}

		/// <summary></summary>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteXML(IList<Entities.Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath, linearUnitsType units)
			: base(entList, layerList, blockDict, filePath, units)
		{
		}

		/// <summary></summary>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteXML(IList<Entities.Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units)
			: base(entList, layerList, blockDict, stream, units)
		{
		}

		/// <summary></summary>
		public static supportedLinearUnitsType SupportedLinearUnitsType { get { return supportedLinearUnitsType.All; } }

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// Since this method is called from BackgroundWorker, we assumed to be in async mode.
			bool async = true;
			object[] args = new object[] { async };
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "", args);

			DoWork_Internal(worker, doWorkEventArgs);
		}

		/// <summary>
		/// Copies the given layer collection.
		/// </summary>
		/// <param name="layerCollection">Layers to export.</param>
		protected override void InitLayers(LayerKeyedCollection layerCollection)
		{
			layers = new LayerKeyedCollection(layerCollection);
		}

		/// <summary>
		/// Do export.
		/// </summary>
		/// <param name="worker"></param>
		/// <param name="doWorkEventArgs"></param>
		/// <exception cref="EyeshotException"></exception>
		void DoWork_Internal(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			try
			{
				var textWriter = new XmlTextWriter(Stream ?? File.Open(FilePath, FileMode.Create, FileAccess.Write), Encoding.UTF8);
				textWriter.Formatting = Formatting.Indented;

				SetWriter(textWriter);

				textWriter.WriteStartDocument();
				Environment.GetAssembly(out _, out _, out _, out Version version, out _);
				textWriter.WriteComment($"This file was created by devDept EyeShot Release: {version}");

				textWriter.WriteStartElement("Model");

				var layers = new XElement("Layers");
				foreach (var layer in this.layers)
				{
					layers.Add(layer.GetXElement());
				}

				layers.WriteTo(textWriter);

				var blocks = new XElement("Blocks");

				int blocksCount = this.blocks.Count;

				for (int i = 0; i < this.blocks.Count; i++)
				{
					Block block = this.blocks[i];
					blocks.Add(block.GetXElement(block.Name, log));

					if (false == UpdateProgressAndCheckCancelled(i, blocksCount, ComposingBlocksText, worker, doWorkEventArgs))
						return;
				}

				blocks.WriteTo(textWriter);

				UpdateProgressTo100(ComposingBlocksText, worker);

				textWriter.WriteEndElement();
				textWriter.WriteEndDocument();

				// workaround to simulate progress update
				UpdateProgressTo100(ComposingEntitiesText, worker);
			}
			catch (Exception ex)
			{
				var message = ex.Message;
				log.AppendLine(message);
				throw new EyeshotException(message, ex);
			}
			finally
			{
				CloseStream();
			}
		}
	}
}
