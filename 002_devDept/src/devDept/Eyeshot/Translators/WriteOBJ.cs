using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
	/// <summary>Translate to OBJ.</summary>
	public class WriteOBJ : WriteFileAsyncWithUnits
	{
		/// <summary>IDictionary{string, Material} containing the materials to assign to the layers. Usable key values are layer names. </summary>
		protected readonly MaterialKeyedCollection materials = new MaterialKeyedCollection();

		///<summary>Exports the content currently displayed in the *Environment* as a OBJ file.</summary>
		///<param name="environment">*Environment* containing the 3D objects to export.</param>
		///<param name="fileName">Name of the file to be written.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteOBJ(Environment environment, string fileName, bool selectedOnly = false) : base (environment, fileName, selectedOnly)
		{
            materials = environment.Materials2;
		}

		/// <summary>Exports the content currently displayed in the *Environment* as a OBJ stream.</summary>
		///<param name="environment">*Environment* containing the 3D objects to export.</param>
		///<param name="stream">OBJ stream to be written.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(Environment environment, Stream stream, bool selectedOnly = false) : base (environment, stream, selectedOnly)
		{
            materials = environment.Materials2;
		}

		///<summary>Exports the content currently displayed in the *Environment* in the specified unit of measure as a OBJ file.</summary>
		///<param name="environment">*Environment* containing the 3D objects to export.</param>
		///<param name="fileName">Name of the file to be written.</param>
		///<param name="deviation">The maximum allowed deviation of the tessellation relative to the existing geometry.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(Environment environment, string fileName, double deviation, bool selectedOnly = false) : base(environment, fileName, selectedOnly)
		{
			materials = environment.Materials2;

			Deviation = deviation;
		}

		///<summary>Exports the content currently displayed in the *Environment* in the specified unit of measure as a OBJ stream.</summary>
		///<param name="environment">*Environment* containing the 3D objects to export.</param>
		///<param name="stream">OBJ stream to be written.</param>
		///<param name="deviation">The maximum allowed deviation of the tessellation relative to the existing geometry.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(Environment environment, Stream stream, double deviation, bool selectedOnly = false) : base(environment, stream, selectedOnly)
		{
			materials = environment.Materials2;

			Deviation = deviation;
		}

		///<summary>Exports the content currently displayed in the *Environment* as a OBJ file.</summary>
		///<param name="writeParams">*Environment* containing the 3D objects to export.</param>
		///<param name="fileName">Name of the file to be written.</param>
		public WriteOBJ(WriteParamsWithMaterials writeParams, string fileName) : base(writeParams, fileName)
		{
			materials = writeParams.Materials;
		}

		/// <summary>Exports the content currently displayed in the *Environment* as a OBJ stream.</summary>
		///<param name="writeParams">*Environment* containing the 3D objects to export.</param>
		///<param name="stream">OBJ stream to be written.</param>
		public WriteOBJ(WriteParamsWithMaterials writeParams, Stream stream) : base(writeParams, stream)
		{
			materials = writeParams.Materials;
		}

		///<summary>Exports the content currently displayed in the *Environment* in the specified unit of measure as a OBJ file.</summary>
		///<param name="writeParams">*Environment* containing the 3D objects to export.</param>
		///<param name="fileName">Name of the file to be written.</param>
		///<param name="deviation">The maximum allowed deviation of the tessellation relative to the existing geometry.</param>
		public WriteOBJ(WriteParamsWithMaterials writeParams, string fileName, double deviation) : base(writeParams, fileName)
		{
			materials = writeParams.Materials;

			Deviation = deviation;
		}

		///<summary>Exports the content currently displayed in the *Environment* in the specified unit of measure as a OBJ stream.</summary>
		///<param name="writeParams">*Environment* containing the 3D objects to export.</param>
		///<param name="stream">OBJ stream to be written.</param>
		///<param name="deviation">The maximum allowed deviation of the tessellation relative to the existing geometry.</param>
		public WriteOBJ(WriteParamsWithMaterials writeParams, Stream stream, double deviation) : base(writeParams, stream)
		{
			materials = writeParams.Materials;

			Deviation = deviation;
		}

		///<summary>Exports the content currently displayed in the *Environment* as a OBJ file.</summary>
		///<param name="entList">List of entities containing the 3D objects to export.</param>
		///<param name="layerList">List of layers containing the 3D objects to export.</param>
		///<param name="blockDict">Dictionary of blocks containing the 3D objects to export.</param>
		///<param name="matDict">Materials to be assigned to layers.</param>
		///<param name="units">The unit of measure to save the data in.</param>
		///<param name="fileName">Name of the file to be written.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, string fileName, linearUnitsType units, bool selectedOnly = false) : base(entList, layerList, blockDict, fileName, units)
		{
			AddMaterials(matDict);
			this.selectedOnly = selectedOnly;
		}
		
		/// <summary>Exports the content currently displayed in the *Environment* as a OBJ stream.</summary>
		///<param name="units">The unit of measure to save the data in.</param>
		///<param name="entList">List of entities containing the 3D objects to export.</param>
		///<param name="layerList">List of layers containing the 3D objects to export.</param>
		///<param name="blockDict">Dictionary of blocks containing the 3D objects to export.</param>
		///<param name="matDict">Materials to be assigned to layers.</param>
		///<param name="stream">OBJ stream to be written.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Stream stream, linearUnitsType units, bool selectedOnly = false) : base(entList, layerList, blockDict, stream, units)
		{
			AddMaterials(matDict);
			this.selectedOnly = selectedOnly;
		}

		///<summary>Exports the content displayed in the *Environment* in the specified unit of measure as a OBJ file.</summary>
		///<param name="entList">List of entities containing the 3D objects to export.</param>
		///<param name="layerList">List of layers containing the 3D objects to export.</param>
		///<param name="blockDict">Dictionary of blocks containing the 3D objects to export.</param>
		///<param name="matDict">Materials to be assigned to layers.</param>
		///<param name="units">The unit of measure to save the data in.</param>
		///<param name="fileName">Name of the file to be written.</param>
		///<param name="deviation">The maximum allowed deviation of the tessellation relative to the existing geometry.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, string fileName, double deviation, linearUnitsType units, bool selectedOnly = false) : base(entList, layerList, blockDict, fileName, units)
		{
			AddMaterials(matDict);
			this.selectedOnly = selectedOnly;
			Deviation = deviation;
		}

		///<summary>Exports the content displayed in the *Environment* in the specified unit of measure as a OBJ stream.</summary>
		///<param name="units">The unit of measure to save the data in.</param>
		///<param name="entList">List of entities containing the 3D objects to export.</param>
		///<param name="layerList">List of layers containing the 3D objects to export.</param>
		///<param name="blockDict">Dictionary of blocks containing the 3D objects to export.</param>
		///<param name="matDict">Materials to be assigned to layers.</param>
		///<param name="stream">OBJ stream to be written.</param>
		///<param name="deviation">The maximum allowed deviation of the tessellation relative to the existing geometry.</param>
		///<param name="selectedOnly">Specifies whether to ignore the to ignore the current selection and export all entities to be exported are selected</param>
		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteOBJ(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, IDictionary<string, Material> matDict, Stream stream, double deviation, linearUnitsType units, bool selectedOnly = false) : base(entList, layerList, blockDict, stream, units)
		{
			AddMaterials(matDict);
			this.selectedOnly = selectedOnly;
			Deviation = deviation;
		}

		/// <summary>Gets the supported units for the WriteOBJ.</summary>
		public static new supportedLinearUnitsType SupportedLinearUnitsType { get { return supportedLinearUnitsType.Unitless | supportedLinearUnitsType.Inches | supportedLinearUnitsType.Feet | supportedLinearUnitsType.Miles | supportedLinearUnitsType.Millimeters | supportedLinearUnitsType.Centimeters | supportedLinearUnitsType.Meters | supportedLinearUnitsType.Kilometers | supportedLinearUnitsType.Microinches | supportedLinearUnitsType.Mils | supportedLinearUnitsType.Yards | supportedLinearUnitsType.Angstroms | supportedLinearUnitsType.Nanometers | supportedLinearUnitsType.Microns | supportedLinearUnitsType.Decimeters | supportedLinearUnitsType.Decameters | supportedLinearUnitsType.Hectometers | supportedLinearUnitsType.Gigameters | supportedLinearUnitsType.Astronomical | supportedLinearUnitsType.LightYears | supportedLinearUnitsType.Parsecs; } }

        private void AddMaterials(IDictionary<string, Material> matDict)
        {
            foreach (KeyValuePair<string, Material> kvp in matDict) materials.Add(kvp.Value);
        }

        /// <summary>DoWork function called by background worker.</summary>
		public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
		{
            DoWorkCore(worker, doWorkEventArgs);
		}

        private void DoWorkCore(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
		{
            TextWriter objStreamWriter;
            bool outFileSpecified = !String.IsNullOrEmpty(FileName);
            string mtlFileName, outputPath = string.Empty, mtlOutputPath = string.Empty;
            Stream mtlStream = null;
            TextWriter mtllibStreamWriter = null;

			try
			{
				//Open
				objStreamWriter = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
				SetWriter(objStreamWriter);
				
				//Write obj header
				objStreamWriter.WriteLine("#----------------------------------------------------------------------");
				objStreamWriter.WriteLine("#            OBJ Geometry File Format");
				objStreamWriter.WriteLine("#----------------------------------------------------------------------");

				if (!String.IsNullOrEmpty(author)) objStreamWriter.WriteLine("#Author:            " + author);
				if (!String.IsNullOrEmpty(organization)) objStreamWriter.WriteLine("#Organization:      " + organization);
				if (!String.IsNullOrEmpty(originatingSystem)) objStreamWriter.WriteLine("#OriginatingSystem: " + originatingSystem);
				objStreamWriter.WriteLine("#Unit:              " + units.ToString());
				objStreamWriter.WriteLine(String.Empty);

				mtlFileName = String.Empty;
                if (outFileSpecified)
                {
                    outputPath = Path.GetDirectoryName(FileName);
                    mtlOutputPath = Directory.CreateDirectory(Path.Combine(outputPath, Path.GetFileNameWithoutExtension(FileName))).FullName;


                    if (outputPath != String.Empty)
                        mtlFileName = outputPath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(FileName) + ".mtl";
                    else
                        mtlFileName = Path.GetFileNameWithoutExtension(FileName) + ".mtl";
					
					objStreamWriter.WriteLine("mtllib " + Path.GetFileName(mtlFileName));
				}

				//Open
                mtlStream = outFileSpecified ? File.Open(mtlFileName, FileMode.Create, FileAccess.Write) : null;

                if (outFileSpecified)
                {
                    mtllibStreamWriter = new StreamWriter(mtlStream, Encoding.ASCII);
                    //Write mtllib header
                    mtllibStreamWriter.WriteLine("#----------------------------------------------------------------------");
                    mtllibStreamWriter.WriteLine("#            Material Library File Format");
                    mtllibStreamWriter.WriteLine("#----------------------------------------------------------------------");
                    mtllibStreamWriter.WriteLine(String.Empty);

                    //Write materials
                    foreach (Material mat in materials)
                        mat.WriteObj(mat.Name, mtllibStreamWriter, mtlOutputPath);

                    //Write materials by layer
                    for (int i = 0; i < layers.Count; i++)
                    {
                        Layer la = layers[i];
                        if (la.MaterialName == null)
                            new Material(la.Name, la.Color).WriteObj("ByLayer" + la.Name, mtllibStreamWriter, mtlOutputPath);
                    }
                }

                int count = 0;
                int indicesOffset = 0;
                int normalsOffset = 0;
                int textureOffset = 0;
                int g = 0;
				Block rb;

                IList<Entity> entities = GetEntities();
                int l = entities.Count;

				//Write entities
                if (layers.Count > 0)
                {
					rb = null;

                    foreach (Entity ent in entities)
                    {
                        if (ent.Visible && (!selectedOnly || ent.Selected))
                        {
                            Layer layer;
                            if (layers.TryGetValue(ent.LayerName, out layer) && layer.Visible)
                            {
                                if (!(ent is BlockReference))
                                {
                                    objStreamWriter.WriteLine(string.Empty);
                                    objStreamWriter.WriteLine("# Entity index " + count + ent.Id());
                                    rb = null;
                                }
                                else rb = blocks[((BlockReference)ent).BlockName];

                                // To generate light you need normal, if the object has been deserialized from a non-serializzed file normal are not imported in the file, so tessellation are regenerated. 
                                Mesh me = ent as Mesh;
                                if (me != null)
                                {
                                    if (me.Normals == null || me.Normals.Length == 0)
                                        me.Regen(Deviation);
                                }

                                ent.ExportObj(ref count, objStreamWriter, ref indicesOffset, ref normalsOffset, ref textureOffset, mtllibStreamWriter, layers, outputPath, materials, Deviation, Angle, blocks, (rb != null) ? rb.Units : units);
                                count++;
                            }
                        }

                        if (!UpdateProgressAndCheckCancelled(++g, l, ComposingText, worker, doWorkEventArgs))
                            return;
                    }
                }

                UpdateProgressTo100(ComposingText, worker);
			}
			catch (Exception ex)
			{
                log.AppendLine(ex.Message);
                throw new EyeshotException(ex.Message);
			}
			finally
			{
                CloseStream();
				if (writeFileCloseStream)
				{
					if (mtllibStreamWriter != null) mtllibStreamWriter.Close();
                    if (mtlStream != null) mtlStream.Close();
                }
			}
		}
    }
}
