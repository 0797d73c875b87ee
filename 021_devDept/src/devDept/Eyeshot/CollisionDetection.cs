using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Linq;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Given two entity lists, compute their intersections.
    /// </summary>
    public class CollisionDetection : CollisionDetection2D
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CollisionDetection"/> class.
        /// </summary>
        /// <param name="list1">First list of entities.</param>
        /// <param name="list2">Second list of entities.</param>
        /// <param name="blocksCollection">Collection of blocks present in the Model.Blocks collection. Is used for lists of entities that refers to block entities.</param>
        /// <param name="firstOnly">If false return all pairs of entities collisions.</param>
        /// <param name="checkMethod">The collision check method.</param>
        /// <param name="maxTrianglesNumForOctreeNode">Maximum number of triangles per octree node. If zero the value is the standard limit.</param>
        public CollisionDetection(IList<Entity> list1, IList<Entity> list2, BlockKeyedCollection blocksCollection, bool firstOnly = true, collisionCheckType checkMethod = collisionCheckType.OB, int maxTrianglesNumForOctreeNode = 0)
            : base(list1, list2, blocksCollection, firstOnly, checkMethod, maxTrianglesNumForOctreeNode)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollisionDetection"/> class.
        /// </summary>
        /// <param name="list">List of entities.</param>
        /// <param name="blocksCollection">Collection of blocks present in the Model.Blocks collection. Is used for lists of entities that refers to block entities.</param>
        /// <param name="firstOnly">If false return all pairs of entities collisions.</param>
        /// <param name="collisionCheckMethod">The collision check method.</param>
        /// <param name="maxTrianglesNumForOctreeNode">Maximum number of triangles per octree node. If zero the value is the standard limit.</param>
        public CollisionDetection(IList<Entity> list, BlockKeyedCollection blocksCollection, bool firstOnly = true, collisionCheckType collisionCheckMethod = collisionCheckType.OB, int maxTrianglesNumForOctreeNode = 0)
            : this(list, null, blocksCollection, firstOnly, collisionCheckMethod, maxTrianglesNumForOctreeNode)
        {
        }

        #endregion

        #region Properties

        // text for octree collision checking
        private static string _octreeCollisionText = "Octree collision";

        /// <summary>
        /// Gets/sets the progress text shown during octree collision checking.
        /// </summary>
        public static string octreeCollisionText { get => _octreeCollisionText; set => _octreeCollisionText = value; }

        #endregion

        #region Methods
		
        /// <summary>
        /// Builds mesh for passed entity, suitable for subdivision tree usage.
        /// </summary>
        /// <param name="entity">Entity to process.</param>
        /// <returns>Mesh for passed entity.</returns>
        protected override Entity GetEntityForSubdivisionTree(Entity entity)
        {
            // Only IFace entities get a mesh. Any other entity is logged and yields null, so no
            // tree is built for it.
            if (entity is IFace)
                return CollisionChecker.MergeFaceMeshes(entity);

            _log.AppendLine("Cannot build subdivision tree for " + entity.GetType().ToString() + " entity");
            return null;
        }

		/// <summary>
		/// Builds subdivision tree for passed entity mesh.
		/// </summary>
		/// <param name="entity">Entity for which mesh will be computed if it hasn't done before.</param>
		/// <param name="limitTriangles">Maximum number of triangles per subdivision tree node. If zero, uses standard limit.</param>
		/// <param name="worker">The worker used for progress updating during subdivision tree building.</param>
		/// <param name="doWorkEventArgs">Event args used for checking if cancel pending.</param>
		protected override void BuildEntityTree(Entity entity, int limitTriangles, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // With no mesh the entity keeps no octree, and IntersectTree later treats it as not
            // colliding.
            Entity mesh = GetEntityForSubdivisionTree(entity);

            if (mesh == null)
                return;

            // Zero or a negative limit leaves the per-node triangle limit to the Octree default.
            if (limitTriangles > 0)
                entity.EntityTree = new Octree((Mesh)mesh, limitTriangles);
            else
                entity.EntityTree = new Octree((Mesh)mesh);

            // The root box is set from copies of the entity's extents, so the tree does not hold
            // the entity's own points. IntersectTree reads this box back to build the oriented
            // box.
            entity.EntityTree.Root.SetBoundingBox((Point3D)entity.BoxMin.Clone(), (Point3D)entity.BoxMax.Clone());

			// The tree is worked with the same worker and event args, so progress and cancellation
			// apply while it is built.
			entity.EntityTree.DoWork(worker, doWorkEventArgs);
		}

		/// <summary>
		/// Performs the collision analysis between two subdivision trees using their octrees.
		/// </summary>
		/// <param name="ent1">First entity</param>
		/// <param name="ent2">Second entity</param>
		/// <param name="collisionResults">Set of results for each pair of entities found that collides.</param>
		/// <param name="worker">The worker used for progress updating during collisions detection.</param>
		/// <param name="doWorkEventArgs">Event args used for checking if cancel pending.</param>
		/// <param name="intersectionData">Null if does not collide, volume of intersection if collides.</param>
		/// <returns>True if the entities intersect, their bounding volumes instead extracted from passed entities.</returns>
		/// <remarks>Both entities requires to have their subdivision tree built previously.</remarks>
		/// <remarks>Entities can be BlockReference instances.</remarks>
		protected override bool IntersectTree(Entity ent1, Entity ent2, ref List<CollisionResult> collisionResults, out List<Entity> intersectionData, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // The out value is set first because it must be assigned on every return, including
            // the early cancel return.
            intersectionData = null;

            // we update progress earlier because we return from the method in several cases below
            currentProgress++;
            // Progress counts one step per call, recursive calls for block children included, and
            // is taken before any early return.
            CollisionChecker.RaiseProgressThreshold(currentProgress, ref lastSentProgressPercentage);
            // A false result stops this check and reports no collision.
            if (!UpdateProgressAndCheckCancelled(currentProgress, lastSentProgressPercentage, octreeCollisionText, worker, doWorkEventArgs, false))
                return false;

            // the first entity is not a block reference. We test the intersection with the second entity.
            if (!(ent1 is BlockReference) && !(ent2 is BlockReference))
            {
                // get the entity octree for the first entity
                Octree entity1Octree = (Octree)ent1.EntityTree;
                // get the entity octree for the second entity
                Octree entity2Octree = (Octree)ent2.EntityTree;

                // An entity without an octree, such as one whose mesh could not be built, counts
                // as not colliding.
                if (entity1Octree == null || entity2Octree == null)
                    return false;

                // compute the axis aligned bounding boxes for the first entity
                entity1Octree.Root.GetBoudingBox(out Point2D min1, out Point2D max1);

                // build a oriented bounding box with the last bounding box information
                OrientedBoundingBox aabb1 = new OrientedBoundingBox((Point3D)min1, (max1 - min1).X, (max1 - min1).Y, ((Point3D)max1 - (Point3D)min1).Z);
                // get the first entity transform
                Transformation tr1;
                // Without an oriented box or an accumulated transform the octree box is used in
                // the entity's own coordinates. Block-child ghosts carry their block transform
                // here (see the ghost box below).
                if (ent1.OrientedBounding == null)
                {
                    tr1 = new Identity();
                }
                else
                {
                    tr1 = ent1.OrientedBounding.AccumulatedTransformation ?? new Identity();
                }
                // multiply the transforms
                aabb1.AccumulateTransformation(tr1);
                // compute the axis aligned bounding boxes for the second entity
                entity2Octree.Root.GetBoudingBox(out Point2D min2, out Point2D max2);

                // build a oriented bounding box with the last bounding box information
                OrientedBoundingBox aabb2 = new OrientedBoundingBox((Point3D)min2, (max2 - min2).X, (max2 - min2).Y, ((Point3D)max2 - (Point3D)min2).Z);
                // get the second entity transform
                Transformation tr2;
                if (ent2.OrientedBounding == null)
                {
                    tr2 = new Identity();
                }
                else
                {
                    tr2 = ent2.OrientedBounding.AccumulatedTransformation ?? new Identity();
                }
                // multiply the transforms
                aabb2.AccumulateTransformation(tr2);

                // analize the octree intersection between the two entities
                if (CollisionChecker.HasOctreeCollision(new QuadTreeWorkItem(aabb1, (QuadEntityDataNode)entity1Octree.Root, aabb2, (QuadEntityDataNode)entity2Octree.Root, currentProgress, CoincidenceAsCollision, this, worker, doWorkEventArgs)))
                {
                    // Tupled entities are block children carrying a CollisionTupleItem. For them
                    // this method only returns true, and the caller records the pair.
                    bool tupled1 = ent1.EntityData != null && ent1.EntityData is CollisionDetection2D.CollisionTupleItem;
                    bool tupled2 = ent2.EntityData != null && ent2.EntityData is CollisionDetection2D.CollisionTupleItem;

                    // get the volumne of the intersection between the two meshes
                    if (GetCollisionVolumes)
                    {
                        List<Point3D> meshIntersectResult = new List<Point3D>();

                        devDept.Geometry.UtilityEx.CheckMeshOverlap((Mesh)entity1Octree.OriginalMesh, (Mesh)entity2Octree.OriginalMesh, CoincidenceAsCollision, out meshIntersectResult);

                        // Points are gathered only when GetCollisionVolumes is set. A collision
                        // with no overlap points leaves intersectionData null.
                        if (meshIntersectResult.Count > 0)
                        {
                            intersectionData = new List<Entity>(meshIntersectResult.Count);

                            for (int i = 0; i < meshIntersectResult.Count; i++)
                            {
                                // One Point entity is made per overlap point, so the counts of
                                // intersectionData and meshIntersectResult match.
                                Entity point = new devDept.Eyeshot.Entities.Point(meshIntersectResult[i], 4.0f);
                                intersectionData.Add(point);
                            }
                        }

                    }

                    // only add the pair if it not contains blocks
                    if (!tupled1 && !tupled2)
                    {
						// Top-level pairs carry a null transformation and an empty parent name,
						// which marks them as not inside a block.
						CollisionTupleItem item1 = new CollisionTupleItem { Entity = ent1, Transformation = null, ParentName = string.Empty };
						CollisionTupleItem item2 = new CollisionTupleItem { Entity = ent2, Transformation = null, ParentName = string.Empty };
						// add the pair of entities and the collision volume to the result
						var resultItem = new CollisionResult { CollidedEntities = new Tuple<CollisionTupleItem, CollisionTupleItem>(item1, item2), CollisionItems = intersectionData };
						collisionResults.Add(resultItem);
					}

                    // True even when the pair was not added here because it is tupled.
                    return true;
                }
                return false;
            }
            else
            {
                // the first entity is a block reference
                if (ent1 is BlockReference)
                {
                    // Accumulates over all block children, so that with FirstOnly false every
                    // child is tested.
                    bool intersects = false;

                    BlockReference br1 = (BlockReference)ent1;

                    // if the transformation is null we compute it here
                    Transformation transform = br1.AccumulatedParentsTransform ?? br1.GetFullTransformation(blocks);

                    // get the entity list of the first entity			
                    EntityList entityList = blocks[br1.BlockName].Entities;

                    // evaluate the block entities against entity2
                    for (int i = 0; i < entityList.Count; i++)
                    {
                        // get the current entity
                        Entity current = entityList[i];

                        // tuple initialize stuff
                        bool is_tupled = br1.EntityData != null && br1.EntityData is CollisionDetection2D.CollisionTupleItem;

                        // The stack is rebuilt in its original order. The Stack constructor pushes
                        // in enumeration order, which undoes the reverse. Parents enumerating [B,
                        // A] gives [A, B], then a stack enumerating [B, A]; pushing C then gives
                        // [C, B, A].
                        Stack<BlockReference> parents = is_tupled ? new Stack<BlockReference>(((IEnumerable<BlockReference>)((CollisionDetection2D.CollisionTupleItem)br1.EntityData).Parents).Reverse()) : new Stack<BlockReference>();
                        // For a tupled reference, the original reference stored in the tuple is
                        // pushed rather than the synthetic copy made by the caller.
                        parents.Push(is_tupled ? (BlockReference)((CollisionDetection2D.CollisionTupleItem)br1.EntityData).Entity : br1);

                        CollisionTupleItem item = new CollisionTupleItem { Entity = current, Transformation = transform, ParentName = br1.BlockName, Parents = parents };

                        if (current is BlockReference)
                        {
                            // A new reference carries the combined transform, parent applied after
                            // the child's own, so the block definition's child stays unchanged.
                            BlockReference newBlockRef = new BlockReference(((BlockReference)current).Transformation, ((BlockReference)current).BlockName);
                            newBlockRef.SetTransformation(transform * newBlockRef.GetFullTransformation(blocks));

                            // The tuple data makes the recursive call see this reference as tupled
                            // and keep extending the parent chain.
                            newBlockRef.EntityData = item;

                            // analize the subdivision tree intersection
                            if (IntersectTree(newBlockRef, ent2, ref collisionResults, out List<Entity> entityListToSkip, worker, doWorkEventArgs))
                            {
                                intersects = true;

                                if (FirstOnly)
                                    return true;
                            }                            
                        }
                        else
                        {
                            // Under the subdivision-tree methods, a child without a tree is
                            // skipped and the test goes on with the next child.
                            if (CheckMethod == collisionCheckType.OBWithSubdivisionTree || CheckMethod == collisionCheckType.SubdivisionTree)
                            {
                                if (current.EntityTree == null)
                                    continue;
                            }

                            // A ghost stands in for the child, so the entity inside the block
                            // definition is never modified.
                            Entity ghost = new Ghost((string)null);

                            Octree entityTree = current.EntityTree as Octree;

							// scale the Octree bounding box if the accumalated transform was scaled in some axis
							if (transform.IsScaled && !transform.IsScaleFactorUniform())
							{
								// A non-uniform scale cannot be carried by a box transform, so the
								// tree is rebuilt after transforming, with a limit of 1000
								// triangles per node. Otherwise the child's own tree is reused.
								ghost = (Entity)current.Clone();
								ghost.TransformBy(transform);

								if (ghost is Mesh)
								{
									((Mesh)ghost).BuildOctree(1000);
									entityTree = ghost.EntityTree as Octree;
								}
								else
									_log.AppendLine("Cannot build subdivision tree for " + current.GetType().ToString() + " entity");
							}
							// process entitytree instead of create it from current entity
							entityTree.Root.GetBoudingBox(out Point2D min1, out Point2D max1);

                            if (entityTree != null)
                            {                                
                                // update ghost entity with transformed pre-computed subdivision tree
                                ghost.EntityTree = entityTree;

                                // The box spans the tree root's local extent and is then moved by
                                // the block transform. The recursive call reads that transform
                                // from OrientedBounding.AccumulatedTransformation.
                                ghost.OrientedBounding = new devDept.Geometry.OrientedBoundingBox((Point3D)min1, (max1 - min1).X, (max1 - min1).Y, ((Point3D)max1 - (Point3D)min1).Z);
                                ghost.OrientedBounding.AccumulateTransformation(transform);
                            }
                            else
                            {
                                // create transformed subdivision tree for ghost
                                ghost.EntityTree = new Octree((Mesh)GetEntityForSubdivisionTree(current));

                                ghost.OrientedBounding = new devDept.Geometry.OrientedBoundingBox((Point3D)min1, (max1 - min1).X, (max1 - min1).Y, ((Point3D)max1 - (Point3D)min1).Z);
                                ghost.OrientedBounding.AccumulateTransformation(transform);
                            }

                            // Marking the ghost as tupled keeps the recursive call from adding the
                            // pair itself; FillCollidedTuple records it. ent2 goes first in that
                            // call, so if it is a block reference its children are expanded next.
                            ghost.EntityData = item;

                            // analize the subdivision tree intersection
                            if (IntersectTree(ent2, ghost, ref collisionResults, out intersectionData, worker, doWorkEventArgs))
                            {
                                intersects = true;

                                // if collided, add the second entity
                                FillCollidedTuple(ent2, ghost, collisionResults, intersectionData);

                                if (FirstOnly)
                                    return true;
                            }
                        }
                    }
                    return intersects;
                }

                // Here only ent2 is a block reference. Swapping the arguments lets the branch
                // above expand it, so recorded pairs list ent2's side first.
                return IntersectTree(ent2, ent1, ref collisionResults, out var entityList2, worker, doWorkEventArgs);
            }
        }

        /// <summary>
        /// Performs the collision analysis between two entities using their oriented bounding box.
        /// </summary>
        /// <param name="ent1">First entity.</param>
        /// <param name="ent2">Second entity.</param>
        /// <param name="collisionResult">Set of results for each pair of entities found that collides.</param>
        /// <param name="intersectionData">Null if does not collide, volume of intersection if collides.</param>
        /// <param name="worker">The worker used for progress updating during collisions detection.</param>
        /// <param name="doWorkEventArgs">Event args used for checking if cancel pending.</param>
        /// <returns>True if the entities intersect, their bounding volumes instead extracted from passed entities.</returns>
        /// <remarks>Entities must have their Oriented Bounding Box property initialized previously.</remarks>
        /// <remarks>This method can handle entities of different types (volume vs surfaces), in order to correctly test geometries.</remarks>
        /// <remarks>Entities can be BlockReference instances.</remarks>
        protected override bool IntersectOB(Entity ent1, Entity ent2, ref List<CollisionResult> collisionResult, out List<Entity> intersectionData, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            intersectionData = null;

            // we update progress earlier because we return from the method in several cases below
            currentProgress++;
            // Counted once per call, before any early return, as in IntersectTree.
            CollisionChecker.RaiseProgressThreshold(currentProgress, ref lastSentProgressPercentage);
            if (!UpdateProgressAndCheckCancelled(currentProgress, lastSentProgressPercentage, obbCollisionText, worker, doWorkEventArgs, false))
                return false;

            // With plain OB, box overlap alone counts as a collision; only Accurate refines it.
            bool intersects = false;

            // Since && binds tighter than ||, this reads overlap || (CoincidenceAsCollision &&
            // overlapOrTouch). Boxes that only touch go on only when coincidence counts. Both
            // entities need an oriented box here.
            if (! (OrientedBoundingBox.DoOverlap((OrientedBoundingBox)ent1.OrientedBounding, (OrientedBoundingBox)ent2.OrientedBounding) || CoincidenceAsCollision && OrientedBoundingBox.DoOverlapOrTouch((OrientedBoundingBox)ent1.OrientedBounding, (OrientedBoundingBox)ent2.OrientedBounding)))
                return false;

            // the first entity is not a block insert. We test the intersection with the second entity.
            if (!(ent1 is BlockReference) && !(ent2 is BlockReference))
            {
                bool is_tupled1 = ent1.EntityData != null && (ent1.EntityData is CollisionDetection2D.CollisionTupleItem);
                bool is_tupled2 = ent2.EntityData != null && (ent2.EntityData is CollisionDetection2D.CollisionTupleItem);

                // precise intersection skipped, try OB+SubdivisionTree
                if (CheckMethod == collisionCheckType.OBWithSubdivisionTree)
                    return IntersectTree(ent1, ent2, ref collisionResult, out intersectionData, worker, doWorkEventArgs);

                // at this point, precise intersection is requested and orientedbounding boxes are intersects, we proceed with precise intersection

                intersects = true;

                // choose the restricted check method override (for Bars and Joints)
                if (CheckMethod == collisionCheckType.Accurate)
                {
                    // Bars and Joints are tested through the first mesh of their conversion, and
                    // other entities through a clone. Transforming below therefore never moves the
                    // originals.
                    Entity clone1 = ent1 is Bar || ent1 is Joint ? ent1.ConvertToMesh(null, false, false, false)[0] : (Entity)ent1.Clone();
                    Entity clone2 = ent2 is Bar || ent2 is Joint ? ent2.ConvertToMesh(null, false, false, false)[0] : (Entity)ent2.Clone();

                    // Tupled entities are block children still in block coordinates, so their
                    // accumulated transform is applied to the clone.
                    if (is_tupled1)
                        clone1.TransformBy(ent1.OrientedBounding.AccumulatedTransformation);

                    if (is_tupled2)
                        clone2.TransformBy(ent2.OrientedBounding.AccumulatedTransformation);

                    // perform SolidX/SolidX or SolidX/SurfaceX accurate intersection
                    intersects = clone1.Intersects(clone2, CoincidenceAsCollision, GetCollisionVolumes, ent1.OrientedBounding.AccumulatedTransformation, ent2.OrientedBounding.AccumulatedTransformation, out intersectionData, out var result);


                    // The result text is logged on every accurate test.
                    _log.AppendLine(result);
                }
                        

                // only add the pair if it not contains blocks
                if (intersects && (is_tupled1 == false) && (is_tupled2 == false))
                {
                    // add the pair of entities and the collision volume to the result
                    var resultItem = new CollisionResult
                    {
                        CollidedEntities = new Tuple<CollisionTupleItem, CollisionTupleItem>(new CollisionTupleItem { Entity = ent1, Transformation = null, ParentName = string.Empty }, new CollisionTupleItem { Entity = ent2, Transformation = null, ParentName = string.Empty }),
                        CollisionItems = intersectionData
                    };
                    // Only top-level pairs are added here. Block-child pairs go through
                    // FillCollidedTuple in the caller.
                    collisionResult.Add(resultItem);

                }

                return intersects;
            }

            // the first entity is a block insert. We test the intersection of each entitiy in the block with the second entity.
            if (ent1 is BlockReference)
            {
                BlockReference br1 = (BlockReference)ent1;

                // if the transformation is null we compute it here
                Transformation transform = br1.AccumulatedParentsTransform ?? br1.GetFullTransformation(blocks);

                // get the entity list of the first entity
                EntityList entityList = blocks[br1.BlockName].Entities;

                // evaluate the block entities against entity2
                for (int i = 0; i < entityList.Count; i++)
                {
                    // get the current entity
                    Entity current = entityList[i];

                    // tuple initialize stuff
                    bool is_tupled = br1.EntityData != null && br1.EntityData is CollisionDetection2D.CollisionTupleItem;

                    // Same parent-chain rebuild as in IntersectTree: the original order is kept
                    // and the current reference is pushed on top.
                    Stack<BlockReference> parents = is_tupled ? new Stack<BlockReference>(((IEnumerable<BlockReference>)((CollisionDetection2D.CollisionTupleItem)br1.EntityData).Parents).Reverse()) : new Stack<BlockReference>();
                    parents.Push(is_tupled ? (BlockReference)((CollisionDetection2D.CollisionTupleItem)br1.EntityData).Entity : br1);

                    CollisionTupleItem item = new CollisionTupleItem { Entity = current, Transformation = transform, ParentName = br1.BlockName, Parents = parents };

                    if (current is BlockReference)
                    {
                        BlockReference newBlockRef = new BlockReference(((BlockReference)current).Transformation, ((BlockReference)current).BlockName);
                        newBlockRef.SetTransformation(transform * newBlockRef.GetFullTransformation(blocks));
                        // The box is cloned so that updating it leaves the block definition's
                        // child box unchanged.
                        newBlockRef.OrientedBounding = (OrientedBoundingBox)current.OrientedBounding.Clone();

                        // Under scaling the reference itself is transformed, and its box is
                        // recomputed only when the box reports scale. Otherwise the box is
                        // refreshed from the transform.
                        if (transform.IsScaled)
                        {
                            newBlockRef.TransformBy(transform);

                            if (newBlockRef.OrientedBounding.HasScale)
                                newBlockRef.UpdateOrientedBoundingBox(new TraversalParams(null, blocks));
                        }
                        else
                            newBlockRef.UpdateOrientedBoundingBox(new TraversalParams(transform, blocks), true);

                        newBlockRef.EntityData = item;

                        // analize the OBB intersection
                        if (IntersectOB(newBlockRef, ent2, ref collisionResult, out var output, worker, doWorkEventArgs))
                        {
                            intersects = true;

                            if (FirstOnly)
                                return true;
                        }
                    }
                    else
                    {
                        Entity ghost = new Ghost((string)null);

                        // A lightweight ghost suffices for box tests. A full clone is needed when
                        // Accurate tests real geometry or a non-uniform scale must be applied to
                        // the geometry.
                        if (CheckMethod == collisionCheckType.Accurate || !transform.IsScaleFactorUniform())
                        {
                            ghost = (Entity)current.Clone();
                        }

                        // Cloned so that updating the ghost's box leaves the child's box
                        // unchanged.
                        ghost.OrientedBounding = (OrientedBoundingBox)current.OrientedBounding.Clone();
                        ghost.EntityTree = current.EntityTree;

                        // transform entity if have scale not uniform (can't be manage with octree)
                        if (transform.IsScaled && !transform.IsScaleFactorUniform())
                        {
                            ghost.TransformBy(transform);

                            if (ghost.OrientedBounding.HasScale)
                            {
                                // if this is not mesh (it isn't Mesh because surface and solids are turned into mesh with CheckMethod == collisionCheckType.Accurate) 
								// then bounding box computed instead from entity vertices (that is long operation and should be avoided usually)
								if (ghost is Mesh)
                                    ghost.UpdateOrientedBoundingBox(new TraversalParams(null, blocks));
                                else
                                    ghost.UpdateOrientedBoundingBox(new TraversalParams(transform, blocks), true);
                            }
                        }
                        else
                            ghost.UpdateOrientedBoundingBox(new TraversalParams(transform, blocks), true);

                        // As in IntersectTree, the tuple data leaves recording to
                        // FillCollidedTuple, and ent2 goes first so that a block reference there
                        // is expanded next.
                        ghost.EntityData = item;

                        // analize the OBB intersection
                        if (IntersectOB(ent2, ghost, ref collisionResult, out intersectionData, worker, doWorkEventArgs))
                        {
                            intersects = true;

                            FillCollidedTuple(ent2, ghost, collisionResult, intersectionData);

                            if (FirstOnly)
                                return true;
                        }
                    }                    
                }
                // True if any child collided. With FirstOnly set, the loop returns at the first
                // hit.
                return intersects;
            }
            
            //---------------------------------------
            // If we are here then ent2 is a BlockInsert or a Nested BlockInsert instead
            return IntersectOB(ent2, ent1, ref collisionResult, out var output2, worker, doWorkEventArgs);            
        }

        #endregion
    }
}
