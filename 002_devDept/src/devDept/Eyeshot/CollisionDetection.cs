/*
 * Detects collisions between 3D entities by overriding the hooks of CollisionDetection2D. Pairs
 * can be tested by oriented bounding boxes, by octrees built on merged face meshes, or by exact
 * triangle overlap. A block reference is expanded member by member. Each member is wrapped in a
 * temporary entity, or in a fresh BlockReference when it is nested, and is tested against the
 * other entity through recursion. The wrapper carries the accumulated placement and a
 * CollisionTupleItem in EntityData that records its parent chain. All calls share the progress
 * counters, the log, the blocks collection and FirstOnly, and IntersectTree relies on
 * subdivisionTree having been set by BuildEntityTree beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Collections;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Collision detection class.
    /// </summary>
    public class CollisionDetection : CollisionDetection2D
    {
        /// <summary>
        /// Collision detection class.
        /// </summary>
        /// <param name="list1">The first collection of entities to test in collision.</param>
        /// <param name="list2">The second collection of entities to test in collision.</param>
        /// <param name="blocksCollection">Collection of blocks required to explode block references in entities collections.</param>
        /// <param name="firstOnly">If true the algorithm returns immediately after the first collision is detected, otherwise it checks all entities' combinations.</param>
        /// <param name="checkMethod">Collision check method.</param>
        /// <param name="maxTrianglesNumForOctreeNode">Limit the number of triangles stored in each octree node.</param>
        public CollisionDetection(IList<Entity> list1, IList<Entity> list2, BlockKeyedCollection blocksCollection, bool firstOnly = true, collisionCheckType checkMethod = collisionCheckType.OB, int maxTrianglesNumForOctreeNode = 0)
            : base(list1, list2, blocksCollection, firstOnly, checkMethod, maxTrianglesNumForOctreeNode) { }

        /// <summary>
        /// Collision detection class.
        /// </summary>
        /// <param name="list">A collection of entities to test in collision among themselves.</param>
        /// <param name="blocksCollection">Collection of blocks required to explode block references in entities collections.</param>
        /// <param name="firstOnly">If true the algorithm returns immediately after the first collision is detected, otherwise it checks all entities' combinations.</param>
        /// <param name="collisionCheckMethod">Collision check method.</param>
        /// <param name="maxTrianglesNumForOctreeNode">Limit the number of triangles stored in each octree node.</param>
        public CollisionDetection(IList<Entity> list, BlockKeyedCollection blocksCollection, bool firstOnly = true, collisionCheckType collisionCheckMethod = collisionCheckType.OB, int maxTrianglesNumForOctreeNode = 0)
            : this(list, null, blocksCollection, firstOnly, collisionCheckMethod, maxTrianglesNumForOctreeNode) { }

        #region Properties

        /// <summary>
        /// Gets or sets the text of the detection step that involves Subdivision Trees.
        /// </summary>
        public static string octreeCollisionText { get; set; } = "Octree collision check";

        #endregion

        /// <summary>
        /// Only entities implementing IFace can host a tree, and their faces are merged into a
        /// single mesh. Any other type is logged and yields null, which the callers read as having
        /// no tree.
        /// </summary>
        protected override Entity GetEntityForSubdivisionTree(Entity entity)
        {
            if (!(entity is IFace))
            {
                log.AppendLine("Subdivision Tree calculation on an entity of type " + entity.GetType().ToString() + " can't be computed.");
                return null;
            }
            else
            {
                return CollisionChecker.MergeFaceMeshes(entity);
            }
        }

        /// <summary>
        /// Builds an Octree.
        /// </summary>
        protected override void BuildEntityTree(Entity entity, int limitTriangles, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // A null result leaves entity.subdivisionTree as it was, so a later IntersectTree on
            // this entity returns false.
            Entity ent = GetEntityForSubdivisionTree(entity);
            if (ent == null) return;
            // A limit of zero or less picks the Octree constructor that takes no triangle limit.
            if (limitTriangles > 0)
                entity.subdivisionTree = new Octree((Mesh)ent, limitTriangles);
            else
                entity.subdivisionTree = new Octree((Mesh)ent);
            // The root is given copies of the entity's box corners rather than the entity's own
            // point objects, before the subdivision runs.
            entity.subdivisionTree.Root.SetBoundingBox((Point3D)entity.boxMin.Clone(), (Point3D)entity.boxMax.Clone());
            entity.subdivisionTree.DoWork(worker, doWorkEventArgs);
        }

        protected override bool IntersectTree(Entity ent1, Entity ent2, ref List<CollisionResult> collisionResults, out List<Entity> intersectionData, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            intersectionData = null;
            // Every call counts one progress step, recursive calls included, and progressMax is
            // passed by ref so the threshold can be raised when the count reaches it.
            currentProgress++;
            CollisionChecker.RaiseProgressThreshold(currentProgress, ref progressMax);
            // Cancellation returns false, so a cancelled run reads as no collision for this pair.
            if (!UpdateProgressAndCheckCancelled(currentProgress, progressMax, CollisionDetection.octreeCollisionText, worker, doWorkEventArgs))
                return false;
            bool result = false;
            //if not tue have to check for blocks
            if (!(ent1 is BlockReference || ent2 is BlockReference))
            {
                //both first entity and second entity are explicit

                Octree octree1 = (Octree)ent1.subdivisionTree;
                Octree octree2 = (Octree)ent2.subdivisionTree;
                // In this branch both entities need a tree; if either has none, the pair is
                // treated as not colliding.
                if (octree1 == null || octree2 == null) return false;

                // The root bounds come back as Point2D; width and depth come from their 2D
                // difference, and height comes from the difference of the corners cast to Point3D.
                Point2D minBox1, minBox2, maxBox1, maxBox2;
                octree1.Root.GetBoudingBox(out minBox1, out maxBox1);
                octree2.Root.GetBoudingBox(out minBox2, out maxBox2);

                // The box is anchored at the minimum corner with the extents as sizes, so min
                // (0,0,0) and max (2,1,3) give a 2×1×3 box. It is then moved by the entity's
                // accumulated box transformation, or by the identity when the entity has no box or
                // the box has no transformation.
                Geometry.OrientedBoundingBox obb1 = new Geometry.OrientedBoundingBox((Point3D)minBox1, (maxBox1 - minBox1).X, (maxBox1 - minBox1).Y, ((Point3D)maxBox1 - (Point3D)minBox1).Z);
                (obb1).AccumulateTransformation(ent1.OrientedBounding == null ? new Geometry.Identity() : ent1.OrientedBounding.AccumulatedTransformation ?? new Geometry.Identity());
                var obb2 = new Geometry.OrientedBoundingBox((Point3D)minBox2, (maxBox2 - minBox2).X, (maxBox2 - minBox2).Y, ((Point3D)maxBox2 - (Point3D)minBox2).Z);
                obb2.AccumulateTransformation(ent2.OrientedBounding == null ? new Geometry.Identity() : ent2.OrientedBounding.AccumulatedTransformation ?? new Geometry.Identity());

                // The work item pairs each placed box with its tree root, and the checker walks
                // both trees from there.
                if (CollisionChecker.HasOctreeCollision(new QuadTreeWorkItem(obb1, (QuadEntityDataNode)octree1.Root, obb2, (QuadEntityDataNode)octree2.Root, currentProgress, CoincidenceAsCollision, this, worker, doWorkEventArgs)))
                {
                    // An entity carrying a CollisionTupleItem was built from a block member by an
                    // outer call, which records the pair itself through FillCollidedTuple.
                    var info1 = ent1.EntityData is CollisionDetection2D.CollisionTupleItem;
                    var info2 = ent2.EntityData is CollisionDetection2D.CollisionTupleItem;
                    // Only a pair of plain entities is recorded here, with CollisionItems set to
                    // intersectionData, which this branch leaves null.
                    if (!info1 && !info2)
                    {
                        var tupleItem1 = new CollisionDetection2D.CollisionTupleItem { Entity = ent1, Transformation = null, ParentName = string.Empty };
                        var tupleItem2 = new CollisionDetection2D.CollisionTupleItem { Entity = ent2, Transformation = null, ParentName = string.Empty };
                        var tupleCollisionResult = new CollisionDetection2D.CollisionResult { CollidedEntities = new Tuple<CollisionDetection2D.CollisionTupleItem, CollisionDetection2D.CollisionTupleItem>(tupleItem1, tupleItem2), CollisionItems = intersectionData };
                        collisionResults.Add(tupleCollisionResult);
                    }
                    return true;
                }
                return false;
            }
            else
            {
                // Receives the output of the recursive calls on nested references; it is not used
                // afterwards.
                List<Entity> ilist;

                //at least one of the two entities is a blockreference
                if (ent1 is BlockReference)
                {
                    //ent1 is a blockreference
                    BlockReference br = (BlockReference)ent1;
                    // A nested reference built below arrives with its accumulated placement
                    // already set. A top-level one has its full transformation computed from the
                    // blocks collection.
                    Geometry.Transformation tr = br.AccumulatedParentsTransform ?? br.GetFullTransformation(blocks);
                    // The members are looked up by block name, and each one is handled in turn.
                    EntityList list1Entities = blocks[br.BlockName].Entities;
                    for (int i = 0; i < list1Entities.Count; i++)
                    {
                        var info = ent1.EntityData is CollisionDetection2D.CollisionTupleItem;
                        // The parent chain is copied in reverse because the Stack constructor
                        // pushes items in enumeration order, and a stack enumerates top first. The
                        // reverse keeps the copy's top equal to the original's.
                        var parents = info ? new Stack<BlockReference>(((CollisionDetection2D.CollisionTupleItem)ent1.EntityData).Parents.Reverse()) : new Stack<BlockReference>();
                        // The referencing entity is pushed last. For reference A containing B
                        // containing a mesh M, M's Parents pop B and then A.
                        parents.Push(info ? (BlockReference)((CollisionDetection2D.CollisionTupleItem)ent1.EntityData).Entity : br);
                        var tupleItem1 = new CollisionDetection2D.CollisionTupleItem { Entity = list1Entities[i], Transformation = tr, ParentName = br.BlockName, Parents = parents };
                        if (list1Entities[i] is BlockReference)
                        {
                            // A new reference is built from the member's transformation and block
                            // name, so the block's stored member is not altered by the
                            // accumulation below.
                            BlockReference nestedBref = new BlockReference((Geometry.Transformation)((BlockReference)list1Entities[i]).Transformation, ((BlockReference)list1Entities[i]).BlockName);
                            // The outer placement tr is composed with the nested reference's own
                            // transformation, giving its placement relative to the outermost
                            // reference.
                            nestedBref.AccumulateTransformation(tr * nestedBref.GetFullTransformation(blocks));
                            nestedBref.EntityData = tupleItem1;
                            // The nested reference stays first so the next call expands it in
                            // turn, and the pairs it finds are recorded at that deeper level.
                            if (IntersectTree(nestedBref, ent2, ref collisionResults, out ilist, worker, doWorkEventArgs))
                            {
                                result = true;
                                // With FirstOnly the first hit ends the whole scan; otherwise
                                // every member is tested and the result stays true once any hit is
                                // seen.
                                if (FirstOnly)
                                    return true;
                            }
                        }
                        else
                        {
                            //Check if a subdivision tree is available for List1[i]
                            if (this.CheckMethod == collisionCheckType.OBWithSubdivisionTree || this.CheckMethod == collisionCheckType.SubdivisionTree)
                            {
                                // In the tree modes, a member without a tree is skipped and the
                                // scan goes on with the next member.
                                if (list1Entities[i].subdivisionTree == null)
                                    continue;
                            }

                            // A Ghost is enough to carry the tree and the box. A real clone is
                            // made only when non-uniform scaling forces the geometry itself to be
                            // transformed.
                            Entity tempEnt1 = new Ghost((string)null);
                            Octree octree1 = (Octree)list1Entities[i].subdivisionTree;
                            Geometry.Transformation placeTr = tr;
                            //cannot use the subdivision tree on the scaled entity
                            if (tr.IsScaled && !tr.IsScaleFactorUniform())
                            {
                                // A box can only be moved rigidly, so with non-uniform scaling the
                                // member is cloned and transformed. A mesh then gets a new octree
                                // on the placed geometry, and placeTr becomes identity because no
                                // further placement is needed.
                                tempEnt1 = (Entity)list1Entities[i].Clone();
                                tempEnt1.TransformBy(tr);
                                if (tempEnt1 is Mesh)
                                {
                                    ((Mesh)tempEnt1).BuildOctree(0);
                                    octree1 = ((Mesh)tempEnt1).Octree;
                                    placeTr = new Geometry.Identity();
                                }
                                else
                                    log.AppendLine("Can't compute OB on non-mesh entity using subdivision tree. Consider using a full accurate octree.");
                            }

                            Point2D minBox1, maxBox1;

                            // Without a tree, one is built on the member itself and placed by tr.
                            if (octree1 == null)
                            {
                                // Reached in the OB and Accurate modes, where members without a
                                // tree are not skipped. The tree is built on the member's merged
                                // face mesh.
                                octree1 = new Octree((Mesh)GetEntityForSubdivisionTree(list1Entities[i]));
                                placeTr = tr;
                            }

                            octree1.Root.GetBoudingBox(out minBox1, out maxBox1);
                            // The Ghost, or the clone, now holds the tree that the next call
                            // reads.
                            tempEnt1.subdivisionTree = octree1;
                            // The box is built from the tree's bounds and then moved by
                            // placeTr, which is tr unless the tree was rebuilt on the placed mesh.
                            tempEnt1.OrientedBounding = new Geometry.OrientedBoundingBox((Point3D)minBox1, (maxBox1 - minBox1).X, (maxBox1 - minBox1).Y, ((Point3D)maxBox1 - (Point3D)minBox1).Z);
                            tempEnt1.OrientedBounding.AccumulateTransformation(placeTr);

                            // The tuple item marks tempEnt1 as a block member, so the inner call
                            // does not add the pair itself.
                            tempEnt1.EntityData = tupleItem1;
                            // The arguments are swapped so that, if ent2 is also a reference, the
                            // next call expands it against this member. When both are plain, the
                            // tree test runs.
                            if (IntersectTree(ent2, tempEnt1, ref collisionResults, out intersectionData, worker, doWorkEventArgs))
                            {
                                result = true;
                                // The member pair and any intersection data are passed to
                                // FillCollidedTuple, which records them with the member's parent
                                // information.
                                FillCollidedTuple(ent2, tempEnt1, collisionResults, intersectionData);
                                if (FirstOnly)
                                    return true;
                            }
                        }
                    }
                    // True when at least one member collided. An empty block yields false.
                    return result;
                }
                else
                {
                    //switch the entities to have ent1 as a block reference
                    return IntersectTree(ent2, ent1, ref collisionResults, out ilist, worker, doWorkEventArgs);
                }
            }
        }

        /// <summary>
        /// Checks the specified two entities in collision using their OBB.
        /// </summary>
        protected override bool IntersectOB(Entity ent1, Entity ent2, ref List<CollisionResult> collisionResult, out List<Entity> intersectionData, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            intersectionData = null;
            // Counts one progress step and checks for cancellation in the same way as
            // IntersectTree, but reports the box-check text.
            currentProgress++;
            CollisionChecker.RaiseProgressThreshold(currentProgress, ref progressMax);
            if (!UpdateProgressAndCheckCancelled(currentProgress, progressMax, CollisionDetection2D.obbCollisionText, worker, doWorkEventArgs))
                return false;
            bool result = false;
            // Without overlap the pair goes on only when CoincidenceAsCollision is set and the
            // boxes touch; the empty branch falls through to the checks below.
            if (!Geometry.OrientedBoundingBox.DoOverlap((Geometry.OrientedBoundingBox)ent1.OrientedBounding, (Geometry.OrientedBoundingBox)ent2.OrientedBounding))
            {
                if (CoincidenceAsCollision && Geometry.OrientedBoundingBox.DoOverlapOrTouch((Geometry.OrientedBoundingBox)ent1.OrientedBounding, (Geometry.OrientedBoundingBox)ent2.OrientedBounding))
                {
                }
                else
                    return false;
            }
            if (!(ent1 is BlockReference || ent2 is BlockReference))
            {
                //both first entity and second entity are explicit
                bool info1 = ent1.EntityData == null || !(ent1.EntityData is CollisionDetection2D.CollisionTupleItem);
                // Here info1 and info2 are true for plain entities, the opposite sense of the
                // flags in IntersectTree.
                bool info2 = ent2.EntityData == null || !(ent2.EntityData is CollisionDetection2D.CollisionTupleItem);
                // In this mode the box overlap only filters pairs, and the tree test decides the
                // result and records it.
                if (CheckMethod == collisionCheckType.OBWithSubdivisionTree)
                {
                    return IntersectTree(ent1, ent2, ref collisionResult, out intersectionData, worker, doWorkEventArgs);
                }
                // In the plain box mode an overlap of the boxes is itself the collision.
                result = true;
                if (CheckMethod == collisionCheckType.Accurate)
                {
                    // Bars and joints are tested through the first mesh of their conversion, and
                    // other entities through a clone, so the originals are never transformed.
                    Entity clonedEnt1 = ((ent1 is Bar || ent1 is Joint) ? ent1.ConvertToMesh(null, false, false, false)[0] : ent1.Clone() as Entity);
                    Entity clonedEnt2 = ((ent2 is Bar || ent2 is Joint) ? ent2.ConvertToMesh(null, false, false, false)[0] : ent2.Clone() as Entity);
                    CollisionChecker.SetMonochromatic(ref clonedEnt1, ref clonedEnt2, false);
                    //if rotation present
                    if (!info1)
                        clonedEnt1.TransformBy(ent1.OrientedBounding.AccumulatedTransformation);
                    // Block-member wrappers have their geometry in block coordinates, so each
                    // clone is moved by its box's accumulated transformation. Plain entities are
                    // used as they are.
                    if (!info2)
                        clonedEnt2.TransformBy(ent2.OrientedBounding.AccumulatedTransformation);
                    // The exact triangle test can turn a box overlap into no collision and
                    // supplies the intersection entities.
                    result = AccurateIntersection(clonedEnt1, clonedEnt2, CoincidenceAsCollision, out intersectionData);
                }
                // As in the tree test, only plain pairs are recorded here; block members are
                // recorded by the caller.
                if (result && info1 && info2)
                {
                    var tupleItem1 = new CollisionDetection2D.CollisionTupleItem { Entity = ent1, Transformation = null, ParentName = string.Empty };
                    var tupleItem2 = new CollisionDetection2D.CollisionTupleItem { Entity = ent2, Transformation = null, ParentName = string.Empty };
                    var tupleCollisionResult = new CollisionDetection2D.CollisionResult { CollidedEntities = new Tuple<CollisionDetection2D.CollisionTupleItem, CollisionDetection2D.CollisionTupleItem>(tupleItem1, tupleItem2), CollisionItems = intersectionData };
                    collisionResult.Add(tupleCollisionResult);
                }
                return result;
            }
            else
            {
                List<Entity> ilist;

                //at least one of the two entities is a blockreference
                if (ent1 is BlockReference)
                {
                    //ent1 is a blockreference
                    BlockReference br = (BlockReference)ent1;
                    Geometry.Transformation tr = br.AccumulatedParentsTransform ?? br.GetFullTransformation(blocks);
                    EntityList list1Entities = blocks[br.BlockName].Entities;
                    for (int i = 0; i < list1Entities.Count; i++)
                    {
                        var info = ent1.EntityData is CollisionDetection2D.CollisionTupleItem;
                        var parents = info ? new Stack<BlockReference>(((CollisionDetection2D.CollisionTupleItem)ent1.EntityData).Parents.Reverse()) : new Stack<BlockReference>();
                        parents.Push(info ? (BlockReference)((CollisionDetection2D.CollisionTupleItem)ent1.EntityData).Entity : br);
                        var tupleItem1 = new CollisionDetection2D.CollisionTupleItem { Entity = list1Entities[i], Transformation = tr, ParentName = br.BlockName, Parents = parents };

                        if (list1Entities[i] is BlockReference)
                        {
                            BlockReference nestedBref = new BlockReference((Geometry.Transformation)((BlockReference)list1Entities[i]).Transformation, ((BlockReference)list1Entities[i]).BlockName);
                            nestedBref.AccumulateTransformation(tr * nestedBref.GetFullTransformation(blocks));
                            // The wrapper starts from a copy of the member's box, which is then
                            // placed by one of the two paths below.
                            nestedBref.OrientedBounding = (OrientedBoundingBox)list1Entities[i].OrientedBounding.Clone();
                            // When tr scales, the reference itself is transformed by tr, and its
                            // box is recomputed with no extra transform only if the box asks for
                            // it. Otherwise the box is updated directly with tr.
                            if (tr.IsScaled)
                            {
                                nestedBref.TransformBy(tr);
                                if (nestedBref.OrientedBounding.ShouldComputeBox)
                                    nestedBref.UpdateOrientedBoundingBox(new TraversalParams((Geometry.Transformation)null, blocks));
                            }
                            else
                            {
                                nestedBref.UpdateOrientedBoundingBox(new TraversalParams(tr, blocks), true);
                            }

                            nestedBref.EntityData = tupleItem1;
                            // The recursion keeps the nested reference first so it is expanded in
                            // turn, and FirstOnly ends the scan on a hit.
                            if (IntersectOB(nestedBref, ent2, ref collisionResult, out ilist, worker, doWorkEventArgs))
                            {
                                result = true;
                                if (FirstOnly)
                                    return true;
                            }
                        }
                        else
                        {
                            // Real geometry is needed for the Accurate triangle test and for
                            // non-uniform scaling. In every other case the Ghost only carries the
                            // box and the tree.
                            Entity tempEnt1 = new Ghost((string)null);
                            if (CheckMethod == collisionCheckType.Accurate || !tr.IsScaleFactorUniform())
                                tempEnt1 = (Entity)list1Entities[i].Clone();
                            tempEnt1.OrientedBounding = (OrientedBoundingBox)list1Entities[i].OrientedBounding.Clone();
                            // The member's tree is shared rather than rebuilt, because the box
                            // path places it by transformation.
                            tempEnt1.subdivisionTree = list1Entities[i].subdivisionTree;
                            // Under non-uniform scaling the geometry is transformed first. A mesh
                            // then recomputes its box from the transformed vertices with no extra
                            // transform, while other types apply tr to the box.
                            if (tr.IsScaled && !tr.IsScaleFactorUniform())
                            {
                                tempEnt1.TransformBy(tr);
                                if (tempEnt1.OrientedBounding.ShouldComputeBox)
                                {
                                    if (tempEnt1 is Mesh)
                                    {
                                        tempEnt1.UpdateOrientedBoundingBox(new TraversalParams((Geometry.Transformation)null, blocks));
                                    }
                                    else
                                        tempEnt1.UpdateOrientedBoundingBox(new TraversalParams(tr, blocks), true);
                                }
                            }
                            else
                            {
                                // With uniform or no scaling, moving the member's box by tr is
                                // enough.
                                tempEnt1.UpdateOrientedBoundingBox(new TraversalParams(tr, blocks), true);
                            }
                            tempEnt1.EntityData = tupleItem1;
                            // The swapped order lets ent2 be expanded next if it is a block
                            // reference, mirroring IntersectTree.
                            if (IntersectOB(ent2, tempEnt1, ref collisionResult, out intersectionData, worker, doWorkEventArgs))
                            {
                                result = true;
                                FillCollidedTuple(ent2, tempEnt1, collisionResult, intersectionData);
                                if (FirstOnly)
                                    return true;
                            }
                        }
                    }
                    return result;
                }
                else
                {
                    //switch the entities to have ent1 as a block reference
                    return IntersectOB(ent2, ent1, ref collisionResult, out ilist, worker, doWorkEventArgs);
                }
            }
        }

        /// <summary>
        /// Actual triangle-triangle intersection algorithm.
        /// </summary>
        protected override bool AccurateIntersection(Entity ent1, Entity ent2, bool coincidencesAsCollision, out List<Entity> intersectionData)
        {
            // The local named log holds the checker's message text, which is why the field is
            // reached as this.log on the next line.
            bool b = CollisionChecker.CheckAccurateIntersection(ent1, ent2, CoincidenceAsCollision, out intersectionData, out var log);
            this.log.AppendLine(log);
            return b;
        }

        /// <summary>
        /// Actual triangle-triangle intersection algorithm.
        /// </summary>
        protected override bool ComputeAccurateVolume(Entity ent1, devDept.Geometry.Transformation t1, Entity ent2, devDept.Geometry.Transformation t2, ref List<Entity> intersectionData)
        {
            bool result = false;
            // A null or Identity transformation counts as none, so that clone is not transformed.
            var tr1present = !((t1 == null) || (t1 is devDept.Geometry.Identity));
            Mesh m1, m2;
            // Bars and joints are converted to their first mesh, and other entities are cloned, so
            // transforming never touches the inputs.
            Entity clonedEnt1 = ((ent1 is Bar || ent1 is Joint) ? ent1.ConvertToMesh(null, false, false, false)[0] : ent1.Clone() as Entity);
            Entity clonedEnt2 = ((ent2 is Bar || ent2 is Joint) ? ent2.ConvertToMesh(null, false, false, false)[0] : ent2.Clone() as Entity);
            CollisionChecker.SetMonochromatic(ref clonedEnt1, ref clonedEnt2, true);

            var tr2present = !((t2 == null) || (t2 is devDept.Geometry.Identity));
            if (tr1present)
                clonedEnt1.TransformBy(t1);

            if (tr2present)
                clonedEnt2.TransformBy(t2);


            // Only a mesh first entity is tested, so any other type leaves result false. The
            // second clone is cast to Mesh.
            m1 = clonedEnt1 as Mesh;
            if (m1 != null)
            {
                Mesh m2clone = (Mesh)clonedEnt2;
                List<devDept.Geometry.Point3D> intPoints = new List<devDept.Geometry.Point3D>();
                bool tempRes;
                // When either mesh is closed, the whole-mesh overlap check is used; otherwise
                // triangles are compared directly through vertex and triangle arrays.
                if (m1.IsClosed || m2clone.IsClosed)
                    tempRes = devDept.Geometry.UtilityEx.CheckMeshOverlap(m1, m2clone, true, out intPoints);
                else
                    tempRes = devDept.Geometry.UtilityEx.CheckTriangleOverlap(m1.Vertices, m2clone.Vertices, m1.Triangles, m2clone.Triangles, true, ref intPoints);
                // Each contact point becomes a Point entity of size 4f, and intersectionData is
                // replaced only when there are points.
                if (intPoints.Count > 0)
                {
                    intersectionData = new List<Entity>(intPoints.Count);
                    for (int count = 0; count < intPoints.Count; count++)
                    {
                        Entity ptEnt = new Point(intPoints[count], 4f);
                        intersectionData.Add(ptEnt);
                    }
                }
                result = tempRes;
            }
            // A reported overlap is kept only when intersectionData holds entries.
            if (result)
                result = intersectionData.Count > 0;

            return result;
        }

        /// <summary>
        /// Actual octree intersection algorithm.
        /// </summary>
        protected override bool ComputeSubdivisionTreeVolume(Entity ent1, devDept.Geometry.Transformation t1, Entity ent2, devDept.Geometry.Transformation t2, ref List<Entity> intersectionData)
        {
            intersectionData = null;
            // This computation is allowed only in the two tree modes, and any other check method
            // throws.
            if (_checkMethod != collisionCheckType.OBWithSubdivisionTree && _checkMethod != collisionCheckType.SubdivisionTree) throw new EyeshotException("Can't use Subdivision Tree computation on current collision check method.");
            Mesh m1;
            Mesh m2;

            Octree oct1 = (Octree)ent1.subdivisionTree;
            Octree oct2 = (Octree)ent2.subdivisionTree;

            // Both entities need a tree, since the meshes are taken from the trees' Entity.
            if (oct1 == null || oct2 == null) return false;
            m1 = (Mesh)oct1.Entity;
            m2 = (Mesh)oct2.Entity;
            if (!((t1 == null) || (t1 is devDept.Geometry.Identity)))
            {
                // The tree's mesh is cloned before transforming, so the transformation applies to
                // the copy and not to the mesh held by the tree.
                m1 = (Mesh)m1.Clone();
                m1.TransformBy(t1);
            }
            if (!((t2 == null) || (t2 is devDept.Geometry.Identity)))
            {
                m2 = (Mesh)m2.Clone();
                m2.TransformBy(t2);
            }

            List<devDept.Geometry.Point3D> intPoints = new List<devDept.Geometry.Point3D>();
            bool result2;
            // The overlap test is chosen by closedness in the same way as in
            // ComputeAccurateVolume.
            if (m1.IsClosed || m2.IsClosed)
                result2 = devDept.Geometry.UtilityEx.CheckMeshOverlap(m1, m2, true, out intPoints);
            else
                result2 = devDept.Geometry.UtilityEx.CheckTriangleOverlap(m1.Vertices, m2.Vertices, m1.Triangles, m2.Triangles, true, ref intPoints);
            if (intPoints.Count > 0)
            {
                intersectionData = new List<Entity>(intPoints.Count);
                for (int count = 0; count < intPoints.Count; count++)
                {
                    Entity ptEnt = new Point(intPoints[count], 4f);
                    intersectionData.Add(ptEnt);
                }

            }
            // Unlike ComputeAccurateVolume, the overlap flag is returned as is, even when no
            // contact points were produced.
            return result2;
        }
    }
}
