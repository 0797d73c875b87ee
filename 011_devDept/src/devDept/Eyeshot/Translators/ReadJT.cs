/*
 * Imports a JT file or stream as blocks on a background worker. DoWork keeps the worker and its
 * event arguments, then ReadFile loads the data through an ImportSession and copies the session's
 * messages into the log. When loading succeeds, each named transform group becomes a Block holding
 * one Mesh per link and one BlockReference per entry. The root definition's name then sets the
 * root block, and Result is set true only on that path.
 */
namespace devDept.Eyeshot.Translators {
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    
    
    public class ReadJT : ReadFileAsyncWithBlocksAndLayers {
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ImportSession session;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BackgroundWorker worker;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DoWorkEventArgs doWorkArgs;
        
        public ReadJT(string filePath) : 
                base(filePath) {
        }
        
        public ReadJT(Stream stream) : 
                base(stream) {
        }
        
        /// <summary>
        /// The reader declares no linear unit, so imported geometry is reported as unitless.
        /// </summary>
        public override supportedLinearUnitsType SupportedLinearUnitsType {
            get {
                return devDept.Geometry.supportedLinearUnitsType.Unitless;
            }
        }
        
        /// <summary>
        /// The worker and event arguments are stored in fields before reading, and ReadFile also
        /// receives them as parameters.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
            bool enabled = true;
            object[] arguments = null;
            arguments = new object[1];
            arguments[0] = enabled;
            EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "/&K-<a2Z)U", arguments);
            this.worker = worker;
            this.doWorkArgs = doWorkEventArgs;
            ReadFile(worker, doWorkEventArgs);
        }
        
        private void ReadFile(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
            try {
                this.session = new ImportSession();
                this.StartContinuousAnimation(this.ReadingText, worker);
                // The load is labelled with FileName, or with a fixed resource string when
                // FileName is null.
                bool loaded = this.session.Load(this.Stream, (((ReadFileAsync)this).FileName ?? StringResources.GetString(923261641)));
                // Only the first two items of each message are logged, joined by a resource
                // separator.
                foreach (string[] message in this.session.GetMessages()) {
                    this.log.AppendLine(message[0] + StringResources.GetString(923261626) + message[1]);
                }
                // If Load returns false, its messages are still logged, but no blocks are added
                // and Result is left unchanged.
                if (loaded) {
                    AddBlocks(this.session.GetGroups().Values.ToArray());
                    this.Blocks.SetRootBlock(this.session.GetRootDefinition().GetName());
                    this.Result = true;
                }
            }
            catch (Exception ex) {
                // Any exception ends the read and is logged with a blank line after it, so it does
                // not reach the worker.
                this.log.AppendLine(ex.Message);
                this.log.AppendLine();
            }
            finally {
                // The stream is closed and the animation stopped whether loading succeeded, failed
                // or threw.
                this.CloseStream();
                this.StopContinuousAnimation(worker);
            }
        }
        
        /// <summary>
        /// Each block is added to Blocks before its entities are filled; its references use the
        /// entries' names and transformations.
        /// </summary>
        private void AddBlocks(IList<NamedTransformGroup> groups) {
            foreach (var group in groups) {
                Block block = new Block(group.GroupName());
                this.Blocks.Add(block);
                foreach (var link in group.Links()) {
                    block.Entities.Add(CreateMesh(link));
                }
                foreach (var entry in group.Entries()) {
                    block.Entities.Add(new BlockReference(entry.GetTransformation(), entry.GetName()));
                }
            }
        }
        
        /// <summary>
        /// The record's vertices and triangles become lists, and the mesh takes the record's color
        /// through the by-entity color method.
        /// </summary>
        private Mesh CreateMesh(LinkRecord2 record) {
            return new Mesh(record.GetVertices().ToList(), record.GetTriangles().ToList()) {
                    ColorMethod = colorMethodType.byEntity, 
                    Color = record.GetColor()
            };
        }
    }
}
