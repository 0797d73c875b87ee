/*
 * Builds per-colour render batches in two passes over already flattened entity lists. The Count
 * helpers only add up vertex, triangle and normal totals in each batch (ItemId, NumTriangleElems,
 * NumNormalElems). The Dispatch and Append helpers then fill the batch lists, setting list
 * capacity from those totals on the first append and offsetting indices by the running EndRow and
 * NormalIndex. The Traverse methods produce the flat entity lists. They walk BlockReference
 * nesting recursively, keep a stack of enclosing references for visibility checks, and turn each
 * block's entities into transformed working copies through ExpandBlockReference or
 * ExpandBlockEdges.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Attribute = devDept.Eyeshot.Entities.Attribute;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace
    {
        /// <summary>
        /// Counting pass for a text attribute: it adds the text's size to the batch for
        /// tmpReferenceColor and creates that batch the first time the colour is met. Nothing is
        /// appended here; AddAttributeText later fills the batch this method sized.
        /// </summary>
        private void AddTextGeometry(Color tmpReferenceColor, Dictionary<Color, BatchBase> linesPathDictionary, Dictionary<Color, BatchBase> trianglesPathDictionary, Attribute attribute)
        {
            // SHX styles are converted to polylines and counted into the line dictionary; any
            // other style is tessellated and counted into the triangle dictionary.
            if (TextStyles[((Text)attribute).StyleName].IsSHX()) // SHX font
            {
                var paths = ((Text) attribute).ConvertToLinearPaths(0, this);
                
                // When the colour already has a batch, the paths' vertices are added to its ItemId
                // so that several texts sharing a colour share one LineBatch.
                if (linesPathDictionary.TryGetValue(tmpReferenceColor, out var pathDeviceHandler))
                {
                    foreach (var path in paths)
                    {
                        CountLinePathVertices(path, (LineBatch)pathDeviceHandler);
                    }
                }
                else
                {
                    var newPath = new LineBatch();
                    foreach (var path in paths)
                    {
                        CountLinePathVertices(path, newPath);
                    }
                    linesPathDictionary.Add(tmpReferenceColor, newPath);
                }

                // Returns so that SHX text is never also counted as a mesh.
                return;
            }
            
            // ConvertToMesh may return several meshes, and each one is counted separately into the
            // same colour batch.
            var meshes = ((Text) attribute).ConvertToMesh(this, true);

            // For example, two meshes of 8 and 12 vertices raise ItemId by 20 in total, whether
            // the batch already existed or was just created.
            if (trianglesPathDictionary.TryGetValue(tmpReferenceColor, out var pathIndicesTriangles))
            {
                foreach (var mesh in meshes)
                {
                    CountMeshBatch((MeshBatch)pathIndicesTriangles, mesh);
                }
            }
            else
            {
                pathIndicesTriangles = new MeshBatch();
                foreach (var m in meshes)
                {
                    CountMeshBatch((MeshBatch)pathIndicesTriangles, m);
                }
                trianglesPathDictionary.Add(tmpReferenceColor, pathIndicesTriangles);
            }
        }

        /// <summary>
        /// Append pass: it routes one entity into the batch of its kind. Every dictionary is
        /// indexed directly, so a batch for referenceColor must already exist in the dictionary the
        /// entity goes to; a missing key throws KeyNotFoundException.
        /// </summary>
        private void DispatchEntityToBatches(Entity ent, Color referenceColor, Dictionary<Color, BatchBase> linesPaths, Dictionary<Color, BatchBase> trianglesAndNormalsPaths, Dictionary<Color, BatchBase> trianglesFlatPaths, Dictionary<Color, BatchBase> trianglesTextPaths, Dictionary<Color, BatchBase> pointsPaths)
        {
            if (ent is LinearPath)
            {
                // A polyline becomes independent segments, two endpoints each, in the line batch.
                AppendPolylineSegments(ent, (LineBatch)linesPaths[referenceColor]);
            }
            else if (ent is Attribute attribute)
            {
                // Attribute is tested before Mesh, so attribute text goes through the SHX/mesh
                // split instead of the mesh branches.
                AddAttributeText(attribute, referenceColor, linesPaths, trianglesTextPaths);
            }
            else
            {
                var mesh = ent as Mesh;
                if (mesh != null)
                {
                    // TextMesh and FlatMesh keep separate batches and carry no normals, while any
                    // other Mesh goes to the smooth batch together with its normals.
                    if (mesh is EntityList.TextMesh)
                    {
                        AppendMeshTriangles((MeshBatch)trianglesTextPaths[referenceColor], mesh);
                    }
                    else if (mesh is EntityList.FlatMesh)
                    {
                        AppendMeshTriangles((MeshBatch)trianglesFlatPaths[referenceColor], mesh);
                    }
                    else
                    {
                        // Reached for a plain Mesh, including meshes built by CopyEntitiesForBlock
                        // with null Normals.
                        AppendSmoothMesh((MeshBatch)trianglesAndNormalsPaths[referenceColor], mesh);
                    }
                }
                else
                {
                    // Entities of any other type are dropped silently.
                    if (ent is FastPointCloud fastPointCloud)
                        AppendPointCloud((LineBatch)pointsPaths[referenceColor], fastPointCloud);
                }
            }
        }

        /// <summary>
        /// Edge pass: polylines, edge point clouds and mesh edges all end up as coordinates in the
        /// single LineBatch for referenceColor.
        /// </summary>
        private void DispatchEdgeEntity(Entity entity, Color referenceColor, Dictionary<Color, BatchBase> edgesPath)
        {
            if (entity is LinearPath linearPathh)
            {
                AppendPolylineSegments(linearPathh, (LineBatch)edgesPath[referenceColor]);
                return;
            }

            // This test comes after the LinearPath check, so edge point clouds are only reached
            // when the entity is not a polyline.
            if (entity is EntityList.EdgeFastPointCloud)
            {
                var e = (EntityList.EdgeFastPointCloud)entity;
                AppendPointCloud((LineBatch)edgesPath[referenceColor], (FastPointCloud)e); 
                return;
            }

            var mesh = entity as Mesh;

            if (mesh != null)
            {
                // A mesh without an Edges array adds nothing, so faces with no edge data draw no
                // outline.
                if (mesh.Edges != null)
                    AppendMeshEdges((LineBatch)edgesPath[referenceColor], mesh);
            }
        }

        /// <summary>
        /// Append-pass twin of AddTextGeometry: it converts the text again with the same arguments,
        /// so the output matches what was counted earlier.
        /// </summary>
        private void AddAttributeText(Attribute attribute, Color tmpReferenceColor, Dictionary<Color, BatchBase> linesPathDictionary, Dictionary<Color, BatchBase> trianglesPathDictionary)
        {
            if (TextStyles[((Text)attribute).StyleName].IsSHX()) // SHX font
            { 
                foreach (var path in ((Text) attribute).ConvertToLinearPaths(0, this))
                {
                    AppendPolylineSegments(path, (LineBatch)linesPathDictionary[tmpReferenceColor]);
                }
            }
            else
            {
                // Each tessellated glyph mesh is wrapped in a TextMesh that shares the same
                // Vertices and Triangles arrays by reference, and is then appended without
                // normals.
                foreach (var mesh in ((Text) attribute).ConvertToMesh(this, true))
                {
                    var txtMesh = new EntityList.TextMesh();
                    txtMesh.Vertices = mesh.Vertices;
                    txtMesh.Triangles = mesh.Triangles;

                    AppendMeshTriangles((MeshBatch)trianglesPathDictionary[tmpReferenceColor], (Mesh)txtMesh);
                }
            }
        }

        /// <summary>
        /// Adds the entity's vertex count to ItemId. AppendPolylineSegments later uses that total,
        /// times 3, as the initial float capacity.
        /// </summary>
        private static void CountLinePathVertices(Entity entity, LineBatch leVao)
        {
            var countVertices = entity.Vertices.Length;
            leVao.ItemId += countVertices;
        }

        /// <summary>
        /// For example, a PointArray of 12 floats counts as 4 points.
        /// </summary>
        private static void CountPointCloudPoints(LineBatch vao, FastPointCloud mesh)
        {
            // each point is 3 elements long (x, y, z), so divide by 3.
            var countVertices = mesh.PointArray.Length / 3;
            vao.ItemId += countVertices;
        }

        /// <summary>
        /// FastMesh keeps flat arrays, so points are floats divided by 3 and triangles are indices
        /// divided by 3. For example, 24 floats and 36 indices give 8 vertices and 12 triangles.
        /// </summary>
        private static void CountFastMeshBatch(MeshBatch fastVao, FastMesh mesh)
        {
            // each point is 3 elements long (x, y, z), so divide by 3.
            var countVertices = mesh.PointArray.Length / 3;
            // An empty mesh adds neither triangles nor vertices, which matches the Append methods
            // that skip empty meshes.
            if (countVertices == 0)
                return;
            fastVao.NumTriangleElems += mesh.TriangleArray.Length / 3;
            fastVao.ItemId += countVertices;
        }

        /// <summary>
        /// Counterpart of AppendMeshTriangles: it adds the triangle and vertex totals used for
        /// capacity before anything is appended.
        /// </summary>
        private static void CountMeshBatch(MeshBatch fastVao, Mesh mesh)
        {
            var countVertices = mesh.Vertices.Length;
            if (countVertices == 0)
                return;
            fastVao.NumTriangleElems += mesh.Triangles.Length;
            fastVao.ItemId += countVertices;
        }

        /// <summary>
        /// Counterpart of AppendSmoothMesh: it also adds up normals so that the Normals list can be
        /// presized.
        /// </summary>
        private static void CountMeshWithNormals(MeshBatch fastVao, Mesh mesh)
        {
            var countVertices = mesh.Vertices.Length;
            if (countVertices == 0)
                return;
            fastVao.NumTriangleElems += mesh.Triangles.Length;
            var normalCount = mesh.Normals.Length;
            fastVao.NumNormalElems += normalCount;
            fastVao.ItemId += countVertices;
        }

        /// <summary>
        /// Append mesh to a Vao for Mesh rendering.
        /// </summary>
        private static void AppendMeshTriangles(MeshBatch fastVao, Mesh mesh)
        {
            // Empty meshes are skipped before touching the batch, so EndRow stays unchanged.
            var countVertices = mesh.Vertices.Length;
            if (countVertices == 0)
                return;

            // Capacity is set only while a list is still empty, so it is taken from the totals of
            // the counting pass on the first append and never shrinks a list that is already in
            // use.
            if (fastVao.Vertices.Count == 0)
                fastVao.Vertices.Capacity = (int)fastVao.ItemId;
            if (fastVao.Triangles.Count == 0)
                fastVao.Triangles.Capacity = (int)fastVao.NumTriangleElems;

            // Triangle indices are local to the mesh, so EndRow, the number of vertices already in
            // the batch, shifts them. For example, with EndRow 100, triangle (0,1,2) becomes
            // (100,101,102).
            foreach (var triangle in mesh.Triangles)
            {
                fastVao.Triangles.Add(new IndexTriangle(
                    fastVao.EndRow + triangle.V1,
                    fastVao.EndRow + triangle.V2,
                    fastVao.EndRow + triangle.V3
                    ));
            }

            // Vertices must be added and EndRow raised after the triangles, otherwise the
            // triangles of this mesh would be shifted by its own vertex count.
            fastVao.Vertices.AddRange(mesh.Vertices);
            fastVao.EndRow += countVertices;
        }

        /// <summary>
        /// Like AppendMeshTriangles, but each triangle also carries normal indices offset by
        /// NormalIndex, the number of normals already in the batch.
        /// </summary>
        private static void AppendSmoothMesh(MeshBatch fastVao, Mesh mesh)
        {
            var countVertices = mesh.Vertices.Length;
            if (countVertices == 0)
                return;

            if (fastVao.Vertices.Count == 0)
                fastVao.Vertices.Capacity = (int)fastVao.ItemId;
            if (fastVao.Triangles.Count == 0)
                fastVao.Triangles.Capacity = (int)fastVao.NumTriangleElems;
            if (fastVao.Normals.Count == 0)
                fastVao.Normals.Capacity = (int)fastVao.NumNormalElems;

            // The type of the first triangle decides for the whole mesh, and every triangle is
            // then cast to SmoothTriangle, so the mesh must be uniform.
            if (mesh.Triangles.Length != 0 && mesh.Triangles[0] is SmoothTriangle)
            {
                foreach (var triangle in mesh.Triangles)
                {
                    var smoothTriangle = (SmoothTriangle)triangle;
                    var tr1 = new SmoothTriangle(
                        fastVao.EndRow + smoothTriangle.V1,
                        fastVao.EndRow + smoothTriangle.V2,
                        fastVao.EndRow + smoothTriangle.V3,
                        fastVao.NormalIndex + smoothTriangle.N1,
                        fastVao.NormalIndex + smoothTriangle.N2,
                        fastVao.NormalIndex + smoothTriangle.N3
                        );
                    fastVao.Triangles.Add(tr1);
                }
            }
            else
            {
                // Plain triangles use their vertex indices as normal indices, one normal per
                // vertex. For example, with NormalIndex 50, vertex 3 uses normal 53.
                foreach (var triangle in mesh.Triangles)
                {
                    var tr2 = new SmoothTriangle(
                        fastVao.EndRow + triangle.V1,
                        fastVao.EndRow + triangle.V2,
                        fastVao.EndRow + triangle.V3,
                        fastVao.NormalIndex + triangle.V1,
                        fastVao.NormalIndex + triangle.V2,
                        fastVao.NormalIndex + triangle.V3
                        );
                    fastVao.Triangles.Add(tr2);
                }
            }
           
            // Normals and vertices are appended, and their counters raised, only after all
            // triangles were built from the old offsets.
            var normalCount = mesh.Normals.Length;
            fastVao.Normals.AddRange(mesh.Normals);
            fastVao.NormalIndex += normalCount;

            fastVao.Vertices.AddRange(mesh.Vertices);
            fastVao.EndRow += countVertices;
        }

        /// <summary>
        /// Appends each edge as a separate pair of endpoints, six floats in all, taken from the
        /// mesh's _vertices by the edge's indices.
        /// </summary>
        private static void AppendMeshEdges(LineBatch fastVao, Mesh mesh)
        {
            // The capacity is ItemId times 3 floats, set only on the first append into this batch.
            if (fastVao.Values.Count == 0)
                fastVao.Values.Capacity = (int)fastVao.ItemId * 3;

            // For example, edge (2,5) appends the coordinates of vertex 2 and then those of vertex
            // 5, each narrowed to float.
            foreach (var edge in mesh.Edges)
            {
                var v1 = mesh._vertices[edge.V1];
                var v2 = mesh._vertices[edge.V2];

                fastVao.Values.AddRange(new[] {
                    (float)v1.X, (float)v1.Y, (float)v1.Z,
                    (float)v2.X, (float)v2.Y, (float)v2.Z,
                });
            }
        }

        /// <summary>
        /// PointArray is already flat x,y,z floats, so it is copied in as is, with no offset or
        /// capacity step.
        /// </summary>
        private static void AppendPointCloud(LineBatch fastVao, FastPointCloud mesh)
        {
            fastVao.Values.AddRange(mesh.PointArray);
        }

        /// <summary>
        /// A polyline of n vertices becomes n-1 separate segments. For example, 4 vertices give 3
        /// segments, which is 18 floats. With 0 or 1 vertex nothing is appended.
        /// </summary>
        private static void AppendPolylineSegments(Entity entity, LineBatch fastVao)
        {
            // Capacity is set from ItemId times 3 only while Values is empty.
            if (fastVao.Values.Count == 0)
                fastVao.Values.Capacity = (int)fastVao.ItemId * 3;

            var countVertices = entity.Vertices.Length;
            // Each segment repeats its shared endpoint, so consecutive segments can be drawn as
            // independent line pairs.
            for (var i = 0; i < countVertices - 1; i++)
            {
                var v1 = entity.Vertices[i];
                var v2 = entity.Vertices[i + 1];

                fastVao.Values.AddRange(new[] { 
                    (float)v1.X, (float)v1.Y, (float)v1.Z,
                    (float)v2.X, (float)v2.Y, (float)v2.Z,
                });
            }
        }

        /// <summary>
        /// Flattens entityColl into entities, expanding every BlockReference recursively. blkRef
        /// holds the chain of enclosing references, so GetVisibility can judge nested entities.
        /// </summary>
        private void TraverseEntities(IList<Entity> entityColl, IList<Entity> entities, bool includeBlocks, bool meshMode, operatingType operatingMode, Stack<BlockReference> blkRef, BlockReference parentBlock)
        {
            // The push here and the pop at the end must stay paired so that the stack matches the
            // recursion depth when the call returns.
            if (parentBlock != null)
                blkRef.Push(parentBlock);

            foreach (var entity in entityColl)
            {
                if (entity is BlockReference blk)
                {
                    TraverseEntities(ExpandBlockReference(blk, Layers, new TraversalParams(blk, this.Blocks, this.Document), includeBlocks, operatingMode == operatingType.Boxes, meshMode, blkRef, entity.EntityData as BlockReference), entities, includeBlocks, meshMode, operatingMode, blkRef, entity.EntityData as BlockReference);
                }
                else if (Layers.GetItemFast(entity.LayerName).Visible && entity.GetVisibility(blkRef))
                {
                    // In Edges mode, face entities are skipped unless meshMode is set.
                    if (operatingMode != operatingType.Edges || !(entity is IFace) || meshMode)
                    {
                        // In meshMode only attributes, curves and text meshes are kept. Otherwise
                        // every visible entity that passed the check above is added.
                        if (!meshMode || entity is Attribute || entity is ICurve || entity is EntityList.TextMesh)
                            entities.Add(entity);
                    }
                }
            }

            // The pop uses the same null test as the push, so a root call with no parent leaves
            // the stack untouched.
            if (parentBlock != null)
                blkRef.Pop();
        }

        /// <summary>
        /// Edge variant of TraverseEntities: it expands blocks through ExpandBlockEdges, passing
        /// the override colour down, and collects every visible entity without any type filter.
        /// </summary>
        private void TraverseEntitiesByColor(IList<Entity> entityColl, IList<Entity> entities, bool overrideColor, Color blockRefColor, Stack<BlockReference> blkRef, BlockReference parentBlockReference)
        {
            // blkRef may be null here, in which case no stack is kept and GetVisibility receives
            // null.
            if (blkRef != null && parentBlockReference != null)
                blkRef.Push(parentBlockReference);

            foreach (var entity in entityColl)
            {
                if (entity is BlockReference blockReference)
                {
                    TraverseEntitiesByColor(ExpandBlockEdges(blockReference, Layers, new TraversalParams(blockReference, Blocks, Document), overrideColor, blockRefColor, blkRef, entity.EntityData as BlockReference), entities, overrideColor, blockRefColor, blkRef, entity.EntityData as BlockReference);
                }
                else if (Layers.GetItemFast(entity.LayerName).Visible && entity.GetVisibility(blkRef))
                    entities.Add(entity);
            }

            if (blkRef != null && parentBlockReference != null)
                blkRef.Pop();
        }

        /// <summary>
        /// Turns one block reference into an array of transformed working copies of its block's
        /// visible entities. Nested block references are cloned whole, so the caller's recursion
        /// expands them.
        /// </summary>
        private Entity[] ExpandBlockReference(BlockReference ownerRef, LayerKeyedCollection layers, TraversalParams travParams, bool includeBlocks, bool includeAll, bool meshMode, Stack<BlockReference> blkRef, BlockReference parentBlockReference)
        {
            var matrix = travParams.Transformation;

            // The translation, scale and reversal flags are computed once per reference and passed
            // to every TransformEntityInto call.
            bool isT = matrix.IsTranslation;
            bool isS = matrix.IsScaled;
            bool isR = matrix.IsReversed();

            // The name is looked up in travParams.Blocks first. If it is not there, a non-empty
            // ParentBlocks of workspaceInternal is used, and failing that Blocks is indexed
            // anyway.
            var block = travParams.Blocks.Contains(ownerRef.BlockName) ?
                travParams.Blocks[ownerRef.BlockName] :
                travParams.workspaceInternal?.ParentBlocks != null && travParams.workspaceInternal.ParentBlocks.Count > 0 ?
                travParams.workspaceInternal.ParentBlocks[ownerRef.BlockName] :
                travParams.Blocks[ownerRef.BlockName];

            // The list is presized to the block's entity count, although a single entity can
            // produce several copies and others can produce none.
            var newEntities = new List<Entity>(block.Entities.Count);

            foreach (var entity in block.Entities)
            {
                Entity[] shallowCopy = null;

                // Hidden layers, invisible entities and ParentBlockReference entries are dropped
                // before any copying.
                if (Layers.GetItemFast(entity.LayerName).Visible && entity.GetVisibility(blkRef) && !(entity is ParentBlockReference))
                {
                    Entity[] workingCopies;

                    // A nested reference is cloned as a single entity; it gets no shallow copy, so
                    // TransformEntityInto receives null as its source.
                    if (entity is BlockReference)
                    {
                        workingCopies = new[] { (Entity)entity.Clone() };
                    }
                    else
                    {
                        // One entity can yield several shallow copies, and CopyEntitiesForBlock
                        // turns each one into a separate working copy at the same index.
                        shallowCopy = entity.GetShallowCopy(this, meshMode, includeBlocks, includeAll);

                        CopyEntitiesForBlock(shallowCopy, entity, isR, includeBlocks, out workingCopies);
                    }

                    for (var i = 0; i < workingCopies.Length; i++)
                    {
                        // Null slots come from CopyEntitiesForBlock, which leaves empty meshes and
                        // unhandled types unset.
                        if (workingCopies[i] != null)
                        {
                            if (blkRef != null)
                            {
                                // Attribute definitions take their data from the owner reference.
                                // Definitions whose tag the reference does not hold are dropped.
                                if (workingCopies[i] is Attribute att)
                                {
                                    var tag = att.Tag;

                                    if (!ownerRef.Attributes.ContainsKey(tag))
                                        continue;

                                    // The tag is replaced by the text of the owner's attribute,
                                    // along with alignment, width, visibility and colour settings.
                                    att.Tag = ownerRef.Attributes[tag].ToString();
                                    att.Alignment = ownerRef.Attributes[tag].Alignment;
                                    // The plane is cloned so the copy does not share the owner's
                                    // Plane instance.
                                    att.Plane = (Plane)ownerRef.Attributes[tag].Plane.Clone();
                                    att.WidthFactor = ownerRef.Attributes[tag].WidthFactor;
                                    att.Visible = !ownerRef.Attributes[tag].Invisible;
                                    att.ColorMethod = ownerRef.Attributes[tag].ColorMethod;
                                    att.Color = ownerRef.Attributes[tag].Color;
                                }
                            }

                            // EntityData links the copy back to the block's own entity, which the
                            // traversal reads as the parent reference for nested blocks.
                            workingCopies[i].EntityData = entity;

                            // If the enclosing reference is not visible, the copy is built but not
                            // returned.
                            if (parentBlockReference == null || parentBlockReference.GetVisibility(blkRef))
                            {
                                Entity.PropagateAttributes(ownerRef, workingCopies[i], false);

                                // A copy stays visible only while the owner reference's layer is
                                // also visible.
                                if (layers != null)
                                    workingCopies[i].Visible &= layers.GetItemFast(ownerRef.LayerName).Visible;

                                // The shallow copy at the same index is passed as the transform
                                // source, or null for a cloned nested reference.
                                TransformEntityInto(shallowCopy != null ? shallowCopy[i] : null, workingCopies[i], matrix, includeBlocks, isT, isS, isR);

                                newEntities.Add(workingCopies[i]);
                            }
                        }
                    }
                }
            }

            return newEntities.ToArray();
        }

        /// <summary>
        /// Builds one working copy per shallow copy. Meshes are rebuilt with plain Point3D
        /// vertices, and the other supported types are cloned. Slots left null are skipped by
        /// ExpandBlockReference.
        /// </summary>
        private void CopyEntitiesForBlock(Entity[] shallowCopy, Entity entity, bool isR, bool includeBlocks, out Entity[] workingCopies)
        {
            workingCopies = new Entity[shallowCopy.Length];
            for (var i = 0; i < shallowCopy.Length; i++)
            {
                Entity built = null;

                var t = shallowCopy[i];

                var fastMeshCopy = t as FastMesh;
                // A FastMesh without a PointArray is skipped and its slot stays null.
                if (fastMeshCopy != null && fastMeshCopy.PointArray == null)
                    continue;

                // Point clouds are exempt from the empty test. A null Vertices array compares as
                // not equal to 0, so it is not skipped here.
                if (!(t is FastPointCloud) && t.Vertices?.Length == 0)
                    continue;

                if (t is Mesh)
                {
                    var m = (Mesh)t;

                    var vertices = new Point3D[m.Vertices.Length];

                    Vector3D[] normals = null;

                    // With includeBlocks, per-vertex normals are split out of PointNormalUv
                    // vertices. For example, a vertex (1,2,3) with normal (0,0,1) yields point
                    // (1,2,3) and vector (0,0,1).
                    if (m.Vertices.Length != 0 && m.Vertices[0] is PointNormalUv && includeBlocks)
                    {
                        normals = new Vector3D[m.Vertices.Length];
                        for (var j = 0; j < m.Vertices.Length; j++)
                        {
                            PointNormalUv normalUv = (PointNormalUv)m.Vertices[j];
                            vertices[j] = new Point3D(normalUv.X, normalUv.Y, normalUv.Z);
                            normals[j] = new Vector3D(normalUv.Nx, normalUv.Ny, normalUv.Nz);
                        }
                    }
                    else
                    {
                        for (var j = 0; j < m.Vertices.Length; j++)
                        {
                            var p = m.Vertices[j];
                            vertices[j] = new Point3D(p.X, p.Y, p.Z);
                        }
                    }

                    // If the mesh has its own Normals array, cloned copies of it replace any
                    // normals taken from the vertices. Text meshes never receive normals here.
                    if (!(m is EntityList.TextMesh) && m.Normals != null && includeBlocks)
                    {
                        normals = new Vector3D[m.Normals.Length];
                        for (var j = 0; j < m.Normals.Length; ++j)
                            normals[j] = (Vector3D)m.Normals[j].Clone();
                    }

                    IndexTriangle[] triangl;

                    // When the matrix reverses orientation, the triangles are cloned so the copy
                    // owns its own array; otherwise the source array is shared by reference.
                    if (isR)
                    {
                        triangl = new IndexTriangle[m.Triangles.Length];
                        for (var jj = 0; jj < m.Triangles.Length; ++jj)
                        {
                            triangl[jj] = (IndexTriangle)m.Triangles[jj].Clone();
                        }
                    }
                    else
                    {
                        triangl = m.Triangles;
                    }

                    // The subtype is kept, because DispatchEntityToBatches routes TextMesh,
                    // FlatMesh and Mesh to different batches.
                    if (m is EntityList.TextMesh)
                        built = new EntityList.TextMesh();
                    else if (m is EntityList.FlatMesh)
                        built = new EntityList.FlatMesh();
                    else
                        built = new Mesh();

                    built.EntityData = entity;

                    built.Vertices = vertices;
                    ((Mesh)built).Triangles = triangl;
                    ((Mesh)built).Normals = normals;
                    built.CopyAttributesFast(m);
                }
                else
                {
                    // Types other than those listed leave built null, so their slot stays empty.
                    if (t is FastMesh fastMesh)
                    {
                        built = (FastMesh)fastMesh.Clone();
                    }
                    else if (t is LinearPath)
                    {
                        built = (LinearPath)t.Clone();
                    }
                    else if (t is FastPointCloud)
                    {
                        built = (FastPointCloud)t.Clone();
                    }
                    else if (t is Attribute)
                    {
                        built = (Attribute)t.Clone();
                    }
                }

                // The slot index matches the shallow-copy index, which ExpandBlockReference relies
                // on when pairing the two arrays for transformation.
                workingCopies[i] = built;
            }
        }

        /// <summary>
        /// Edge counterpart of ExpandBlockReference. It copies edge geometry from
        /// GetShallowCopyEdges and can force the owner's colour onto each copy.
        /// </summary>
        private Entity[] ExpandBlockEdges(BlockReference ownerRef, LayerKeyedCollection layers, TraversalParams travParams, bool overrideColor, Color blockRefColor, Stack<BlockReference> blkRef, BlockReference parentBlockReference)
        {
            var matrix = travParams.Transformation;

            var isT = matrix.IsTranslation;
            // Scale and reversal are fixed to false here, so only the translation flag varies, and
            // includeBlocks is passed as false to TransformEntityInto.
            var isS = false;
            var isR = false;

            var block = travParams.Blocks.Contains(ownerRef.BlockName) ?
                travParams.Blocks[ownerRef.BlockName] :
                travParams.workspaceInternal?.ParentBlocks != null && travParams.workspaceInternal.ParentBlocks.Count > 0 ?
                travParams.workspaceInternal.ParentBlocks[ownerRef.BlockName] :
                travParams.Blocks[ownerRef.BlockName];

            var newEntities = new List<Entity>(block.Entities.Count);

            foreach (var entity in block.Entities)
            {
                Entity[] shallowCopy = null;

                if (Layers.GetItemFast(entity.LayerName).Visible && entity.GetVisibility(blkRef) && !(entity is ParentBlockReference))
                {
                    Entity[] workingCopies;

                    if (entity is BlockReference)
                    {
                        workingCopies = new[] { (Entity)entity.Clone() };
                    }
                    else
                    {
                        // GetShallowCopyEdges gives the edge form of the entity: meshes with
                        // Edges, polylines or edge point clouds.
                        shallowCopy = entity.GetShallowCopyEdges();

                        workingCopies = new Entity[shallowCopy.Length];

                        for (var i = 0; i < shallowCopy.Length; i++)
                        {
                            Entity built = null;

                            var t = shallowCopy[i];
                            if (t is EntityList.EdgeFastPointCloud)
                            {
                                built = (EntityList.EdgeFastPointCloud)t.Clone();
                            }
                            else if (t is Mesh)
                            {
                                built = new Mesh();
                                built.Vertices = new Point3D[t.Vertices.Length];
                                for (var j = 0; j < t.Vertices.Length; j++)
                                {
                                    var p = t.Vertices[j];
                                    // Vertex coordinates are cloned, while the Edges index array
                                    // just below is shared by reference with the shallow copy.
                                    built.Vertices[j] = (Point3D)((Point2D)p).Clone();
                                }

                                // A null Edges array is kept as null, which DispatchEdgeEntity
                                // then skips.
                                if (((Mesh)t).Edges != null)
                                    ((Mesh)built).Edges = ((Mesh)t).Edges;
                                built.CopyAttributesFast(t);
                            }
                            else if (t is LinearPath)
                            {
                                built = (LinearPath)t.Clone();
                            }

                            // The override colour is set before PropagateAttributes runs.
                            if (overrideColor)
                                built.Color = blockRefColor;

                            workingCopies[i] = built;
                        }
                    }

                    for (var i = 0; i < workingCopies.Length; ++i)
                    {
                        workingCopies[i].EntityData = entity;

                        if (parentBlockReference == null || parentBlockReference.GetVisibility(blkRef))
                        {
                            Entity.PropagateAttributes(ownerRef, workingCopies[i], false);

                            if (layers != null)
                                workingCopies[i].Visible &= layers.GetItemFast(ownerRef.LayerName).Visible;

                            // Nested references have no shallow copy, so their source argument is
                            // null.
                            TransformEntityInto(shallowCopy != null ? shallowCopy[i] : null, workingCopies[i], matrix, false, isT, isS, isR);

                            newEntities.Add(workingCopies[i]);
                        }
                    }
                }
            }

            return newEntities.ToArray();
        }
    }
}
