/*
 * Serializes layers, blocks and entities to an indented UTF-8 XML document. The root is
 * EyeshotData, with the child elements Layers, Blocks and Entities in that order. Each item
 * produces its own XElement, and each section is built in memory and then written to the
 * XmlTextWriter once it is complete. No visibility or selection filter is applied, and the units
 * are recorded on the Entities element. An entity without an XML form leaves a comment in the
 * output and a line in the error log.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators.Interop;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators {

    /// <summary>
    /// Serializes an Entity collection to an XML file.
    /// </summary>
    public class WriteXML : WriteFileAsyncWithUnits {

        [System.Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(Environment environment, string fileName)
            : base(environment, fileName) { }
        
        [System.Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(Environment environment, Stream stream)
            : base(environment, stream) { }

        public WriteXML(WriteParamsWithUnits writeParams, string fileName)
            : base(writeParams, fileName) { }

        public WriteXML(WriteParamsWithUnits writeParams, Stream stream)
            : base(writeParams, stream) { }

        [System.Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string fileName, linearUnitsType units)
            : base(entList, layerList, blockDict, fileName, units) { }

        [System.Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, linearUnitsType units)
            : base(entList, layerList, blockDict, stream, units) { }

        #region Units

        /// <summary>
        /// Supported linear units (<c>supportedLinearUnitsType</c> flags)
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType {
            get {
                // XML export declares every unit flag listed here, whereas the STL and HTML
                // writers declare only Unitless.
                return supportedLinearUnitsType.Unitless |
                       supportedLinearUnitsType.Inches |
                       supportedLinearUnitsType.Feet |
                       supportedLinearUnitsType.Miles |
                       supportedLinearUnitsType.Millimeters |
                       supportedLinearUnitsType.Centimeters |
                       supportedLinearUnitsType.Meters |
                       supportedLinearUnitsType.Kilometers |
                       supportedLinearUnitsType.Microinches |
                       supportedLinearUnitsType.Mils |
                       supportedLinearUnitsType.Yards |
                       supportedLinearUnitsType.Angstroms |
                       supportedLinearUnitsType.Nanometers |
                       supportedLinearUnitsType.Microns |
                       supportedLinearUnitsType.Decimeters |
                       supportedLinearUnitsType.Dekameters |
                       supportedLinearUnitsType.Hectometers |
                       supportedLinearUnitsType.Gigameters |
                       supportedLinearUnitsType.AstronomicalUnits |
                       supportedLinearUnitsType.LightYears |
                       supportedLinearUnitsType.Parsecs;
            }
        }

        #endregion

        /// <summary>
        /// Worker method writing the XML file.
        /// </summary>        
        protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // Hands all the work to DoWorkForXML, including closing the stream.
            LicenseService.GetInstance().Check(LicenseService.GetKey(), "", null);
            DoWorkForXML(worker, doWorkEventArgs);
        }
        
        /// <summary>
        /// Stores the given collection reference directly, so every layer in it is written.
        /// </summary>
        protected override void InitLayers(LayerKeyedCollection layerCollection) {
            layers = layerCollection;
        }

        private void DoWorkForXML(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
			// A given Stream takes precedence. Otherwise the file is created or truncated.
			// Indented formatting puts each element on its own line.
			var tw = new XmlTextWriter(Stream?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.UTF8);
            tw.Formatting = Formatting.Indented;
            SetWriter(tw);

            tw.WriteStartDocument();
            // The comment carries the library's about text.
            tw.WriteComment(string.Format("Eyeshot {0} XML Definition File", Environment.GetAboutText(true, true)));
			tw.WriteStartElement("EyeshotData");

			var layersElement = new XElement("Layers");
			foreach (Layer lay in layers) {
				layersElement.Add(lay.GetXElement());
			}
			// The whole Layers element is written at once, after all layers have been added.
			layersElement.WriteTo(tw);

			var blocksElement = new XElement("Blocks");
			int blockCount = blocks.Count;
			for (int i = 0; i < blocks.Count; i++) {
				Block blk = blocks[i];
				// Each block receives its own name and the error log, so conversion problems are
				// recorded there.
				blocksElement.Add(blk.GetXElement(blk.Name, errorLog));

				// Cancellation returns from the method straight away and skips every later
				// section.
				if (!UpdateProgressAndCheckCancelled(i, blockCount, ComposingBlocksText, worker, doWorkEventArgs))
					return;
			}
			blocksElement.WriteTo(tw);
			UpdateProgressTo100(ComposingBlocksText, worker);

				// Units is written as an attribute of Entities, using the enum value's text.
				var entitiesElement = new XElement("Entities", new XAttribute("Units", units));
				int entCount = entities.Count;
				for (int i = 0; i < entCount; i++) {
					Entity ent = entities[i];
					var x = ent.GetXElement(true);
					if (x != null)
						entitiesElement.Add(x);
					else {
						// A null from GetXElement means the entity has no XML form. The comment
						// keeps its place in the sequence, and the error log records its type.
						entitiesElement.Add(new XComment(string.Format("No converter written for entity {0}", ent)));
						errorLog.AppendLine($"Could not write entity of Type '{ent.GetType()}' to XML");
					}

					if (!UpdateProgressAndCheckCancelled(i, entCount, ComposingEntitiesText, worker, doWorkEventArgs))
						return;
				}
				entitiesElement.WriteTo(tw);

            // Closes EyeshotData and the document. After that, progress is set to 100 and the
            // stream is closed last.
            tw.WriteEndElement();
            tw.WriteEndDocument();
            UpdateProgressTo100(ComposingEntitiesText, worker);
			CloseStream();
        }
    }
}
