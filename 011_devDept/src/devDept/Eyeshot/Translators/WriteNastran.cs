/*
 * Exports the finite-element meshes of a document as an ASCII NASTRAN bulk-data file, written
 * either to a stream the caller supplies or to a newly created file. Every constructor ends in one
 * of two that store the material collection from the write parameters, and DoWork then runs
 * WriteBulkData on the background worker. WriteBulkData writes header lines and one material card
 * per distinct element material. For each FemMesh it then writes the nodes, a property card for
 * each material group and that group's element cards, and after all meshes it writes any buffered
 * nodal loads. Node, element and property ids keep counting across meshes, so each mesh's
 * connectivity is shifted by the id its first node received.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Allows writing NASTRAN BDF files.
    /// </summary>
    public class WriteNastran : WriteFileAsync
    {

        #region Constructors


        /// <summary>
        /// Allows writing NASTRAN BDF files.
        /// </summary>
        /// <param name="workspace">Workspace that holds a reference to the model to export.</param>
        /// <param name="filePath">File name with complete path.</param>
        /// <param name="selectedOnly">If true exports only the selected items.</param>
        public WriteNastran(IWorkspace workspace, string filePath, bool selectedOnly = false) : this(workspace.Document, filePath, selectedOnly) { }

        /// <summary>
        /// Allows writing NASTRAN BDF files.
        /// </summary>
        /// <param name="document">Document that holds a reference to the model to export.</param>
        /// <param name="filePath">File name with complete path.</param>
        /// <param name="selectedOnly">If true exports only the selected items.</param>
        public WriteNastran(Document document, string filePath, bool selectedOnly = false) : this(new WriteParamsWithMaterials(document, selectedOnly, false), filePath) { }

        /// <summary>
        /// Allows writing a BDF in a stream.
        /// </summary>
        /// <param name="workspace">Workspace that holds a reference to the model to export.</param>
        /// <param name="stream">Stream.</param>
        /// <param name="selectedOnly">If true exports only the selected items.</param>
        public WriteNastran(IWorkspace workspace, Stream stream, bool selectedOnly = false) : this(workspace.Document, stream, selectedOnly) { }

        /// <summary>
        /// Allows writing a BDF in a stream.
        /// </summary>
        /// <param name="document">Document that holds a reference to the model to export.</param>
        /// <param name="stream">Stream.</param>
        /// <param name="selectedOnly">If true exports only the selected items.</param>
        public WriteNastran(Document document, Stream stream, bool selectedOnly = false) : this(new WriteParamsWithMaterials(document, selectedOnly, false), stream) { }



        /// <summary>
        /// Allows writing a BDF.
        /// </summary>
        /// <param name="writeParams">Parameters.</param>
        /// <param name="filePath">File name with complete path.</param>
        public WriteNastran(WriteParamsWithMaterials writeParams, string filePath) : base(writeParams, filePath)
        {
            // Both final constructors run this, so the material field is filled whichever overload
            // the caller used.
            SetMaterials(writeParams);
        }



        /// <summary>
        /// Allows writing a BDF in a stream.
        /// </summary>
        /// <param name="writeParams">Parameters.</param>
        /// <param name="stream">Stream.</param>
        public WriteNastran(WriteParamsWithMaterials writeParams, Stream stream) : base(writeParams, stream)
        {
            // Same material setup as the file-path constructor, so stream and file exports start
            // from identical state.
            SetMaterials(writeParams);
        }

        #endregion Constructors



        #region Properties


        /// <summary>
        /// Gets the supported linear units by the export class.
        /// </summary>
        public static new supportedLinearUnitsType SupportedLinearUnitsType
        {
            get
            {
                // Every linear unit is reported as supported; because of `new`, this value is seen
                // only when the property is reached through WriteNastran and not through the base
                // type.
                return supportedLinearUnitsType.All;
            }
        }


        /// <summary>
        /// Filled from the write parameters by SetMaterials during construction; the card writer
        /// builds its own material list from the elements instead of reading this field.
        /// </summary>
        protected MaterialKeyedCollection materials;


        /// <summary>
        /// Delimiter placed between values on every card line; each access fetches the same
        /// resource string again.
        /// </summary>
        private static string Separator
        {
            get
            {
                return StringResources.GetString(923167762);
            }
        }


        #endregion Properties



        #region Methods


        private void SetMaterials(WriteParamsWithMaterials writeParams)
        {
            materials = writeParams.Materials;
        }




        /// <summary>
        /// Logs the start of the export through the event logger, then does all the work in
        /// WriteBulkData, whose exceptions propagate to the worker.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "0>bQ@a2Z)Z", new object[] { (byte)4, this, true });

            WriteBulkData(worker, doWorkEventArgs);
        }




        /// <summary>
        /// Writes the whole file in one pass: header, materials, then nodes, properties and
        /// elements per mesh, then loads and a closing line, reporting progress per mesh.
        /// </summary>
        private void WriteBulkData(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            Stream fileStream = null;
            StreamWriter writer = null;

            try
            {
                // A stream given to the constructor takes precedence; FilePath is opened only when
                // Stream is null, and FileMode.Create truncates an existing file.
                fileStream = Stream ?? File.Open(FilePath, FileMode.Create, FileAccess.Write);

                // With ASCII encoding, any non-ASCII character in the output is replaced by '?'.
                writer = new StreamWriter(fileStream, Encoding.ASCII);

                SetWriter(writer);

                // Fixed header lines, written before any model data.
                writer.WriteLine(StringResources.GetString(923257710));
                writer.WriteLine(StringResources.GetString(923257689));
                writer.WriteLine(StringResources.GetString(923257632));
                writer.WriteLine(StringResources.GetString(923145269));
                writer.WriteLine(StringResources.GetString(923257577));
                writer.WriteLine(StringResources.GetString(923145269));
                writer.WriteLine(StringResources.GetString(923257520));

                // Only FemMesh entities are exported and all other entities are ignored; the
                // number of meshes is the total used for progress.
                FemMesh[] femMeshes = GetEntities().OfType<FemMesh>().ToArray();

                int entitiesCount = femMeshes.Length;
                int currentEntity = 0;

                // counter is the next node id, counter2 the next element id and counter3 the next
                // property id; all start at 1 and are shared by every mesh, so ids stay unique in
                // the file.
                int counter = 1;
                int counter2 = 1;
                int counter3 = 1;

                List<Material> materialList = new List<Material>();
                // Slot 0 holds null so that a material's list index equals its 1-based material
                // id; for example, the first distinct material found gets id 1. An element with a
                // null material matches this slot and gets index 0.
                materialList.Add(null);

                foreach (FemMesh m in femMeshes)
                foreach (Element fe in m.Elements)
                    if (!materialList.Contains(fe.Material))
                        materialList.Add(fe.Material);

                writer.WriteLine(StringResources.GetString(923257503));
                writer.WriteLine(StringResources.GetString(923145269));

                // Starting at 1 skips the null placeholder; each card carries id j followed by
                // Young's modulus, shear modulus, Poisson ratio, density and thermal expansion
                // coefficient.
                for (int j = 1; j < materialList.Count; j++)
                {
                    Material mat = materialList[j];

                    writer.WriteLine($"{StringResources.GetString(923260284)}{j}{Separator}{FormatNumber(mat.Young)}{Separator}{FormatNumber(mat.ShearModulus)}{Separator}{FormatNumber(mat.Poisson)}{Separator}{FormatNumber(mat.Density)}{Separator}{FormatNumber(mat.CoeffOfThermalExp)}");
                }

                // Blank or separator resource line closing the material block.
                writer.WriteLine(StringResources.GetString(923145269));

                List<string> loads = new List<string>();

                foreach (FemMesh m in femMeshes)
                {
                    // offset is the id given to this mesh's first vertex; adding it to a
                    // zero-based connection index gives the global node id. For example, if the
                    // first mesh has 4 vertices, the second mesh starts at offset 5, so its
                    // connection 0 becomes node 5.
                    int offset = counter;

                    foreach (Point3D v in m.Vertices)
                    {
                        // Every vertex must be a Node; any other Point3D makes the cast throw, and
                        // the catch below rethrows that as an EyeshotException.
                        Node nod = (Node)v;

                        string strRestr = string.Empty;

                        if (nod.Restrained)
                        {
                            // Builds one code per restrained direction, in Restraints index order
                            // 0, 1, 2; an unrestrained node, or one with no flags set, adds no
                            // extra field to its card.
                            strRestr = (nod.Restraints[0] ? StringResources.GetString(923159821) : string.Empty) +
                                       (nod.Restraints[1] ? StringResources.GetString(923151892) : string.Empty) +
                                       (nod.Restraints[2] ? StringResources.GetString(923151884) : string.Empty);
                        }

                        // The restraint field and its leading resource string are appended only
                        // when strRestr is not empty.
                        writer.WriteLine($"{StringResources.GetString(923260320)}{counter}{StringResources.GetString(923257485)}{FormatNumber(nod.X)}{Separator}{FormatNumber(nod.Y)}{Separator}{FormatNumber(nod.Z)}" + (strRestr == string.Empty ? string.Empty : StringResources.GetString(923257485) + strRestr));

                        // Loads are held back and written after all meshes; only nodes with a
                        // nonzero force component produce one, and it refers to the node's global
                        // id.
                        if (nod.Force[0] != 0 || nod.Force[1] != 0 || nod.Force[2] != 0)
                            loads.Add($"{StringResources.GetString(923257476)}{counter}{StringResources.GetString(923257461)}{FormatNumber(nod.Force[0])}{Separator}{FormatNumber(nod.Force[1])}{Separator}{FormatNumber(nod.Force[2])}");

                        counter++;
                    }

                    // Groups this mesh's elements by material in order of first appearance, so
                    // that one property card precedes each group.
                    List<Material> materialList2 = new List<Material>();

                    foreach (Element fe in m.Elements)
                        if (!materialList2.Contains(fe.Material))
                            materialList2.Add(fe.Material);

                    foreach (Material mat2 in materialList2)
                    {
                        bool firstTime = true;

                        // Materials are compared by reference here, so only elements holding the
                        // very same Material instance fall into one group.
                        foreach (Element fe in m.Elements.Where(e => (object)e.Material == (object)mat2).ToArray())
                        {
                            if (firstTime)
                            {
                                // The material id comes from the global list built above, so it
                                // matches the id on the material card.
                                int matIndex = materialList.IndexOf(fe.Material);

                                // The property card is chosen from the group's first element only:
                                // shell-type elements write a constant 1 after the material id,
                                // trusses their section area, and all other types just the
                                // material id. Later elements in a mixed group reuse this same
                                // card.
                                if (fe is Tria3 || fe is Tria6 || fe is Quad4 || fe is Quad8)
                                {
                                    writer.WriteLine($"{StringResources.GetString(923260142)}{counter3}{Separator}{matIndex}{Separator}{1}");
                                    counter3++;
                                }
                                else if (fe is Truss truss)
                                {
                                    writer.WriteLine($"{StringResources.GetString(923260104)}{counter3}{Separator}{matIndex}{Separator}{FormatNumber(truss.SectionArea)}");
                                    counter3++;
                                }
                                else
                                {
                                    writer.WriteLine($"{StringResources.GetString(923260229)}{counter3}{Separator}{matIndex}");
                                    counter3++;
                                }

                                firstTime = false;
                            }

                            // counter3 - 1 is the property id written for this group. Higher-order
                            // elements list corner nodes before midside nodes, so Tria6 writes
                            // connections 0, 2, 4 and then 1, 3, 5. Tetra10 and Tetra4 use the
                            // same card name, as do the two Penta types and the two Hexa types. An
                            // element of a type not listed here gets no card.
                            if (fe is Tria3)
                                writer.WriteLine($"{StringResources.GetString(923259891)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[2] + offset}");
                            else if (fe is Tria6)
                                writer.WriteLine($"{StringResources.GetString(923259849)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[4] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[3] + offset}{Separator}{fe.Connection[5] + offset}");
                            else if (fe is Quad4)
                                writer.WriteLine($"{StringResources.GetString(923259807)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[3] + offset}");
                            else if (fe is Quad8)
                                writer.WriteLine($"{StringResources.GetString(923259765)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[4] + offset}{Separator}{fe.Connection[6] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[3] + offset}{Separator}{fe.Connection[5] + offset}{Separator}{fe.Connection[7] + offset}");
                            else if (fe is Truss)
                                writer.WriteLine($"{StringResources.GetString(923259727)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[1] + offset}");
                            else if (fe is Tetra10)
                                writer.WriteLine($"{StringResources.GetString(923259687)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[4] + offset}{Separator}{fe.Connection[9] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[3] + offset}{Separator}{fe.Connection[5] + offset}{Separator}{fe.Connection[6] + offset}{Separator}{fe.Connection[7] + offset}{Separator}{fe.Connection[8] + offset}");
                            else if (fe is Tetra4)
                                writer.WriteLine($"{StringResources.GetString(923259687)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[3] + offset}");
                            else if (fe is Penta15)
                                writer.WriteLine($"{StringResources.GetString(923259645)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[4] + offset}{Separator}{fe.Connection[9] + offset}{Separator}{fe.Connection[11] + offset}{Separator}{fe.Connection[13] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[3] + offset}{Separator}{fe.Connection[5] + offset}{Separator}{fe.Connection[6] + offset}{Separator}{fe.Connection[7] + offset}{Separator}{fe.Connection[8] + offset}{Separator}{fe.Connection[10] + offset}{Separator}{fe.Connection[12] + offset}{Separator}{fe.Connection[14] + offset}");
                            else if (fe is Penta6)
                                writer.WriteLine($"{StringResources.GetString(923259645)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[3] + offset}{Separator}{fe.Connection[4] + offset}{Separator}{fe.Connection[5] + offset}");
                            else if (fe is Hexa20)
                                writer.WriteLine($"{StringResources.GetString(923259605)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[4] + offset}{Separator}{fe.Connection[6] + offset}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[14] + offset}{Separator}{fe.Connection[16] + offset}{Separator}{fe.Connection[18] + offset}{Separator}{fe.Connection[12] + offset}{Separator}{fe.Connection[3] + offset}{Separator}{fe.Connection[5] + offset}{Separator}{fe.Connection[7] + offset}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[9] + offset}{Separator}{fe.Connection[10] + offset}{Separator}{fe.Connection[11] + offset}{Separator}{fe.Connection[8] + offset}{Separator}{fe.Connection[15] + offset}{Separator}{fe.Connection[17] + offset}{Separator}{fe.Connection[19] + offset}{Separator}{fe.Connection[13] + offset}");
                            else if (fe is Hexa8)
                                writer.WriteLine($"{StringResources.GetString(923259605)}{counter2}{Separator}{counter3 - 1}{Separator}{fe.Connection[1] + offset}{Separator}{fe.Connection[2] + offset}{Separator}{fe.Connection[3] + offset}{Separator}{fe.Connection[0] + offset}{Separator}{fe.Connection[5] + offset}{Separator}{fe.Connection[6] + offset}{Separator}{fe.Connection[7] + offset}{Separator}{fe.Connection[4] + offset}");

                            // Incremented for every element in the group, so element ids advance
                            // even for types that got no card.
                            counter2++;
                        }
                    }

                    // Separator after each mesh's nodes, properties and elements.
                    writer.WriteLine(StringResources.GetString(923145269));

                    // Progress is reported once per mesh. When the export is cancelled, the method
                    // returns here without writing loads or the closing line, but the finally
                    // block still runs.
                    if (!UpdateProgressAndCheckCancelled(currentEntity, entitiesCount, ComposingText, worker, doWorkEventArgs)) return;
                    currentEntity++;
                }

                // The load section header is written only when at least one load exists.
                if (loads.Count > 0)
                {
                    writer.WriteLine(StringResources.GetString(923257448));
                    writer.WriteLine(StringResources.GetString(923145269));
                    writer.WriteLine(StringResources.GetString(923257434));
                }

                foreach (string load in loads)
                    writer.WriteLine(load);

                // Closing line, written even when there are no meshes or loads.
                writer.WriteLine(StringResources.GetString(923257413));

                UpdateProgressTo100(ComposingText, worker);
            }
            catch (Exception ex)
            {
                // The message is added to the export log and then wrapped, keeping the original
                // exception as the inner exception.
                string strErr = ex.Message;
                log.AppendLine(strErr);
                throw new EyeshotException(strErr, ex);
            }
            finally
            {
                // CloseStream always runs; the writer and the stream are closed only when
                // writeFileCloseStream is set, so a caller's stream can be left open.
                CloseStream();

                if (writeFileCloseStream)
                {
                    if (writer != null) writer.Close();
                    if (fileStream != null) fileStream.Close();
                }
            }
        }




        /// <summary>
        /// Invariant culture makes sure the decimal separator is always '.'. A suffix is appended
        /// whenever no '.' is present, so integral values are not written as bare integers; for
        /// example 3 gets the suffix, while 2.5 stays "2.5". Exponent forms such as 1E-05 also
        /// contain no '.', so they receive the suffix as well, placed before the exponent.
        /// </summary>
        private string FormatNumber(double value)
        {
            // Invariant culture gives forms such as "2.5", "3" or "1E-05", whatever the machine's
            // locale.
            string text = value.ToString(CultureInfo.InvariantCulture);

            if (!text.Contains('.'))
            {
                // Values such as NaN or Infinity contain neither '.' nor an 'E' or 'e', so they
                // get the suffix appended at the end.
                int exponentIndex = text.IndexOfAny(new[] { 'E', 'e' });

                if (exponentIndex >= 0)
                    text = text.Insert(exponentIndex, StringResources.GetString(923163917));
                else
                    text += StringResources.GetString(923163917);
            }

            return text;
        }


        #endregion Methods
    }
}
