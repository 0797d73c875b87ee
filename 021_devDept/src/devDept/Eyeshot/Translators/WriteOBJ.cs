/*
 * Exports the visible entities as Wavefront OBJ text and, when a file name is given, a companion
 * MTL material file. The constructors only capture the material collection and an optional
 * tessellation deviation. DoWork writes the OBJ header and builds the MTL file from the material
 * collection and from layers that have no material. It then hands each passing entity to its own
 * WriteObjContent, together with running counters, the OBJ and MTL writers and the units to apply.
 * Any failure is logged and rethrown as EyeshotException, and the streams are closed in a finally
 * block.
 */
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace devDept.Eyeshot.Translators
{
	public class WriteOBJ:WriteFileAsyncWithUnits
    {
		/// <summary>
		/// Starts as an empty collection. Constructors taking an environment or write parameters
		/// replace it, while the list-based constructors add the dictionary's values to this
		/// instance.
		/// </summary>
		protected readonly MaterialKeyedCollection materials = new MaterialKeyedCollection();

        #region Constructors

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(Environment environment, string fileName, bool selectedOnly = false)
			: base(environment, fileName, selectedOnly)
		{
			// The obsolete environment constructors take the environment's Materials2 collection.
			materials = environment.Materials2;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(Environment environment, Stream stream, bool selectedOnly = false)
			: base(environment, stream, selectedOnly)
		{
			materials=environment.Materials2;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(Environment environment, string fileName, double deviation, bool selectedOnly = false)
			: base(environment, fileName, selectedOnly)
		{
			materials=environment.Materials2;
			Deviation=deviation;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(Environment environment, Stream stream, double deviation, bool selectedOnly = false)
			: base(environment, stream, selectedOnly)
		{
			materials=environment.Materials2;
			Deviation=deviation;
		}

		/// <summary>
		/// Takes the materials from the parameters; Deviation is set only by the overloads that
		/// receive a deviation argument.
		/// </summary>
		public WriteOBJ(WriteParamsWithMaterials writeParams, string fileName)
			: base(writeParams, fileName)
        {
	        materials = writeParams.Materials;
        }

		public WriteOBJ(WriteParamsWithMaterials writeParams, Stream stream)
			: base(writeParams, stream)
        {
	        materials = writeParams.Materials;
        }

		public WriteOBJ(WriteParamsWithMaterials writeParams, string fileName, double deviation)
			: base(writeParams, fileName)
        {
	        materials = writeParams.Materials;
	        Deviation = deviation;
        }

		public WriteOBJ(WriteParamsWithMaterials writeParams, Stream stream, double deviation)
			: base(writeParams, stream)
        {
	        materials = writeParams.Materials;
	        Deviation =deviation;
        }

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string,Block> blockDict, IDictionary<string,Material> matDict, string fileName, linearUnitsType units, bool selectedOnly=false) 
			: base(entList, layerList, blockDict, fileName, units)
		{
			// Only the dictionary values are copied in; the keys are not used.
			foreach(KeyValuePair<string,Material> pair in matDict)
			{
				materials.Add(pair.Value);
			}
			this.selectedOnly=selectedOnly;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string,Block> blockDict, IDictionary<string,Material> matDict, Stream stream, linearUnitsType units, bool selectedOnly=false) 
			: base(entList, layerList, blockDict, stream, units)
		{
			foreach(KeyValuePair<string,Material> pair in matDict)
			{
				materials.Add(pair.Value);
			}
			this.selectedOnly=selectedOnly;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, string fileName, double deviation, linearUnitsType units, bool selectedOnly = false) 
			: base(entList, layerList, blockDict, fileName, units)
		{
			foreach(KeyValuePair<string,Material> pair in matDict)
			{
				materials.Add(pair.Value);
			}
			this.selectedOnly=selectedOnly;
            
            Deviation=deviation;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Stream stream, double deviation, linearUnitsType units, bool selectedOnly = false) 
			: base(entList, layerList, blockDict, stream, units)
		{
			foreach(KeyValuePair<string,Material> pair in matDict)
			{
				materials.Add(pair.Value);
			}
			this.selectedOnly=selectedOnly;
			
			Deviation=deviation;
		}

		#endregion		//Constructors

        /// <summary>
        /// OBJ output reports every linear unit as supported, while the STL writer reports
        /// millimeters only.
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.All;

		protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
            EmbeddedResources.GetSharedSource().dji(EmbeddedResources.GetResourceStream(), "", null);

			TextWriter writer;
			string getBackTrackDirectory = string.Empty;
			string materialFileName = string.Empty;
			// An empty or null FileName means output goes to Stream alone; then no MTL file or
			// material folder is created and mtlWriter stays null.
			bool fileNameExists = !string.IsNullOrEmpty(FileName);
			Stream mtlStream = null;
			StreamWriter mtlWriter = null;

			try 
			{
				// A caller-supplied Stream takes priority, and the file is created or truncated
				// only when there is none. ASCII encoding replaces any non-ASCII character in
				// names with '?'.
				writer = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);

				SetWriter(writer);
				writer.WriteLine("######################################");
				writer.WriteLine("# OBJ Created Using Eyeshot .NET API #");
				writer.WriteLine("######################################");

				// The optional header lines appear only for non-empty values.
				if(!string.IsNullOrEmpty(author))
					writer.WriteLine("# Author: " + author);
				if(!string.IsNullOrEmpty(organization))
					writer.WriteLine("# Organization: " + organization);
		
				if(!string.IsNullOrEmpty(originatingSystem))
					writer.WriteLine("# System originating the data: " + originatingSystem);

				writer.WriteLine("# Model Units: " + units.ToString());
				writer.WriteLine(string.Empty);

				materialFileName = string.Empty;

				string materialFileDirectory = string.Empty;
				if(fileNameExists)
				{
					// Example: FileName C:\out\part.obj gives directory C:\out, a folder
					// C:\out\part created beside it and passed to each material's WriteObj, and
					// the MTL path C:\out\part.mtl.
					getBackTrackDirectory = Path.GetDirectoryName(FileName);

					materialFileDirectory = Directory.CreateDirectory(Path.Combine(getBackTrackDirectory, Path.GetFileNameWithoutExtension(FileName))).FullName;
					
					// A bare file name has an empty directory, so the MTL path stays relative
					// instead of starting with a backslash.
					if (getBackTrackDirectory != string.Empty)
						materialFileName = getBackTrackDirectory + @"\" + System.IO.Path.GetFileNameWithoutExtension(FileName) + ".mtl";
					else
						materialFileName = System.IO.Path.GetFileNameWithoutExtension(FileName) + ".mtl";
					
					// Only the MTL file name is written, so the reference is relative to the OBJ
					// file's folder.
					writer.WriteLine(@"mtllib " + Path.GetFileName(materialFileName));
				}

				mtlStream = fileNameExists ? File.Open(materialFileName, FileMode.Create, FileAccess.Write) : null;

				if(fileNameExists)
				{
					mtlWriter = new StreamWriter(mtlStream, Encoding.ASCII);
					mtlWriter.WriteLine("##########################################");
					mtlWriter.WriteLine("# OBJ Created Using Eyeshot .NET API #");
					mtlWriter.WriteLine("######################################");
					mtlWriter.WriteLine(string.Empty);
                
                    // Every material in the collection is written under its own name. Each layer
                    // without a MaterialName then gets a generated material in its color, e.g.
                    // layer Walls becomes material_Walls.
                    foreach(Material m in materials)
						m.WriteObj(m.Name, mtlWriter, materialFileDirectory);

					for(int l = 0; l < layers.Count; l++)
					{
						Layer layer = layers[l];

						if(layer.MaterialName == null)
						{
							Material material = new Material(layer.Name, layer.Color);
							material.WriteObj("material_" + layer.Name, mtlWriter, materialFileDirectory);
						}
					}
				}

				// These counters go by ref into every WriteObjContent call, so their totals carry
				// over from one entity to the next; OBJ vertex, normal and texture indices count
				// across the whole file. itemCounter also rises once after each written entity.
				int itemCounter = 0;
				int vertexCount = 0;
				int normalCount = 0;
				int textureCount = 0;

				Block block = null;

				int entitiesDone;

				var entities = GetEntities();
				var entitiesCount = entities.Count;

                entitiesDone = 0;

				// With no layers, no entity can pass the layer lookup, so the loop is skipped and
				// only progress is set to 100.
				if(layers.Count > 0)
				{
					foreach(Entity ent in entities)
					{
						if(ent.Visible)
						{
							// An entity is written only when it is visible, passes the selection
							// filter, and has a layer that exists in layers and is visible.
							if (!selectedOnly || ent.Selected)
							{
								Layer layer;
								if(layers.TryGetValue(ent.LayerName, out layer) && layer.Visible)
								{
									// Block references get no "# Entity" comment; their block is
									// looked up for its units. Setting block to null for other
									// entities stops an earlier block's units from being applied
									// to them.
									if(!(ent is BlockReference))
									{
										writer.WriteLine(string.Empty);
										writer.WriteLine("# Entity " + itemCounter);
										block = null;
									}
									else
									{
										block=blocks[((BlockReference)ent).BlockName];
									}
                                    
									// A mesh whose Normals array is null or empty is regenerated
									// at Deviation before it is written.
									Entities.Mesh mesh=ent as Entities.Mesh;
									if(mesh!=null)
										if(mesh.Normals==null||mesh.Normals.Length==0)
											mesh.Regen(Deviation);

									// When there is no MTL file, mtlWriter is null here. The units
									// passed are the referenced block's own units for a block
									// reference and the model units otherwise.
									ent.WriteObjContent(ref itemCounter, writer, ref vertexCount, ref normalCount, ref textureCount, mtlWriter, layers, getBackTrackDirectory, materials, Deviation, Angle, blocks, (block != null) ? block.Units : units);
                                    
									itemCounter++;
								}
							}
						}

						// Progress counts every entity visited, written or skipped. On
						// cancellation the method returns, and the finally block still runs.
						if (!UpdateProgressAndCheckCancelled(++entitiesDone, entitiesCount, ComposingText, worker, doWorkEventArgs))
							return;
					}
				}
				UpdateProgressTo100(ComposingText, worker);
			}
			catch(Exception e)
			{
				// Only the message is carried into errorLog and into the new EyeshotException.
				errorLog.AppendLine(e.Message);
				throw new EyeshotException(e.Message);
			}
			finally
			{
				// CloseStream runs on every exit; the MTL writer and stream are closed only when
				// writeFileCloseStream is set.
				CloseStream();

				if (writeFileCloseStream)
				{
					if(mtlWriter!=null)
					mtlWriter.Close();

					if(mtlStream!=null)
					mtlStream.Close();
				}
			}
		}
	}		//Class
}		//Namespace
