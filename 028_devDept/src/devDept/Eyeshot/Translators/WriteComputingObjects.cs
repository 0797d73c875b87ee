/*
 * Writes the Mesh and FemMesh entities from the write parameters as comma-separated ASCII text for
 * numerical processing. Each one starts with a vertex count marked "#Nodes", then one line per
 * vertex with three-decimal invariant-culture coordinates, the last line tagged "#End", then a
 * blank line and a connectivity section. Other entity types write nothing, but the loop still
 * counts them for progress. Errors are logged and rethrown as EyeshotException, and the finally
 * block closes the stream.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Generates a serialized model ready for optimization such as numerical methods, ect...  
	/// </summary>
	public class WriteComputingObjects : WriteFileAsync
	{
		/// <inheritdoc/>
		public WriteComputingObjects(WriteParamsWithMaterials writeParams, string fileName) : base(writeParams, fileName)
		{
		}

		/// <inheritdoc/>
		public WriteComputingObjects(WriteParamsWithMaterials writeParams, Stream stream) : base(writeParams, stream) { }

		/// <inheritdoc />
		public static new supportedLinearUnitsType SupportedLinearUnitsType { get { return supportedLinearUnitsType.None; } }

		/// <summary>
		/// Performs the work of serializing the model.
		/// </summary>
		public override void DoWork(BackgroundWorker worker,DoWorkEventArgs doWorkEventArgs)
		{
			InitializeDoWork();
			DoWork2(worker, doWorkEventArgs);
		}

		void DoWork2(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) 
		{
			try
			{
				TextWriter tw = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
				SetWriter(tw);

                #region Block

                {
                    // Progress counts entities, not vertices or elements.
                    int totalToProcess = entities.Count;

                    for (int i = 0; i < totalToProcess; i++)
                    {
                        Entity entity = entities[i];

						if (entity is Mesh)
						{
							Mesh mesh = (Mesh)entity;
							tw.WriteLine(mesh.Vertices.Length + "#Nodes");
							// The loop stops one vertex short so that the last vertex can be
							// written with the "#End" tag.
							for (int j = 0; j < mesh.Vertices.Length - 1; j++)
							{
								Point3D node = mesh.Vertices[j];
								tw.WriteLine(node.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + node.Y.ToString("0.000", CultureInfo.InvariantCulture) + "," + node.Z.ToString("0.000", CultureInfo.InvariantCulture));
							}
							// Last() throws on an empty vertex array, and the catch block turns
							// that into an EyeshotException.
							Point3D lastNode = mesh.Vertices.Last();
							tw.WriteLine(lastNode.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + lastNode.Y.ToString("0.000", CultureInfo.InvariantCulture) + "," + lastNode.Z.ToString("0.000", CultureInfo.InvariantCulture) + "#End");

							tw.WriteLine(string.Empty);

							// This triangle-count header uses the same "#Nodes" marker as the
							// vertex section.
							tw.WriteLine(mesh.Triangles.Length + "#Nodes");
							for (int j = 0; j < mesh.Triangles.Length - 1; j++)
							{
								IndexTriangle element = mesh.Triangles[j];
								tw.WriteLine(element.V1 + "," + element.V2 + "," + element.V3);
							}
							IndexTriangle lastElement = mesh.Triangles.Last();
							tw.WriteLine(lastElement.V1 + "," + lastElement.V2 + "," + lastElement.V3 + "#End");
						}
						else if (entity is FemMesh)
						{
							FemMesh blockReference = (FemMesh)entity;
							tw.WriteLine(blockReference.Vertices.Length + "#Nodes");

							for (int j = 0; j < blockReference.Vertices.Length - 1; j++)
							{
								Point3D node = blockReference.Vertices[j];
								tw.WriteLine(node.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + node.Y.ToString("0.000", CultureInfo.InvariantCulture) + "," + node.Z.ToString("0.000", CultureInfo.InvariantCulture));
							}
							Point3D lastNode = blockReference.Vertices.Last();
							tw.WriteLine(lastNode.X.ToString("0.000", CultureInfo.InvariantCulture) + "," + lastNode.Y.ToString("0.000", CultureInfo.InvariantCulture) + "," + lastNode.Z.ToString("0.000", CultureInfo.InvariantCulture) + "#End");

							tw.WriteLine(string.Empty);

							// The header takes its node count from the first element only: 10
							// six-node elements give "10,6#Elements".
							tw.WriteLine(blockReference.Elements.Length + "," + blockReference.Elements.First().Connection.Length + "#Elements");
							foreach (Element element in blockReference.Elements)
							{
								
								// Six-node elements are reordered to write indices 0, 2, 4, then
								// 3, 5, 1, so a connection of a,b,c,d,e,f is written as
								// a,c,e,d,f,b.
								if (element.Connection.Length == 6)
								{
									for (int k = 0; k < element.Connection.Length; k += 2)
									{
										int index = element.Connection[k];
										tw.Write(index + ",");
									}
									int index1 = element.Connection[3];
									tw.Write(index1 + ",");
									int index2 = element.Connection[5];
									tw.Write(index2 + ",");
									int index3 = element.Connection[1];
									tw.Write(index3 + ",");
								}
								else
								{
									// Other elements are written in stored order, and every index,
									// including the last, is followed by a comma.
									for (int k = 0; k < element.Connection.Length; k++)
									{
										int index = element.Connection[k];
										tw.Write(index + ",");
									}
								}

								tw.Write(System.Environment.NewLine); 
							}
							// In this section "#End" goes on its own line, not on the last element
							// line.
							tw.WriteLine("#End");
						}

                        // The current index i is passed before it is incremented, so the first
                        // entity reports progress 0.
                        if (!UpdateProgressAndCheckCancelled(i, totalToProcess, ComposingText, worker, doWorkEventArgs))
                            return;
                    }
                }

                #endregion

                // Close  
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
			}
		}
	}
}
