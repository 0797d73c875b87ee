using devDept.Eyeshot.Entities;
using devDept.Geometry;

using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Static class for performing collision detection.
    /// </summary>
    public class CollisionDetection : CollisionDetection2D
    {

        #region Constructors

        /// <summary>
        /// Creates a new collision detection between self-intersecting entities within the same list.
        /// </summary>
        /// <param name="list">Entities container.</param>
        /// <param name="blocksCollection">Blocks.</param>
        /// <param name="firstOnly">Flag that determines whether the detection should return the first collision found only or all. The default value is true.</param>
        /// <param name="collisionCheckMethod">Detection method to be used. The default setting is CollisionDetection.collisionCheckType.OB.</param>
        /// <param name="maxTrianglesNumForOctreeNode">Maximum number of triangles for each node of the octree.</param>
        public CollisionDetection(IList<Entity> list, BlockKeyedCollection blocksCollection, bool firstOnly = true, collisionCheckType collisionCheckMethod = collisionCheckType.OB, int maxTrianglesNumForOctreeNode = 0)
            : this(list, null, blocksCollection, firstOnly, collisionCheckMethod, maxTrianglesNumForOctreeNode)
        {}

        /// <summary>
        /// Creates a new collision detection between entities in list1 and list2.
        /// </summary>
        /// <param name="list1">First entities container.</param>
        /// <param name="list2">Second entities container.</param>
        /// <param name="blocksCollection">Blocks.</param>
        /// <param name="firstOnly">Flag that determines whether the detection should return the first collision found only or all. The default value is true.</param>
        /// <param name="checkMethod">Detection method to be used. The default setting is CollisionDetection.collisionCheckType.OB.</param>
        /// <param name="maxTrianglesNumForOctreeNode">Maximum number of triangles for each node of the octree.</param>
        public CollisionDetection(IList<Entity> list1, IList<Entity> list2, BlockKeyedCollection blocksCollection, bool firstOnly = true, collisionCheckType checkMethod = collisionCheckType.OB, int maxTrianglesNumForOctreeNode = 0)
            : base(list1, list2, blocksCollection, firstOnly, checkMethod, maxTrianglesNumForOctreeNode)
        {}

        #endregion Constructors

        /// <summary>
        /// Text displayed in the progress dialog for OB with subdivision method.
        /// An example of usage of this method may be:
        /// <example>
        /// CollisionDetection.octreeCollisionText = "My custom text.";
        /// CollisionDetection cd = new CollisionDetection(...);
        /// </example>
        /// </summary>
        private static string octreeCollisionTextValue = StringTable.Lookup(1542084189);
        /// <summary>
        /// The backing field is static, so one value is shared by every instance. Set it before
        /// running a detection to change the progress text.
        /// </summary>
        public static string octreeCollisionText
        {
            get { return CollisionDetection.octreeCollisionTextValue; }
            set { CollisionDetection.octreeCollisionTextValue = value; }
        }


        /// <summary>
        /// Returns the Mesh entity to be used for the octree subdivision. The default implementation is to simply return the entity parameter.
        /// </summary>
        /// <param name="entity">an entity, that could be a Mesh or a Solid entity</param>
        /// <returns>entity used for the Octree subdivision</returns>
        protected override Entity GetEntityForSubdivisionTree(Entity entity)
        {
            // Only IFace entities are accepted here. A derived class handling other types must
            // override this method and return a Mesh instead.
            if (!(entity is IFace)) // in this case the method should be overridden not to throw any exception!
            { throw new EyeshotException(entity.GetType().ToString() + StringTable.Lookup(1542084202)); }

            return base.GetEntityForSubdivisionTree(entity);
        }


        /// <summary>
        /// Builds the enity tree and set it as metadata for <paramref name="entity"/>.
        /// </summary>
        /// <param name="entity">entity that is going to have entity tree built and set as its metadata</param>
        /// <param name="limitTriangles">defines the maximum number of triangles contained in octree leaves. -1 means use IntersectTree default (=maximum tolerance)/ </param>
        /// <param name="worker">Reference to the in-progress background worker</param>
        /// <param name="doWorkEventArgs">Reference to the in-progress background worker arguments</param>
        protected override void BuildEntityTree(Entity entity, int limitTriangles, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // The tree may be built from a different entity than the one passed in, but it is
            // stored on the original entity.
            Entity entity2Octree = GetEntityForSubdivisionTree(entity);
            // Zero or a negative limit uses the Octree's default leaf limit.
            if (limitTriangles > 0)
                entity.SubdivisionTree = new Octree((Mesh)entity2Octree, limitTriangles);
            else
                entity.SubdivisionTree = new Octree((Mesh)entity2Octree);
            // The root box is set from clones, so later changes to the tree's root leave the
            // entity's boxMin and boxMax untouched.
            entity.SubdivisionTree.Root.SetBoundingBox((Point3D)entity.boxMin.Clone(), (Point3D)entity.boxMax.Clone());
            entity.SubdivisionTree.DoWork(worker, doWorkEventArgs);

        }

        /// <summary>
        /// Detects and stores all the collisions between the triangles of the two quad octrees
        /// </summary>
        protected override bool IntersectTree(Entity ent1, Entity ent2, ref List<Tuple<CollisionResultItem, CollisionResultItem>> collidedTuple, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // The counter grows on every call, including recursive calls into block contents. A
            // cancellation returns false, the same result as no collision.
            currentProgress++;

            SubdivisionTreeIntersection.ComputeProgress(currentProgress, ref progressValue);
            if (!UpdateProgressAndCheckCancelled(currentProgress, progressValue, octreeCollisionText, worker, doWorkEventArgs))
                return false;

            // Block references are expanded member by member. If only ent2 is a block reference,
            // the arguments are swapped so the expansion happens on the first argument.
            if (ent1 is BlockReference || ent2 is BlockReference)
            {
                bool aCollision = false;

                if (ent1 is BlockReference)
                {
                    BlockReference blockRef = (BlockReference)ent1;
                    // Only clones made during recursion carry AccumulatedParentsTransform. A
                    // top-level reference has none and computes its own full transformation.
                    devDept.Geometry.Transformation trasf = blockRef.AccumulatedParentsTransform ?? blockRef.GetFullTransformation(blocks);

                    List<Entity> blockEntitiesCollection = blocks[blockRef.BlockName].Entities;

                    for (int blockEntity = 0; blockEntity < blockEntitiesCollection.Count; blockEntity++)
                    {
                        Entity entity_k = blockEntitiesCollection[blockEntity];

                        bool isCollisionTupleElem = blockRef.EntityData != null && blockRef.EntityData is CollisionResultItem;
                        // Enumerating a Stack yields the top item first, while the IEnumerable
                        // constructor pushes items in order. Reverse therefore keeps the existing
                        // order: if the parents enumerate as B2 then B1, the copy pushes B1 then
                        // B2, and B2 is on top again.
                        var parents = isCollisionTupleElem ? new Stack<BlockReference>(((CollisionResultItem)blockRef.EntityData).Parents.Reverse()) : new Stack<BlockReference>();
                        // For a clone made below, EntityData holds the item whose Entity is the
                        // original nested reference. That original is pushed, not the temporary
                        // clone, so Parents only lists references from the model.
                        parents.Push(isCollisionTupleElem ? (devDept.Eyeshot.Entities.BlockReference)((CollisionResultItem)blockRef.EntityData).Entity : blockRef);
                        var collResItem = new CollisionResultItem { Entity = entity_k, Transformation = trasf, ParentName = blockRef.BlockName, Parents = parents };

                        devDept.Geometry.Point2D bb0, bb1; //Used only if entity_k is not a BlockReference

                        var blockRef_k_cloned = entity_k as BlockReference;

                        if (blockRef_k_cloned != null)
                        {
                            // A new reference is built so the entity inside the shared block
                            // definition is never modified.
                            blockRef_k_cloned = new BlockReference(blockRef_k_cloned.Transformation, blockRef_k_cloned.BlockName);

                            // The parent's accumulated transform is combined with the child's own,
                            // so each deeper level carries the whole chain of transformations.
                            blockRef_k_cloned.SetAccumulatedParentsTransform(trasf * blockRef_k_cloned.GetFullTransformation(blocks));

                            blockRef_k_cloned.EntityData = collResItem;

                            if (IntersectTree(blockRef_k_cloned, ent2, ref collidedTuple, worker, doWorkEventArgs))
                            {
                                aCollision = true;

                                if (FirstOnly)
                                    return true;
                            }
                        }
                        else
                        {
                            Entity entity = new Ghost(null); //By assigning octree and OB to a new entity, we don't change the existing ones. which we'd need to change back after the function returns.

                            Octree octree_k = (Octree)entity_k.SubdivisionTree;
                            // A non-uniform scale changes the shape, so the member's octree cannot
                            // be reused by only moving its box. With no scale or a uniform scale,
                            // the member's octree is shared and only the box is transformed.
                            if (trasf.IsScaled && !trasf.IsScaleFactorUniform())
                            {
                                entity = (Entity)entity_k.Clone();
                                entity.TransformBy(trasf);

                                if (entity is Mesh)
                                {
                                    ((Mesh)entity).BuildOctree();
                                    octree_k = entity.SubdivisionTree as Octree;
                                }
                                else
                                    throw new EyeshotException(StringTable.Lookup(1542084103));
                            }

                            if (octree_k != null)
                            {
                                octree_k.Root.GetBoudingBox(out bb0, out bb1);
                                entity.SubdivisionTree = octree_k;
                                // The box starts at the root's minimum corner and is sized by the
                                // extents. For example, bb0 = (0,0,0) and bb1 = (2,3,4) give sizes
                                // 2, 3 and 4.
                                entity.OrientedBounding = new OrientedBoundingBox((Point3D)bb0, (bb1 - bb0).X, (bb1 - bb0).Y, ((Point3D)bb1 - (Point3D)bb0).Z);
                                // The tree stays in block-local coordinates. Only the box is
                                // placed in world space by the accumulated transformation.
                                entity.OrientedBounding.AccumulateTransformation(trasf);
                            }
                            else
                            {
                                entity.SubdivisionTree = new Octree((Mesh)GetEntityForSubdivisionTree(entity_k));
                                ((Octree)entity.SubdivisionTree).Root.GetBoudingBox(out bb0, out bb1);

                                entity.OrientedBounding = new OrientedBoundingBox((Point3D)bb0, (bb1 - bb0).X, (bb1 - bb0).Y, ((Point3D)bb1 - (Point3D)bb0).Z);
                                entity.OrientedBounding.AccumulateTransformation(trasf);
                            }

                            // A CollisionResultItem in EntityData marks the Ghost as a block
                            // member, so the leaf branch adds no tuple of its own. The pair is
                            // recorded through FillCollidedTuple below.
                            entity.EntityData = collResItem;

                            // The arguments are swapped so ent2 comes first. If ent2 is also a
                            // block reference, it is expanded next against this member.
                            if (IntersectTree(ent2, entity, ref collidedTuple, worker, doWorkEventArgs))
                            {
                                aCollision = true;

                                FillCollidedTuple(ent2, entity, collidedTuple);

                                if (FirstOnly)
                                    return true;
                            }
                        }
                    }

                    // True if any member of the block collided. When FirstOnly is set, the first
                    // hit has already returned.
                    return aCollision;
                }
                else
                    return IntersectTree(ent2, ent1, ref collidedTuple, worker, doWorkEventArgs);
            }

            else
            {
                Octree octree1 = (Octree)ent1.SubdivisionTree;
                Point2D bb0, bb1;
                octree1.Root.GetBoudingBox(out bb0, out bb1);
                OrientedBoundingBox OB1 = new OrientedBoundingBox((Point3D)bb0, (bb1 - bb0).X, (bb1 - bb0).Y, ((Point3D)bb1 - (Point3D)bb0).Z);
                // Free entities with no box or no accumulated transformation are placed with the
                // identity.
                OB1.AccumulateTransformation(ent1.OrientedBounding != null ? (ent1.OrientedBounding.AccumulatedTransformation ?? new Identity()) : new Identity());

                Octree octree2 = (Octree)ent2.SubdivisionTree;
                Point2D bbL0, bbL1;
                octree2.Root.GetBoudingBox(out bbL0, out bbL1);
                OrientedBoundingRect OBL2 = new OrientedBoundingBox((Point3D)bbL0, (bbL1 - bbL0).X, (bbL1 - bbL0).Y, ((Point3D)bbL1 - (Point3D)bbL0).Z);
                OBL2.AccumulateTransformation(ent2.OrientedBounding != null ? (ent2.OrientedBounding.AccumulatedTransformation ?? new Identity()) : new Identity());

                if (SubdivisionTreeIntersection.Intersect(new SubdivisionTreeIntersectionArgs(OB1, (QuadEntityDataNode)octree1.Root, OBL2, (QuadEntityDataNode)octree2.Root, currentProgress, CoincidenceAsCollision, this, worker, doWorkEventArgs)))
                {
                    // A pair is added here only when both entities are free. Pairs involving block
                    // members are recorded by the caller.
                    bool freeEnt1 = (ent1.EntityData == null || !(ent1.EntityData is CollisionResultItem));
                    bool freeEnt2 = (ent2.EntityData == null || !(ent2.EntityData is CollisionResultItem));

                    if (freeEnt1 && freeEnt2)
                    {
                        // A null Transformation and an empty ParentName mark a top-level entity
                        // that is not inside a block.
                        var colResItem1 = new CollisionResultItem { Entity = ent1, Transformation = null, ParentName = string.Empty };
                        {
                            var colResItem2 = new CollisionResultItem { Entity = ent2, Transformation = null, ParentName = string.Empty };

                            collidedTuple.Add(new Tuple<CollisionResultItem, CollisionResultItem>(colResItem1, colResItem2));
                        }
                    }
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Check if two entities are intersecting or not (considering their oriented bounding boxes) and if they are, it stores them in a list.
        /// </summary>
        /// <param name="ent1">Entity 1 used in the detection.</param>
        /// <param name="ent2">Entity 2 used in the detection.</param>
        /// <param name="collidedTuple">Reference to the collided results of type Tuple.</param>
        /// <param name="worker">Reference to the background worker that launched the detection.</param>
        /// <param name="doWorkEventArgs">Detection's UI event arguments</param>
        /// <returns>True if the two entities are intersecting each other, false if they are not.</returns>
        protected override bool IntersectOB(Entity ent1, Entity ent2, ref List<Tuple<CollisionResultItem, CollisionResultItem>> collidedTuple, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            currentProgress++;

            SubdivisionTreeIntersection.ComputeProgress(currentProgress, ref progressValue);
            if (!UpdateProgressAndCheckCancelled(currentProgress, progressValue, CollisionDetection2D.obbCollisionText, worker, doWorkEventArgs))
                return false;

            bool intersect = false;

            // This is a quick rejection on the boxes. Boxes that do not overlap return false,
            // unless coincidence counts as a collision and the boxes touch.
            if (!OrientedBoundingBox.DoOverlap((OrientedBoundingBox)(ent1.OrientedBounding), (OrientedBoundingBox)(ent2.OrientedBounding)))
            {
                if (!(CoincidenceAsCollision && OrientedBoundingBox.DoOverlapOrTouch((OrientedBoundingBox)(ent1.OrientedBounding), (OrientedBoundingBox)(ent2.OrientedBounding))))
                    return false;
            }

            if (!(ent1 is BlockReference) && !(ent2 is BlockReference))
            {
                bool freeEnt1 = (ent1.EntityData == null || !(ent1.EntityData is CollisionResultItem));
                bool freeEnt2 = (ent2.EntityData == null || !(ent2.EntityData is CollisionResultItem));

                // With the subdivision method, a box hit is only a candidate and is refined by the
                // octree test.
                if (this.CheckMethod == collisionCheckType.OBWithSubdivisionTree)
                    return IntersectTree(ent1, ent2, ref collidedTuple, worker, doWorkEventArgs);

                // With the plain OB method, box overlap alone counts as a collision.
                intersect = true;

                if (this.CheckMethod == CollisionDetection.collisionCheckType.Accurate)
                {
                    //Avoid changing the entity and the OrientedBoundingBox
                    var clone1 = (Entity)ent1.Clone();
                    var clone2 = (Entity)ent2.Clone();

                    // A block member's geometry is in block-local coordinates, so its clone is
                    // moved by the accumulated transformation before the exact test. Free entities
                    // are already in place.
                    if (!freeEnt1)
                        clone1.TransformBy(ent1.OrientedBounding.AccumulatedTransformation);
                    if (!freeEnt2)
                        clone2.TransformBy(ent2.OrientedBounding.AccumulatedTransformation);

                    intersect = clone1.Intersects(clone2, CoincidenceAsCollision, ent1.OrientedBounding.AccumulatedTransformation, ent2.OrientedBounding.AccumulatedTransformation);
                }

                // As in the tree branch, only pairs of free entities are recorded here.
                if (intersect && freeEnt1 && freeEnt2)
                {
                    var colResItem1 = new CollisionResultItem { Entity = ent1, Transformation = null, ParentName = string.Empty };
                    {
                        var colResItem2 = new CollisionResultItem { Entity = ent2, Transformation = null, ParentName = string.Empty };

                        collidedTuple.Add(new Tuple<CollisionResultItem, CollisionResultItem>(colResItem1, colResItem2));
                    }
                }
                return intersect;
            }
            else
            {
                if (ent1 is BlockReference)
                {
                    BlockReference blockRef = (BlockReference)ent1;
                    devDept.Geometry.Transformation trasf = blockRef.AccumulatedParentsTransform ?? blockRef.GetFullTransformation(blocks);

                    List<Entity> blockEntitiesCollection = blocks[blockRef.BlockName].Entities;

                    for (int blockEntity = 0; blockEntity < blockEntitiesCollection.Count; blockEntity++)
                    {
                        Entity entity_k = blockEntitiesCollection[blockEntity];

                        bool isCollisionTupleElem = blockRef.EntityData != null && blockRef.EntityData is CollisionResultItem;
                        var parents = isCollisionTupleElem ? new Stack<BlockReference>(((CollisionResultItem)blockRef.EntityData).Parents.Reverse()) : new Stack<BlockReference>();
                        parents.Push(isCollisionTupleElem ? (devDept.Eyeshot.Entities.BlockReference)((CollisionResultItem)blockRef.EntityData).Entity : blockRef);
                        var collResItem = new CollisionResultItem { Entity = entity_k, Transformation = trasf, ParentName = blockRef.BlockName, Parents = parents };

                        if (entity_k is BlockReference)
                        {
                            BlockReference blockRef_k_cloned = new BlockReference(((BlockReference)entity_k).Transformation, ((BlockReference)entity_k).BlockName);
                            blockRef_k_cloned.SetAccumulatedParentsTransform(trasf * blockRef_k_cloned.GetFullTransformation(blocks));

                            // The nested reference's box is cloned so the entity in the block
                            // definition keeps its own box.
                            blockRef_k_cloned.OrientedBounding = (OrientedBoundingBox)entity_k.OrientedBounding.Clone();

                            // With any scale, the clone itself is transformed, and its box is
                            // regenerated only if flagged. Otherwise the box is recomputed with
                            // the accumulated transformation.
                            if (trasf.IsScaled)
                            {
                                blockRef_k_cloned.TransformBy(trasf);
                                if (blockRef_k_cloned.OrientedBounding.NeedsRegen)
                                    blockRef_k_cloned.UpdateOrientedBoundingBox(new TraversalParams(null, blocks));
                            }
                            else
                                blockRef_k_cloned.UpdateOrientedBoundingBox(new TraversalParams(trasf, blocks), true);

                            blockRef_k_cloned.EntityData = collResItem;

                            if (IntersectOB(blockRef_k_cloned, ent2, ref collidedTuple, worker, doWorkEventArgs))
                            {
                                intersect = true;

                                if (FirstOnly)
                                    return true;
                            }
                        }

                        else
                        {
                            var entityToFakeEntity = new Ghost(null);
                            entityToFakeEntity.OrientedBounding = (OrientedBoundingBox)entity_k.OrientedBounding.Clone();
                            entityToFakeEntity.SubdivisionTree = entity_k.SubdivisionTree;

                            // Only a non-uniform scale transforms the Ghost. In every other case
                            // the box is recomputed from the member's box using the accumulated
                            // transformation.
                            if (trasf.IsScaled && !trasf.IsScaleFactorUniform())
                            {
                                entityToFakeEntity.TransformBy(trasf);
                                if (entityToFakeEntity.OrientedBounding.NeedsRegen)
                                {
                                    if (entityToFakeEntity is Mesh)
                                        entityToFakeEntity.UpdateOrientedBoundingBox(new TraversalParams(null, blocks));
                                    else
                                        entityToFakeEntity.UpdateOrientedBoundingBox(new TraversalParams(trasf, blocks), true);
                                }
                            }
                            else
                                entityToFakeEntity.UpdateOrientedBoundingBox(new TraversalParams(trasf, blocks), true);

                            entityToFakeEntity.EntityData = collResItem;

                            // The arguments are swapped so a block reference in ent2 is expanded
                            // against this member next.
                            if (IntersectOB(ent2, entityToFakeEntity, ref collidedTuple, worker, doWorkEventArgs))
                            {
                                intersect = true;

                                // This records the pair with the member's parent chain and
                                // transformation, which the free-entity branch skipped.
                                FillCollidedTuple(ent2, entityToFakeEntity, collidedTuple);

                                if (FirstOnly)
                                    return true;
                            }
                        }
                    }

                    return intersect;
                }
                else
                    return IntersectOB(ent2, ent1, ref collidedTuple, worker, doWorkEventArgs);
            }
        }
    }
}
