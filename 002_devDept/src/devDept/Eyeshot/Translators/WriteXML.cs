using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Class used to write Eyeshot 3D model content to xml file.
    /// </summary>
    public class WriteXML : WriteFileAsyncWithUnits
    {
        /// <summary>
        /// Initializes a new instance of the WriteXML class. 
        /// </summary>
        /// <param name="writeParams">A WriteParamsWithUnits object.</param>
        /// <param name="fileName">The path to the file to write.</param>
        public WriteXML(WriteParamsWithUnits writeParams, string fileName)
            : base(writeParams, fileName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WriteXML class. 
        /// </summary>
        /// <param name="writeParams">A WriteParamsWithUnits object.</param>
        /// <param name="stream">The stream where the content is written.</param>
        public WriteXML(WriteParamsWithUnits writeParams, Stream stream) 
            : base(writeParams, stream)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WriteXML class. Use this constructor when the Write call is outside a Viewport context (i.e. at application level and not using Viewport.Write).
        /// </summary>
        /// <param name="entList">List of entities to write</param>
        /// <param name="layerList">Layer list</param>
        /// <param name="blockDict">Block dictionary</param>
        /// <param name="fileName">The path to the file to write</param>
        /// <param name="units">Model ent units type</param>
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string fileName,linearUnitsType units) : base(entList, layerList, blockDict, fileName, units) { }
        /// <summary>
        /// Initializes a new instance of the WriteXML class. Use this constructor when the Write call is outside a Viewport context (i.e. at application level and not using Viewport.Write).
        /// </summary>
        /// <param name="entList">List of entities to write</param>
        /// <param name="layerList">Layer list</param>
        /// <param name="blockDict">Block dictionary</param>
        /// <param name="stream">The stream where the content is written.</param>
        /// <param name="units">Model ent units type</param>
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream,linearUnitsType units) : base(entList, layerList, blockDict, stream, units) { }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(Environment environment, string fileName) : base(environment, fileName, false) { }
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteXML(Environment environment, Stream stream) : base(environment, stream, false) { }

        protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            Diagnostics2.GetInstance().Trace(Diagnostics2.GetCaller(), "", null);
            exportToXml(worker, doWorkEventArgs);
        }

        protected override void InitLayers(LayerKeyedCollection layerCollection)
        {
            layers = new LayerKeyedCollection(layerCollection);
        }

        /// <summary>
        /// Supported units by this writer
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType
        {
            get { return supportedLinearUnitsType.AllUnits; }
        }

        private void exportToXml(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            try
            {
                XmlTextWriter xw = new XmlTextWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.UTF8);

                xw.Formatting = Formatting.Indented;

                SetWriter(xw);

                xw.WriteStartDocument();
                xw.WriteComment(string.Format(WriteXMLResource.EyeshotWriteXMLVersion, Environment.BuildVersionText(true, true)));
                xw.WriteStartElement(Constants.XModel);

                {
                    XElement layers = new XElement(Constants.XLayers);
                    foreach (Layer l in this.layers)                    
                        layers.Add(l.GetXElement());

                    layers.WriteTo(xw);
                }

                {
                    XElement blocks = new XElement(Constants.XBlocks);
                    int blockCount = this.blocks.Count;
                    for (int i = 0; i < this.blocks.Count; i++)
                    {
                        Block block = this.blocks[i];
                        blocks.Add(block.GetXElement(block.Name, log));
                        if (!UpdateProgressAndCheckCancelled(i, blockCount, ComposingBlocksText, worker, doWorkEventArgs))
                            return;
                    }

                    blocks.WriteTo(xw);
                    UpdateProgressTo100(ComposingBlocksText, worker);
                }

                {
                    XElement ents = new XElement(Constants.XEntities, new XAttribute(Constants.XUnits, units));

                    IList<Entity> entList = GetEntities();
                    int entCount = entList.Count;
                    for (int i = 0; i < entList.Count; i++)
                    {
                        Entity ent = entList[i];

                        XElement el = ent.GetXElement(true);
                        if (el != null)
                            ents.Add(el);
                        else
                        {
                            ents.Add(new XComment(string.Format(WriteXMLResource.TypeNotExported, ent)));
                            log.AppendLine(string.Format(WriteXMLResource.EntityTypeNotSupported, ent.GetType()));
                        }

                        if (!UpdateProgressAndCheckCancelled(i, entCount, ComposingEntitiesText, worker, doWorkEventArgs))
                            return;
                    }

                    ents.WriteTo(xw);
                    xw.WriteEndElement();
                }

                xw.WriteEndDocument();
                UpdateProgressTo100(ComposingEntitiesText, worker);
            }
            catch (Exception ex)
            {
                log.AppendLine(ex.Message);
                throw new EyeshotException(ex.Message);
            }
            finally
            {
                CloseStream();
            }
        }
    }
}
