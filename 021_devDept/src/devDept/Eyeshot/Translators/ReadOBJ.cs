/*
 * Reads a Wavefront OBJ text stream into mesh and line entities, and can also load materials and
 * texture images from an MTL file. Import first looks for an mtllib line and loads that material
 * file; if materials were asked for but none could be loaded, it falls back to plain geometry.
 * Read then makes a first pass that collects global vertices, normals and texture coordinates, and
 * records for each group its face format, its face count and the element counts at every g line.
 * ParsingMaterials rewinds the stream for a second pass that splits faces into triangles, collects
 * them in MeshGroups per material and merges those into their ObjectGroup, which finally builds
 * one Mesh per material. The passes share one reader that is rewound each time, and the ObjectTag
 * cursor advanced in the second pass depends on the count entries appended in the first, so the
 * two passes must see the same g lines in the same order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using Mesh=devDept.Eyeshot.Entities.Mesh;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// This class provides a reader for Wavefront OBJ files ( www.fileformat.info/format/wavefrontobj )
	/// </summary>
	public class ReadOBJ : ReadFileAsyncWithMaterials
    {
        #region Fields

        /// <summary>
        /// When true, texture coordinates and material switches are ignored and meshes get no
        /// material colour; Import also sets it when no material source is available.
        /// </summary>
        bool plain;
        /// <summary>
        /// Edge style handed to every ObjectGroup and to every Mesh built from it.
        /// </summary>
        Mesh.edgeStyleType edgeStyle;
        /// <summary>
        /// Material stream given by the caller, or opened from disk by ReadMaterialsFile;
        /// CloseStream closes it.
        /// </summary>
        System.IO.Stream mtlStream;
        /// <summary>
        /// Texture image streams keyed by bare file name (no directory); GetMapImage looks here
        /// before it looks on disk.
        /// </summary>
        Dictionary<string, System.IO.Stream> textureStreams;

        /// <summary>
        /// Set by AddVertexIndex when a face uses the same vertex twice, and reset after each face
        /// in ParsingMaterials; it selects duplicate removal and the region-based triangulation for
        /// that face.
        /// </summary>
        bool multi;
        /// <summary>
        /// True when materials were added before the import; every material switch then selects the
        /// first material, whatever name the line gives.
        /// </summary>
        bool hasMaterialFile;

        #endregion

        #region Class Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="plain">True to load only model geometry and not colors and materials.</param>
        /// <param name="edgeStyle">Edge drawing behaviour</param>
        public ReadOBJ(string fileName, bool plain, Mesh.edgeStyleType edgeStyle) 
            : base(fileName)
        {
            // Caller decides whether colours and materials are read.
            this.plain = plain;
            this.edgeStyle = edgeStyle;
        }

        /// <summary>
        /// Constructor with supplied material name
        /// </summary>
        /// <param name="fileName">Obj file to be loaded</param>
        /// <param name="edgeStyle">Edge drawing behaviour</param>
        /// <param name="matName">Material assigned when not provided in a MTL file</param>
        public ReadOBJ(string fileName, string matName, Mesh.edgeStyleType edgeStyle)
            : base(fileName)
        {
            // Materials must be read so that the supplied material can be applied; because
            // materials is no longer empty, Import sets hasMaterialFile and every material switch
            // in the file resolves to this material.
            plain = false;
            this.edgeStyle = edgeStyle;
            materials.Add(new Material(matName));
        }

        /// <summary>
        /// Constructor with supplied Memory stream
        /// </summary>
        /// <param name="stream">Memory stream holding information from Obj file</param>
        /// <param name="edgeStyle">Edge drawing behaviour</param>
        public ReadOBJ(System.IO.Stream stream, Mesh.edgeStyleType edgeStyle)
            : base(stream)
        {
            // A bare stream is always read as geometry only, so ReadMaterials is never called for
            // this reader.
            this.plain = true;
            this.edgeStyle = edgeStyle;
        }

        /// <summary>
        /// Constructor with supplied file path and stream
        /// </summary>
        /// <param name="objStream">Memory stream holding information from Obj file</param>
        /// <param name="materialStream">Input material stream</param>
        /// <param name="texturesStream">Input texture streams</param>
        /// <param name="edgeStyle">Edge drawing behaviour</param>
        public ReadOBJ(System.IO.Stream objStream, System.IO.Stream materialStream, Dictionary<string, System.IO.Stream> texturesStream, Mesh.edgeStyleType edgeStyle)
            : base(objStream)
        {
            // The material stream is read in place of a file on disk, but only once an mtllib line
            // in the OBJ stream leads ReadMaterials to ReadMaterialsFile.
            this.plain = false;
            this.edgeStyle = edgeStyle;
            this.mtlStream = materialStream;
            this.textureStreams = texturesStream;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="plain">True to load only model geometry and not colors.</param>
        public ReadOBJ(string fileName, bool plain)
            : this(fileName, plain, Mesh.edgeStyleType.Sharp)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="edgeStyle">Edge drawing behaviour</param>
        public ReadOBJ(string fileName, Mesh.edgeStyleType edgeStyle)
            : this(fileName, false, edgeStyle)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        public ReadOBJ(string fileName)
            : this(fileName, false, Mesh.edgeStyleType.Sharp)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Is the original measure unit type of entities contained in the file.
        /// It may differ from the unit type expressed in EyeshotSettings.
        /// </summary>
        public override supportedLinearUnitsType SupportedLinearUnitsType
        {
            // Always millimetres; the reader never looks for unit information in the file.
            get { return supportedLinearUnitsType.Millimeters; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the material and texture streams only when readFileCloseStream is set; the base
        /// then handles the OBJ stream itself.
        /// </summary>
        protected internal override void CloseStream()
        {
            if (readFileCloseStream)
            {
                if (mtlStream != null)
                    mtlStream.Close();

                if (textureStreams != null)
                {
                    foreach (KeyValuePair<string, System.IO.Stream> item in textureStreams)
                        item.Value.Close();
                }
            }

            base.CloseStream();
        }

        /// <summary>
        /// Adds entities and materials in a specific layer.
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="layerIndex"></param>
        public override void AddToScene(Environment environment, int layerIndex)
        {
            // Materials go into the environment before the base adds the entities; every
            // AddToScene overload below uses this same order.
            FillMaterials(environment);
            base.AddToScene(environment, layerIndex);
        }

        /// <summary>
        /// Adds entities deriving from Surface and materials to a specific layer and color.
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="layerIndex"></param>
        /// <param name="color"></param>
        public override void AddToScene(Environment environment, int layerIndex, Color color)
        {
            FillMaterials(environment);
            base.AddToScene(environment, layerIndex, color);
        }

        /// <summary>
        /// Adds entities and materials as a single block reference (only entities in 2 and higher will be grouped).
        /// </summary>
        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
        {
            FillMaterials(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex);
        }

        /// <summary>
        /// Adds entities deriving from Surface and materials as a single block reference (only entities in 2 and higher will be grouped) to a specific layer and color.
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="blockName"></param>
        /// <param name="layerIndex"></param>
        /// <param name="color"></param>
        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
        {
            FillMaterials(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
        }
        
        /// <summary>
        /// Runs on the BackgroundWorker thread; the whole import, progress reports included,
        /// happens inside Import.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "", null);
            Import(worker, doWorkEventArgs);
        }

        /// <summary>
        /// Any exception from the three passes is written to errorLog and does not propagate, so a
        /// bad file shows up as Result left unset plus a log entry; the streams are closed in every
        /// case.
        /// </summary>
        private void Import(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // ASCII decoding; StreamReader turns non-ASCII bytes into replacement characters,
                // so names with accents do not come through as written.
                TextReader tr = new StreamReader(Stream, System.Text.Encoding.ASCII);

                if (materials.Count > 0)  // Materials previously added by code.
                    hasMaterialFile = true;

                // ReadMaterials runs only when materials are wanted; if it loads nothing and no
                // material was added beforehand, the reader drops to plain geometry for the rest
                // of the import.
                if (!plain /* User wants to load plain geometry only */ && !ReadMaterials(tr, Path) && !hasMaterialFile)
                    plain = true;

                Read(tr, worker, e);
            }
            catch (Exception exc)
            {
                errorLog.AppendLine(exc.Message);
                errorLog.AppendLine();
            }
            finally
            {
                this.CloseStream();
            }

            return;
        }

        /// <summary>
        /// Reads material lib file paths in the obj.
        /// </summary>
        bool ReadMaterials(TextReader tr, string path)
        {
            // Rewinds the shared stream and drops the reader's buffer so reading starts again at
            // the first line.
            Stream.Position = 0;
            ((StreamReader)tr).DiscardBufferedData();

            string line;
            while ((line = tr.ReadLine()) != null)
            {
                string[] sar = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // Only the first matching line is used, because the method returns after handling
                // it.
                if (sar.Length != 0 && sar[0].StartsWith(Const.MTLLIBEXTERN))
                {
                    // Substring(6) drops the first six characters of the raw line, so the keyword
                    // must sit at the very start of the line, with no leading spaces.
                    string mtllib = line.Substring(6).Trim(' ');

                    string[] pathKeywords = { Const.MTLLIBTEXTURE, Const.MTLLIBTEXTUREIMAGE, Const.MTLLIBTEXTUREPROPERTY, Const.MTLLIBTEXTUREOPTION, Const.MTLLIBTEXTUREPROPERTYOPTION };
                    // Strips the listed prefixes over and over until none matches, so several
                    // stacked prefixes are all removed from the front of the name.
                    bool foundTextureOrMat = true;
                    while (foundTextureOrMat)
                    {
                        foundTextureOrMat = false;
                        for (int i = 0; i < pathKeywords.Length; i++)
                        {
                            if (mtllib.StartsWith(pathKeywords[i]))
                            {
                                mtllib = mtllib.Substring(pathKeywords[i].Length);
                                foundTextureOrMat = true;
                                break;
                            }
                        }
                    }

                    string filePath = mtllib;

                    // A relative name is joined to the OBJ's directory; a rooted name, or an empty
                    // directory, leaves the name as written.
                    if (!string.IsNullOrEmpty(path) && !System.IO.Path.IsPathRooted(mtllib))
                        filePath = path + System.IO.Path.DirectorySeparatorChar.ToString() + filePath;

                    bool found = ReadMaterialsFile(filePath);

                    if (!found)
                    {
                        // Second try: only the file name, in the OBJ's directory. With directory
                        // "/data" and entry "mat/model.mtl", the first try is
                        // "/data/mat/model.mtl" and the second is "/data/model.mtl".
                        filePath = path + System.IO.Path.DirectorySeparatorChar.ToString() + System.IO.Path.GetFileName(mtllib);
                        found = ReadMaterialsFile(filePath);
                    }

                    return found;
                }
            }

            // No mtllib line at all gives false.
            return false;
        }

        /// <summary>
        /// Tells if the keyword starts a new group of faces.
        /// </summary>
        static bool IsGroupKeyword(string keyword)
        {
            // Accepts "g" and one further keyword resolved at run time; Read maps both to "g", and
            // ParsingMaterials uses this method too, so both passes treat them alike.
            return keyword == "g" || keyword == StringResolver.Lookup(966133613);
        }

        /// <summary>
        /// First pass: stores every global element, counts faces per group, fixes each group's face
        /// format and creates Line entities; faces themselves are split into triangles later, in
        /// ParsingMaterials.
        /// </summary>
        void Read(TextReader tr, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // These contain the global vertices read in the obj file
            List<Point3D> vertices = new List<Point3D>();
            List<Vector3D> normals = new List<Vector3D>();
            List<PointF> textureCoords = new List<PointF>();

            // Stays false, and Result with it, when ParsingMaterials reports a cancellation.
            bool success = false;
            Stream.Position = 0;
            ((StreamReader)tr).DiscardBufferedData();

            // Collect entities in return list
            List<Entity> entities = new List<Entity>();
            
            // Create a group definition to receive all groups
            List<ObjectGroup> groups = new List<ObjectGroup>();

            // Uses the default group to collect faces
            int totalNumberOfFaces = 0;
            // Implicit group named "default" that collects faces before the first g line; unlike
            // groups made at a g line, its tag starts with no count entry.
            ObjectGroup actualGroup = new ObjectGroup();
            // Polygon for plain reading, RichPolygon otherwise; BuildEntities turns this into a
            // Smooth or RichSmooth mesh.
            actualGroup.EntityNature = (plain) ? entityNatureType.Polygon : entityNatureType.RichPolygon;
            ObjectTag verticesPack = new ObjectTag("default");
            actualGroup.Tag = verticesPack;
            actualGroup.EdgeStyle = this.edgeStyle;
            groups.Add(actualGroup);

            #region Read the entire file

            // Once one non-unit normal has been seen, every later normal goes through Normalize
            // too.
            bool unitNormalAlreadyNotified = false;

            // Running counts of v, vn and vt lines; at each g line they are saved into the group's
            // tag so that negative, relative face indices can be resolved in the second pass.
            int globalVertCount = 0;
            int globalNormalCount = 0;
            int globalTextCoordsCount = 0;

            // Parse file and store geometry and other info
            string line;
            while ((line = tr.ReadLine()) != null)
            {
                string[] sar = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (sar.Length != 0)
                {
                    // Maps the group alias to "g" so both spellings share one case.
                    string keyword = IsGroupKeyword(sar[0]) ? "g" : sar[0];

                    switch (keyword)
                    {
                        case "v":
                            #region Global Vertex
                            globalVertCount++;
                            // Fewer than four tokens throws here, and Import's handler stops the
                            // whole import.
                            double x = Utility.DoubleParse(sar[1]);
                            double y = Utility.DoubleParse(sar[2]);
                            double z = Utility.DoubleParse(sar[3]);
                            // Seven tokens mean a colour follows the position. The code multiplies
                            // each value by 255, so it reads the values as 0 to 1: 0.5 becomes
                            // 127.5, which Convert.ToInt32 rounds to the even 128. Results above
                            // 255 make FromArgb throw.
                            if (sar.Length == 7)
                            {
                                // "v" followed by three floats, then followed by three floats ranging from 0-255 represent a vertex with an RGB color.
                                int r = Convert.ToInt32(Utility.DoubleParse(sar[4]) * 255);
                                int g = Convert.ToInt32(Utility.DoubleParse(sar[5]) * 255);
                                int b = Convert.ToInt32(Utility.DoubleParse(sar[6]) * 255);
                                vertices.Add(new PointRGB(x, y, z, System.Drawing.Color.FromArgb(r, g, b)));
                            }
                            else
                            {
                                // "v" followed by three floats represent a vertex.
                                vertices.Add(new Point3D(x, y, z));
                               
                            }
                            break;
                            #endregion
                        case "vt":
                            #region Global Texture Coordinate
                            // Counted even when plain, so the saved counts stay in step with the
                            // file's numbering.
                            globalTextCoordsCount++;
                            if (!plain)
                            {
                                PointF item = new PointF();
                                // A missing or unreadable coordinate leaves (0,0) in the list, so
                                // later indices still point at the right entries.
                                try
                                {
                                    item = new PointF((float)Utility.DoubleParse(sar[1]), (float)Utility.DoubleParse(sar[2]));
                                }
                                catch (Exception)
                                {
                                }

                                textureCoords.Add(item);
                            }
                            break;
                            #endregion
                        case "vn":
                            #region Global Normal
                            // Add the normal.
                            globalNormalCount++;

                            Vector3D normal = new Vector3D(Utility.DoubleParse(sar[1]), Utility.DoubleParse(sar[2]), Utility.DoubleParse(sar[3]));
                            // A zero-length normal, which Normalize cannot fix, is replaced by the
                            // X axis.
                            if (unitNormalAlreadyNotified || !normal.IsUnit)
                            {
                                // if not a unit normal it will be normalized
                                if (!normal.Normalize())
                                    normal = Vector3D.AxisX;

                                unitNormalAlreadyNotified = true;
                            }

                            normals.Add(normal);

                            break;
                            #endregion
                        case "g":
                            #region Group
                            // Only the first name after g is used. A name seen before gets one
                            // more set of start counts; a new name creates a group with its own
                            // tag and edge style.
                            if (sar.Length > 1)
                            {
                                bool groupAlreadyExists = false;

                                // Check if a group with this name was already created, in case add to that group
                                for (int i = 0; i < groups.Count; i++)
                                {
                                    ObjectTag existingPack = (ObjectTag)groups[i].Tag;

                                    if (existingPack.Name == sar[1])
                                    {
                                        groupAlreadyExists = true;
                                        existingPack.AddVertexCount(globalVertCount);
                                        existingPack.AddNormalCount(globalNormalCount);
                                        existingPack.AddTextureCount(globalTextCoordsCount);
                                        break;
                                    }
                                }

                                // If this is a new group create it with a new group definition
                                if (!groupAlreadyExists)
                                {
                                    actualGroup = new ObjectGroup();
                                    actualGroup.EntityNature = (plain) ? entityNatureType.Polygon : entityNatureType.RichPolygon;
                                    verticesPack = new ObjectTag(sar[1]);
                                    verticesPack.AddVertexCount(globalVertCount);
                                    verticesPack.AddNormalCount(globalNormalCount);
                                    verticesPack.AddTextureCount(globalTextCoordsCount);
                                    actualGroup.Tag = verticesPack;
                                    actualGroup.EdgeStyle = this.edgeStyle;
                                    groups.Add(actualGroup);
                                }
                            }
                            else
                            {
                                // A bare g adds another count entry to the current tag, so the
                                // second pass, which advances the cursor once per g line, stays in
                                // step.
                                verticesPack.AddVertexCount(globalVertCount);
                                verticesPack.AddNormalCount(globalNormalCount);
                                verticesPack.AddTextureCount(globalTextCoordsCount);
                            }
                            break;
                            #endregion
                        case "f":
                            #region Face
                            // The first face of the group defines the face format
                            if (verticesPack.FaceCount == 0)
                            {
                                string[] indices = sar[1].Split('/');
                                bool noTexture = indices.Length > 1 && string.IsNullOrEmpty(indices[1]);
                                bool noNormal = indices.Length > 2 && string.IsNullOrEmpty(indices[2]);

                                switch (indices.Length)
                                {
                                    case 1:
                                        verticesPack.FaceFormat = 0;
                                        break;
                                    case 2:
                                        verticesPack.FaceFormat = 2;
                                        verticesPack.UsesTextureCoords = true;
                                        break;
                                    case 3:
                                        if (noTexture & noNormal)
                                        {
                                            verticesPack.FaceFormat = 1;
                                        }
                                        else if (noNormal)
                                        {
                                            verticesPack.FaceFormat = 3;
                                            verticesPack.UsesNormals = true;
                                        }
                                        else
                                        {
                                            verticesPack.FaceFormat = 4;
                                            verticesPack.UsesTextureCoords = true;
                                            verticesPack.UsesNormals = true;
                                        }
                                        break;
                                    default:
                                        throw new EyeshotException(Const.INVALIDFILE);
                                }
                            }

                            // FaceCount later sizes the MeshGroups of this group, and a count
                            // above zero also marks the format as already chosen;
                            // totalNumberOfFaces drives progress in the second pass.
                            verticesPack.FaceCount++;
                            totalNumberOfFaces++;
                            break;
                            #endregion
                        case "l":
                            #region Line
                            // Only two-point l lines are accepted, as 1-based vertex numbers;
                            // these Line entities skip the second pass. Longer polylines make the
                            // file invalid.
                            if (sar.Length == 3)
                            {
                                int locVertInd1 = int.Parse(sar[1])-1;
                                int locVertInd2 = int.Parse(sar[2])-1;
                                entities.Add(new Line(((Point2D)vertices[locVertInd1]).Clone() as Point3D, ((Point2D)vertices[locVertInd2]).Clone() as Point3D));
                            }
                            else
                                throw new EyeshotException(Const.INVALIDFILE);
                            break;
                            #endregion
                    }
                }
            }
            #endregion

            // Second pass; it returns false only when cancelled, and then Entities is left unset.
            if (ParsingMaterials(tr, verticesPack, groups, vertices, normals, textureCoords, totalNumberOfFaces, worker, e))
            {
                // Read file entities
                for (int i = 0; i < groups.Count; i++)
                {
                    ObjectGroup ojbGrpMat = groups[i];
                    // Each group turns its merged per-material MeshGroups into Mesh entities.
                    entities.AddRange(ojbGrpMat.BuildEntities(null, vertices, normals, textureCoords, edgeStyle, plain));
                    // Cancelling here stops building, but the entities built so far are still
                    // assigned and Result becomes true.
                    if (!UpdateProgressAndCheckCancelled(i, groups.Count, ParsingEntitiesText, worker, e, false))
                        break;
                }
                UpdateProgressTo100(ParsingEntitiesText, worker);
                Entities = entities.ToArray();

                success = true;
            }

            Result = success;
        }

        /// <summary>
        /// Reads the faces of the obj, collecting them by group and material.
        /// </summary>
        bool ParsingMaterials(TextReader tr, ObjectTag verticesPack, List<ObjectGroup> groups, List<Point3D> vertices, List<Vector3D> normals, List<PointF> textureCoords, int totalNumberOfFaces, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Rewinds the stream for the second pass; the reader reached the end in Read, so
            // reading restarts from the first line.
            Stream.Position = 0;

            // Collects the faces that come before any g line or material switch; its capacity is
            // the total face count.
            MeshGroup meshGroup = new MeshGroup(null, totalNumberOfFaces);
            // currentMaterial is the last material selected and carries over across g lines;
            // appliedMaterial is the one whose diffuse colour was last copied into the current
            // MeshGroup, and it is reset at every g line so the colour is applied to the new
            // MeshGroup.
            string currentMaterial = string.Empty;
            string appliedMaterial = string.Empty;
            ObjectGroup actualGroup = groups[0];
            int faceIndex = 0;

            if (groups.Count > 0)
            {
                string line;
                while ((line = tr.ReadLine()) != null)
                {
                    string[] sar = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    if (sar.Length == 0)
                        continue;

                    if (IsGroupKeyword(sar[0]))
                    {
                        // At every g line the current MeshGroup is merged into the group it
                        // belongs to; meshGroup stays null if no group matches the name.
                        actualGroup.MergeGroup(meshGroup);
                        meshGroup = null;

                        if (sar.Length > 1)
                        {
                            foreach (ObjectGroup group in groups)
                            {
                                verticesPack = (ObjectTag)group.Tag;

                                if (verticesPack.Name == sar[1])
                                {
                                    // Moves the tag to the count entry saved for this g line in
                                    // the first pass, so relative indices in the faces that follow
                                    // resolve against the counts at that point.
                                    verticesPack.AdvanceCursor();
                                    actualGroup = group;
                                    appliedMaterial = string.Empty;
                                    meshGroup = new MeshGroup(currentMaterial, verticesPack.FaceCount);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A bare g starts a new MeshGroup for the same group, with the cursor
                            // moved to the matching count entry.
                            verticesPack.AdvanceCursor();
                            appliedMaterial = string.Empty;
                            meshGroup = new MeshGroup(currentMaterial, verticesPack.FaceCount);
                        }
                    }
                    else if (sar[0] == "f")
                    {
                        // joins the lines continued with a backslash
                        string faceLine = line;
                        // Continuation lines: while the line contains a backslash, its last
                        // character is dropped and the next raw line is appended after a space.
                        while (faceLine.IndexOf('\\') > -1)
                        {
                            faceLine = faceLine.Substring(0, faceLine.Length - 1);
                            faceLine = faceLine + " " + tr.ReadLine();
                        }

                        if (plain)
                        {
                            // Plain faces never carry texture indices.
                            ReadAndTesselateFace(faceLine, vertices, meshGroup, true, verticesPack);
                        }
                        else
                        {
                            // The diffuse colour of the current material is copied into the
                            // MeshGroup once per change of material.
                            if (!string.IsNullOrEmpty(currentMaterial) && currentMaterial != appliedMaterial)
                            {
                                Material material;
                                materials.TryGetValue(currentMaterial, out material);

                                if (material != null && meshGroup != null)
                                    meshGroup.Color = material.Diffuse;

                                appliedMaterial = currentMaterial;
                            }

                            // Texture indices are dropped when the MeshGroup is marked Smooth or
                            // when the file has no vt lines at all.
                            bool skipTexture = meshGroup.Nature == Mesh.natureType.Smooth || textureCoords.Count == 0;
                            ReadAndTesselateFace(faceLine, vertices, meshGroup, skipTexture, verticesPack);
                        }

                        // Reset after each face, so a repeated vertex only changes how that one
                        // face is handled.
                        multi = false;

                        // One progress step per face; cancelling stops the pass at once, without
                        // merging the open MeshGroup.
                        if (!UpdateProgressAndCheckCancelled(++faceIndex, totalNumberOfFaces, ParsingText, worker, e, false))
                            return false;
                    }
                    else if (sar[0] == StringResolver.Lookup(965896102))
                    {
                        if (!plain)
                        {
                            // Faces collected under the previous material are merged before the
                            // switch.
                            actualGroup.MergeGroup(meshGroup);

                            if (hasMaterialFile)
                            {
                                // With materials added beforehand, the first material is used no
                                // matter what name the line gives.
                                currentMaterial = materials.First().Name;
                            }
                            else if (sar.Length > 1)
                            {
                                string matName = sar[1];
                                Material material;

                                // An unknown name is added as a default Material and reported in
                                // errorLog, so the mesh can still refer to it.
                                if (!materials.TryGetValue(matName, out material))
                                {
                                    materials.Add(new Material(matName));
                                    errorLog.AppendLine(StringResolver.Lookup(965896115) + matName + StringResolver.Lookup(965896094));
                                }

                                currentMaterial = sar[1];
                            }

                            // A new MeshGroup for the new material; MergeGroup later folds it into
                            // any earlier MeshGroup of the same group that uses the same material.
                            meshGroup = new MeshGroup(currentMaterial, verticesPack.FaceCount);
                            meshGroup.MaterialName = currentMaterial;
                        }
                    }
                }

                UpdateProgressTo100(ParsingText, worker);
                // Merges the last open MeshGroup, which no g line or material switch has closed.
                actualGroup.MergeGroup(meshGroup);
            }

            // True unless cancelled, including for files with no faces.
            return true;
        }

        /// <summary>
        /// Reads a face definition and splits it in triangles.
        /// </summary>
        void ReadAndTesselateFace(string line, IList<Point3D> vertices, MeshGroup meshGroup, bool skipTexture, ObjectTag verticesPack)
        {
            // The format fixed by the group's first face is applied to every face of the group.
            int faceFormat = verticesPack.FaceFormat;

            // Leading 'f' characters are trimmed, leaving one token per corner.
            string[] items = line.TrimStart('f').Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            List<int> vertexIndices = new List<int>(3);
            List<int> normalIndices = new List<int>(3);
            List<int> textureIndices = new List<int>(3);

            // Each corner adds one vertex index plus a texture index and a normal index, using -1
            // as a placeholder, so the three lists stay parallel.
            for (int i = 0; i < items.Length; i++)
            {
                string[] parts;

                switch (faceFormat)
                {
                    case 0:
                    case 1:
                        AddVertexIndex(verticesPack, items[i], vertexIndices, ref multi);
                        textureIndices.Add(-1);
                        normalIndices.Add(-1);
                        break;
                    case 2:
                        parts = items[i].Split('/');
                        AddVertexIndex(verticesPack, parts[0], vertexIndices, ref multi);
                        if (!skipTexture)
                            AddTextureIndex(verticesPack, parts[1], textureIndices);
                        else
                            textureIndices.Add(-1);
                        normalIndices.Add(-1);
                        break;
                    case 3:
                        parts = items[i].Split('/');
                        AddVertexIndex(verticesPack, parts[0], vertexIndices, ref multi);
                        textureIndices.Add(-1);
                        // Format 3 reads the normal from the third slot.
                        AddNormalIndex(verticesPack, parts[2], normalIndices);
                        break;
                    case 4:
                        parts = items[i].Split('/');
                        AddVertexIndex(verticesPack, parts[0], vertexIndices, ref multi);
                        if (!skipTexture)
                        {
                            if (parts.Length > 1)
                            {
                                // An empty texture slot is filled with a fixed value resolved at
                                // run time.
                                if (parts[1] == string.Empty)
                                    AddTextureIndex(verticesPack, StringResolver.Lookup(965896032), textureIndices);
                                else
                                    AddTextureIndex(verticesPack, parts[1], textureIndices);
                            }
                            else
                            {
                                // A corner with no slashes gets texture index 0.
                                textureIndices.Add(0);
                            }
                        }
                        else
                        {
                            textureIndices.Add(-1);
                        }

                        if (parts.Length > 2)
                        {
                            AddNormalIndex(verticesPack, parts[2], normalIndices);
                        }
                        else
                        {
                            // A corner without a normal slot marks the group, and BuildEntities
                            // will then recompute its normals.
                            verticesPack.HasNoNormals = true;
                            normalIndices.Add(-1);
                        }
                        break;
                }
            }

            // removes the repeated vertices of small faces
            if (multi && items.Length < 5)
            {
                for (int j = 0; j < vertexIndices.Count; j++)
                {
                    for (int k = j + 1; k < vertexIndices.Count; k++)
                    {
                        if (vertexIndices[j] == vertexIndices[k])
                            vertexIndices.RemoveAt(k);
                    }
                }
            }

            // Fewer than three distinct vertices produce no triangle.
            if (vertexIndices.Count < 3)
                return;

            // The case is chosen by the number of corners in the line, not by how many vertices
            // remain.
            switch (items.Length)
            {
                case 3:
                    meshGroup.Triangles.Add(CreateTriangle(vertexIndices[0], vertexIndices[1], vertexIndices[2], normalIndices[0], normalIndices[1], normalIndices[2], textureIndices[0], textureIndices[1], textureIndices[2], skipTexture, meshGroup));
                    break;
                case 4:
                    // A quad is split along the 0–2 diagonal into (0,1,2) and (0,2,3); if
                    // duplicate removal left only three vertices, only the first triangle is made.
                    meshGroup.Triangles.Add(CreateTriangle(vertexIndices[0], vertexIndices[1], vertexIndices[2], normalIndices[0], normalIndices[1], normalIndices[2], textureIndices[0], textureIndices[1], textureIndices[2], skipTexture, meshGroup));

                    if (vertexIndices.Count < 4)
                        return;

                    meshGroup.Triangles.Add(CreateTriangle(vertexIndices[0], vertexIndices[2], vertexIndices[3], normalIndices[0], normalIndices[2], normalIndices[3], textureIndices[0], textureIndices[2], textureIndices[3], skipTexture, meshGroup));
                    break;
                // Five or more corners: the polygon is projected onto its best-fit plane and
                // triangulated in 2D, and the resulting triangles are mapped back to the OBJ
                // indices.
                default:
                    {
                        // polygonal face: projects it on its plane and triangulates it
                        Point3D[] points = new Point3D[vertexIndices.Count];
                        for (int v = 0; v < vertexIndices.Count; v++)
                            points[v] = vertices[vertexIndices[v]];

                        Plane xyPlane = Plane.XY;
                        Plane fitPlane = Utility.FitPlane(points);

                        Transformation transformation = new Transformation();
                        // The rotation maps the fitted plane onto XY, so the X and Y of each
                        // projected point are its coordinates within the plane.
                        transformation.Rotation(fitPlane.Origin, fitPlane.AxisX, fitPlane.AxisY, fitPlane.AxisZ, xyPlane.Origin, xyPlane.AxisX, xyPlane.AxisY, xyPlane.AxisZ);

                        // The contour is closed by repeating the first point, so it holds one more
                        // point than the face has corners.
                        Point2D[] contour = new Point2D[points.Length + 1];
                        for (int w = 0; w < points.Length; w++)
                        {
                            Point3D projected = transformation * points[w];
                            contour[w] = new Point2D(projected.X, projected.Y);
                        }
                        contour[contour.Length - 1] = (Point2D)contour[0].Clone();

                        // Copy in input order, before any reversal; TriangulateSelfTouching
                        // matches region points against it to find vertex indices.
                        Point2D[] originalContour = (Point2D[])contour.Clone();

                        // The triangulation gets a counterclockwise contour; a clockwise one is
                        // reversed here and its winding restored further down.
                        bool clockwise = Utility.IsOrientedClockwise(contour);
                        if (clockwise)
                            Array.Reverse(contour);

                        try
                        {
                            IList<int> indices;
                            // indices gives, for each kept point, its position in the contour;
                            // fewer than three distinct points drop the face.
                            contour = Utility.RemoveDuplicates(contour, out indices);

                            if (contour.Length < 3)
                                return;

                            List<int> polyVertices = new List<int>(indices.Count);
                            List<int> polyNormals = new List<int>(indices.Count);
                            List<int> polyTextures = new List<int>(indices.Count);

                            // The last index, the closing point, is skipped and the first is
                            // appended again, so the lists end where they start, just like the
                            // closed contour.
                            for (int k = 0; k < indices.Count - 1; k++)
                            {
                                int index = indices[k];
                                polyVertices.Add(vertexIndices[index]);
                                polyNormals.Add(normalIndices[index]);
                                polyTextures.Add(textureIndices[index]);
                            }

                            polyVertices.Add(vertexIndices[indices[0]]);
                            polyNormals.Add(normalIndices[indices[0]]);
                            polyTextures.Add(textureIndices[indices[0]]);

                            Point2D[] triangulationPoints;
                            IndexTriangle[] triangles;

                            // Faces that touch themselves are triangulated from regions, and that
                            // also replaces polyVertices with the indices matched from the
                            // regions.
                            if (multi)
                                TriangulateSelfTouching(contour, originalContour, vertexIndices, out triangulationPoints, out triangles, out polyVertices);
                            else
                                UtilityEx.Triangulate(contour, null, false, out triangulationPoints, out triangles);

                            // If the triangulation added points, they have no OBJ vertex, so the
                            // face is dropped.
                            if (triangulationPoints.Length > contour.Length)
                                return;

                            // For a reversed contour the index lists are reversed and V1 and V2 of
                            // each triangle are swapped, to restore the winding the file gave.
                            if (clockwise && !multi)
                            {
                                polyVertices.Reverse();
                                polyNormals.Reverse();
                                polyTextures.Reverse();

                                for (int k = 0; k < triangles.Length; k++)
                                {
                                    IndexTriangle triangle = triangles[k];
                                    int temp = triangle.V1;
                                    triangle.V1 = triangle.V2;
                                    triangle.V2 = temp;
                                }
                            }

                            // Triangle corners index into the poly lists, which turn them back
                            // into OBJ vertex, normal and texture indices.
                            for (int k = 0; k < triangles.Length; k++)
                            {
                                int v1 = triangles[k].V1;
                                int v2 = triangles[k].V2;
                                int v3 = triangles[k].V3;

                                meshGroup.Triangles.Add(CreateTriangle(polyVertices[v1], polyVertices[v2], polyVertices[v3], polyNormals[v1], polyNormals[v2], polyNormals[v3], polyTextures[v1], polyTextures[v2], polyTextures[v3], skipTexture, meshGroup));
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Triangulates a face that passes more than once on the same vertex.
        /// </summary>
        void TriangulateSelfTouching(Point2D[] contour, Point2D[] originalContour, List<int> vertexIndices, out Point2D[] points, out IndexTriangle[] triangles, out List<int> indices)
        {
            // The contour becomes a closed path, split into single segments.
            LinearPath path = new LinearPath(Plane.XY, contour);
            List<ICurve> curves = new List<ICurve>(path.ConvertToLines());

            // removes the segments travelled twice
            for (int h = 0; h < curves.Count; h++)
            {
                for (int i = h + 1; i < curves.Count; i++)
                {
                    if (curves[h].StartPoint == curves[i].StartPoint && curves[h].EndPoint == curves[i].EndPoint ||
                        curves[h].StartPoint == curves[i].EndPoint && curves[h].EndPoint == curves[i].StartPoint)
                    {
                        curves.RemoveAt(i);
                        curves.RemoveAt(h);
                    }
                }
            }

            Point2D min, max;
            // Segments are joined within 0.1% of the bounding diagonal: for a 200 by 100 contour,
            // the diagonal is about 223.6 and the tolerance about 0.22.
            Utility.ComputeBoundingRect(contour, out min, out max);
            Size2D size = new Size2D(min, max);

            devDept.Eyeshot.Entities.Region[] regions = UtilityEx.DetectRegionsFromContours(UtilityEx.GetConnectedCurves(curves, size.Diagonal * 0.001), 0, null, false);

            List<Point2D> regionPoints = new List<Point2D>();
            List<IndexTriangle> regionTriangles = new List<IndexTriangle>();

            foreach (devDept.Eyeshot.Entities.Region region in regions)
            {
                // Regen(0) triangulates each region so that its vertices and triangles can be
                // read.
                region.Regen(0);

                foreach (Point3D vertex in region.Vertices)
                    regionPoints.Add(new Point2D(vertex.X, vertex.Y));

                regionTriangles.AddRange(region.Triangles);
            }

            points = regionPoints.ToArray();
            triangles = regionTriangles.ToArray();
            indices = new List<int>(regionPoints.Count + 1);

            // Each region point is compared exactly with the points of the original contour,
            // leaving out the closing copy; the OBJ vertex at the first match is recorded, and a
            // point with no match adds nothing.
            for (int n = 0; n < regionPoints.Count; n++)
            {
                for (int k = 0; k < originalContour.Length - 1; k++)
                {
                    if (regionPoints[n] == originalContour[k])
                    {
                        indices.Add(vertexIndices[k]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// OBJ numbers start at 1, so a positive value moves down by one ("5" gives 4); a negative
        /// value counts back from the texture count saved at the current group start.
        /// AddNormalIndex below works the same way.
        /// </summary>
        static void AddTextureIndex(ObjectTag verticesPack, string value, List<int> indices)
        {
            int index = int.Parse(value);

            // negative indices are relative
            if (index < 0)
                index = verticesPack.GetTextureIndex() + index;
            else
                index--;

            indices.Add(index);
        }

        static void AddNormalIndex(ObjectTag verticesPack, string value, List<int> indices)
        {
            int index = int.Parse(value);

            // negative indices are relative
            if (index < 0)
                index = verticesPack.GetNormalIndex() + index;
            else
                index--;

            indices.Add(index);
        }

        /// <summary>
        /// With 120 vertices read before the current g line, "-1" gives 120 - 1 = 119, the last
        /// vertex before that line, and "7" gives 6. The repeated flag is only ever set here; the
        /// caller resets it.
        /// </summary>
        static void AddVertexIndex(ObjectTag verticesPack, string value, List<int> indices, ref bool repeated)
        {
            int index = int.Parse(value);

            // negative indices are relative
            if (index < 0)
                index = verticesPack.GetVertexIndex() + index;
            else
                index--;

            if (indices.Contains(index))
                repeated = true;

            indices.Add(index);
        }

        /// <summary>
        /// Placeholder normal indices below zero become 0. Every index used is recorded in the
        /// MeshGroup's sets, whose sizes ImportVertexData receives later; texture indices are
        /// recorded only for textured triangles.
        /// </summary>
        SmoothTriangle CreateTriangle(int v1, int v2, int v3, int n1, int n2, int n3, int t1, int t2, int t3, bool skipTexture, MeshGroup meshGroup)
        {
            if (n1 < 0)
                n1 = 0;
            if (n2 < 0)
                n2 = 0;
            if (n3 < 0)
                n3 = 0;

            meshGroup.VertexIndices.Add(v1);
            meshGroup.VertexIndices.Add(v2);
            meshGroup.VertexIndices.Add(v3);

            meshGroup.NormalIndices.Add(n1);
            meshGroup.NormalIndices.Add(n2);
            meshGroup.NormalIndices.Add(n3);

            SmoothTriangle triangle;

            if (skipTexture)
            {
                triangle = new SmoothTriangle(v1, v2, v3, n1, n2, n3);
            }
            else
            {
                triangle = new RichSmoothTriangle(v1, v2, v3, n1, n2, n3, t1, t2, t3);
                meshGroup.TextureIndices.Add(t1);
                meshGroup.TextureIndices.Add(t2);
                meshGroup.TextureIndices.Add(t3);
            }

            return triangle;
        }

        /// <summary>
        /// A material stream given by the caller is used in place of the file; matPath then only
        /// serves as the base for texture paths. Without a stream, a missing file gives false.
        /// </summary>
        bool ReadMaterialsFile(string matPath)
        {
            if (mtlStream == null)
            {
                if (!System.IO.File.Exists(matPath))
                    return false;

                // Opened read-only and shared for reading; CloseStream closes it later.
                mtlStream = System.IO.File.Open(matPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            }
            ReadMaterialsLocalFile(matPath);
            return true;
        }

        /// <summary>
        /// Reads the materials local file.
        /// </summary>
        /// <param name="matPath">The material path.</param>
        void ReadMaterialsLocalFile(string matPath)
        {
            // Each newmtl line starts a new Material; the previous one is added unless a material
            // with that name already exists, so the first definition of a name wins. The last
            // material is added after the loop.
            Material matItem = null;
            string key;
            string[] sar;
            string name = null;
            string line;
            byte oldAlpha;
            Image bitmap;
            System.IO.TextReader tr = new StreamReader(this.mtlStream);
            while ((line = tr.ReadLine()) != null)
            {
                // Only leading tabs are removed; spaces are dropped by the split.
                line = line.TrimStart('\t');

                sar = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (sar.Length != 0)
                {
                    key = sar[0];

                    switch (key)
                    {
                        case "newmtl":
                            {
                                if (name != null && !materials.Contains(name))
                                    this.materials.Add(matItem);
                                name = sar[1];
                                matItem = new Material(name); // Initializes the new material with the standard colors
                                break;
                            }
                        case "Ns":
                            {
                                // Every Ns line gives the material the fixed shininess 0.25.
                                matItem.Shininess = 0.25f;
                                break;
                            }
                        case "Kd": // DIFFUSE
                            {
                                // An alpha below 255 set by an earlier d line is kept when Kd
                                // replaces the colour; with alpha 255 the new colour is used as
                                // parsed.
                                oldAlpha = 255;
                                if (matItem != null)
                                {
                                    if (matItem.Diffuse.A != 255) // color already contains a transparent color coming from d factor
                                        oldAlpha = matItem.Diffuse.A;
                                }

                                matItem.Diffuse = Utility.FloatArrayToColor(ParseColorValues(sar));

                                if (oldAlpha == 255)
                                    continue;
                                matItem.Diffuse = System.Drawing.Color.FromArgb(oldAlpha, matItem.Diffuse);
                                break;
                            }
                        case "Ks": // SPECULAR
                            {
                                matItem.Specular = Utility.FloatArrayToColor(ParseColorValues(sar));
                                break;
                            }
                        case "Ka": // AMBIENT
                            {
                                matItem.Ambient = Utility.FloatArrayToColor(ParseColorValues(sar));
                                break;
                            }
                        case "d": // this is DISSOLVE attribute
                            {
                                // The cast to byte truncates: d 0.5 gives 127.5, so alpha 127;
                                // only the alpha changes, the colour stays.
                                float alpha = (float)Utility.DoubleParse(sar[1]);
                                matItem.Diffuse = System.Drawing.Color.FromArgb((byte)(alpha * 255), matItem.Diffuse);
                                break;
                            }
                        case "decal":
                        case "map_Kd":  // file path of the texture for diffuse color
                            {
                                // Both keywords set the diffuse texture; a texture that cannot be
                                // found leaves null.
                                matItem.TextureImage = GetMapImage(sar, matPath);
                                break;
                            }
                        case "map_d":  // file path of the texture to set alpha
                            {
                                matItem.AlphaMapImage = GetMapImage(sar, matPath);
                                break;
                            }
                        case "refl":
                        case "map_refl":  // file path of the texture to set the environment
                            {
                                // The environment strength of 0.5 is set only when the image was
                                // loaded.
                                bitmap = GetMapImage(sar, matPath);
                                if (bitmap != null)
                                {
                                    matItem.EnvironmentMappingImage = bitmap;
                                    matItem.Environment = 0.5f;
                                }
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
            }

            if (name != null && !materials.Contains(name))
                materials.Add(matItem);
        }

        /// <summary>
        /// Retrieves a bitmap defined in the string array in the material description (path can be relative)
        /// </summary>
        Image GetMapImage(string[] sar, string matPath)
        {
            // Tokens after the keyword are joined with spaces, so file names that contain spaces
            // survive the split.
            if (sar.Length > 1)
            {
                string finalpath;

                // file name with spaces can be obtained joining the sar elements
                string fileName = sar[1];
                for (int i = 2; i < sar.Length; i++)
                    fileName += " " + sar[i];

                if (textureStreams != null)
                {
                    // For texture streams, the key is the last token without its directories:
                    // "map_Kd tex/wood.png" looks up "wood.png".
                    string[] fileNameSplitted = sar[sar.Length - 1].Split(new string[] { System.IO.Path.DirectorySeparatorChar.ToString(), System.IO.Path.AltDirectorySeparatorChar.ToString() }, StringSplitOptions.RemoveEmptyEntries);
                    if (fileNameSplitted.Length > 0)
                        fileName = fileNameSplitted[fileNameSplitted.Length - 1].Trim();

                    if(textureStreams.ContainsKey(fileName))
                        return new Bitmap(textureStreams[fileName]);
                }

                // Otherwise the name is resolved against the material file's directory, or used as
                // written when that directory is empty.
                string rootPath = System.IO.Path.GetDirectoryName(matPath);
                if (!string.IsNullOrEmpty(rootPath))
                    finalpath = rootPath + System.IO.Path.DirectorySeparatorChar.ToString() + fileName;
                else
                    finalpath = fileName;

                if (System.IO.File.Exists(finalpath))
                    return Utility.LoadBitmapWithoutLockingFile(finalpath);
                else
                {
                    string directory = System.IO.Path.GetDirectoryName(finalpath);
                    string filename = System.IO.Path.GetFileName(finalpath);
                    
                    // Second try on disk: a fixed piece resolved at run time is put between the
                    // directory and the file name.
                    finalpath = directory + StringResolver.Lookup(965895914) + filename;

                    // the files exists, loads the texture
                    if (System.IO.File.Exists(finalpath))
                        return Utility.LoadBitmapWithoutLockingFile(finalpath);
                }
            }

            return null;
        }

        /// <summary>
        /// Three values get alpha 1; with more tokens the fourth value is read as alpha, and fewer
        /// than three values throw.
        /// </summary>
        internal float[] ParseColorValues(string[] sar)
        {
            if (sar.Length == 4)
                return new float[] { (float)Utility.DoubleParse(sar[1]), (float)Utility.DoubleParse(sar[2]), (float)Utility.DoubleParse(sar[3]), 1.0f };
            else
                return new float[] { (float)Utility.DoubleParse(sar[1]), (float)Utility.DoubleParse(sar[2]), (float)Utility.DoubleParse(sar[3]), (float)Utility.DoubleParse(sar[4]) };
        }
        
        #endregion

        #region Nested types

        /// <summary>
        /// Triangles of a group sharing the same material.
        /// </summary>
        private sealed class MeshGroup
        {
            /// <summary>
            /// MaterialName is null or empty for faces without a material, and MergeGroup and
            /// BuildEntities match on it.
            /// </summary>
            public string MaterialName;
            public List<IndexTriangle> Triangles;
            /// <summary>
            /// The sets count the distinct indices the triangles use; their sizes go to
            /// Mesh.ImportVertexData.
            /// </summary>
            public HashSet<int> VertexIndices;
            public HashSet<int> NormalIndices;
            public HashSet<int> TextureIndices;
            /// <summary>
            /// Left at its default, so BuildEntities chooses the nature.
            /// </summary>
            public Mesh.natureType Nature;
            public Color Color;
            /// <summary>
            /// When null, BuildEntities uses the owning ObjectGroup's tag.
            /// </summary>
            public object Tag;

            public MeshGroup(string materialName, int capacity)
            {
                MaterialName = materialName;
                Triangles = new List<IndexTriangle>(capacity);
                VertexIndices = new HashSet<int>();
                NormalIndices = new HashSet<int>();
                TextureIndices = new HashSet<int>();
                // Beige until a material's diffuse colour is copied in.
                Color = System.Drawing.Color.Beige;
            }
        }

        /// <summary>
        /// Group of faces defined in the obj.
        /// </summary>
        private sealed class ObjectGroup
        {
            public entityNatureType EntityNature;
            public Mesh.edgeStyleType EdgeStyle;
            public object Tag;
            public List<Mesh> Meshes;
            public List<MeshGroup> Groups;

            public ObjectGroup()
            {
                Meshes = new List<Mesh>();
                Groups = new List<MeshGroup>();
            }

            /// <summary>
            /// Returns the first MeshGroup with an equal material name; two null names count as
            /// equal.
            /// </summary>
            public MeshGroup FindGroup(string materialName)
            {
                foreach (MeshGroup group in Groups)
                {
                    if (group.MaterialName == materialName)
                        return group;
                }

                return null;
            }

            /// <summary>
            /// Null is ignored. A material already present takes the new triangles and indices, so
            /// faces of one group that use the same material in several places end up in one mesh;
            /// a new material is kept only if it has triangles.
            /// </summary>
            public void MergeGroup(MeshGroup meshGroup)
            {
                if (meshGroup == null)
                    return;

                MeshGroup existing = FindGroup(meshGroup.MaterialName);

                if (existing != null)
                {
                    existing.Triangles.AddRange(meshGroup.Triangles);
                    existing.VertexIndices.UnionWith(meshGroup.VertexIndices);
                    existing.NormalIndices.UnionWith(meshGroup.NormalIndices);
                    existing.TextureIndices.UnionWith(meshGroup.TextureIndices);
                    return;
                }

                if (meshGroup.Triangles.Count > 0)
                    Groups.Add(meshGroup);
            }

            /// <summary>
            /// Builds one Mesh per non-empty MeshGroup, using the shared global lists and the
            /// group's tag to decide which data the mesh gets.
            /// </summary>
            internal IEnumerable<Entity> BuildEntities(Environment environment, List<Point3D> vertices, List<Vector3D> normals, List<PointF> textureCoords, Mesh.edgeStyleType edgeStyle, bool plain)
            {
                List<Entity> entities = new List<Entity>();
                TraversalParams traversalParams = new TraversalParams(null, environment);

                foreach (MeshGroup group in Groups)
                {
                    if (group.Triangles.Count == 0)
                        continue;

                    // Vertex colours are used only when the first vertex of the first triangle
                    // carries a colour and no material is set.
                    bool multicolor = vertices[group.Triangles[0].V1] is PointRGB && string.IsNullOrEmpty(group.MaterialName);

                    Mesh.natureType nature;
                    if (group.Nature == default(Mesh.natureType))
                    {
                        if (multicolor)
                            nature = Mesh.natureType.MulticolorSmooth;
                        else
                            nature = EntityNature == entityNatureType.Polygon ? Mesh.natureType.Smooth : Mesh.natureType.RichSmooth;
                    }
                    else
                    {
                        nature = group.Nature;
                    }

                    ObjectTag tag = (ObjectTag)(group.Tag ?? Tag);
                    // Texture coordinates and normals are passed only when the group's face format
                    // includes them.
                    List<PointF> groupTextureCoords = tag.UsesTextureCoords ? textureCoords : null;
                    List<Vector3D> groupNormals = tag.UsesNormals ? normals : null;

                    // without texture coordinates the mesh can't be rich
                    if (groupTextureCoords == null || groupTextureCoords.Count == 0)
                    {
                        if (nature == Mesh.natureType.RichPlain)
                            nature = Mesh.natureType.Plain;
                        else if (nature == Mesh.natureType.RichSmooth)
                            nature = Mesh.natureType.Smooth;
                    }

                    Mesh mesh = new Mesh(nature);
                    mesh.EdgeStyle = edgeStyle;
                    mesh.TriangleIndices = group.Triangles.ToArray();
                    mesh.MaterialName = group.MaterialName;
                    mesh.ImportVertexData(vertices, groupTextureCoords, groupNormals, group.VertexIndices.Count, group.NormalIndices.Count, group.TextureIndices.Count);

                    // Normals are recomputed when the format has none or when some corner lacked
                    // one.
                    if (!tag.UsesNormals || tag.HasNoNormals)
                        mesh.UpdateNormals();

                    mesh.ComputeEdges();
                    mesh.RegenMode = regenType.CompileOnly;
                    mesh.UpdateBoundingBox(traversalParams);
                    // The OBJ group name is stored on the mesh.
                    mesh.EntityData = tag.Name;

                    if (!plain)
                        mesh.ColorMethod = colorMethodType.byEntity;

                    // A material's colour and name are set only on meshes without vertex colours.
                    if (!multicolor && !string.IsNullOrEmpty(group.MaterialName))
                    {
                        mesh.Color = group.Color;
                        mesh.MaterialName = group.MaterialName;
                    }

                    entities.Add(mesh);
                }

                return entities;
            }
        }

        /// <summary>
        /// Name, face format and index offsets of a group of faces.
        /// </summary>
        private sealed class ObjectTag : ICloneable
        {
            /// <summary>
            /// Name matches the first token after g; FaceFormat stays -1 until the group's first
            /// face.
            /// </summary>
            public readonly string Name;
            public int FaceCount;
            public bool HasNoNormals;
            public bool UsesNormals;
            public bool UsesTextureCoords;
            /// <summary>
            /// The cursor starts at -1; each AdvanceCursor in the second pass selects the next
            /// count entry saved at a g line in the first pass.
            /// </summary>
            private int cursor = -1;
            private List<int> vertexCounts = new List<int>();
            private List<int> textureCounts = new List<int>();
            private List<int> normalCounts = new List<int>();
            public int FaceFormat = -1;

            public ObjectTag(string name)
            {
                Name = name;
            }

            /// <summary>
            /// Copies the count lists into new lists, so the clone's cursor and counts change on
            /// their own.
            /// </summary>
            public ObjectTag(ObjectTag other)
            {
                Name = other.Name;
                FaceCount = other.FaceCount;
                UsesNormals = other.UsesNormals;
                UsesTextureCoords = other.UsesTextureCoords;
                FaceFormat = other.FaceFormat;
                HasNoNormals = other.HasNoNormals;
                cursor = other.cursor;
                vertexCounts = new List<int>(other.vertexCounts);
                textureCounts = new List<int>(other.textureCounts);
                normalCounts = new List<int>(other.normalCounts);
            }

            public object Clone()
            {
                return new ObjectTag(this);
            }

            public void AdvanceCursor()
            {
                cursor++;
            }

            public void AddVertexCount(int count)
            {
                vertexCounts.Add(count);
            }

            /// <summary>
            /// Valid only after AdvanceCursor has moved the cursor onto a saved entry.
            /// </summary>
            public int GetVertexIndex()
            {
                return vertexCounts[cursor];
            }

            public void AddNormalCount(int count)
            {
                normalCounts.Add(count);
            }

            public int GetNormalIndex()
            {
                return normalCounts[cursor];
            }

            public void AddTextureCount(int count)
            {
                textureCounts.Add(count);
            }

            public int GetTextureIndex()
            {
                return textureCounts[cursor];
            }
        }

        #endregion
    }
}
