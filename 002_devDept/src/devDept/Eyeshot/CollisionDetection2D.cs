using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Base of the collision detection jobs: finds the pairs of entities of two collections (or of one
    /// collection among themselves) that collide, looking into the blocks of block references. The
    /// derived class says how two entities are compared: by their boxes, their subdivision trees or
    /// their triangles.
    /// </summary>
    public abstract class CollisionDetection2D : WorkUnit
    {
        /// <summary>
        /// One entity of a colliding pair: the entity, and for an entity of a block, the
        /// transformation that places it, the name of its block and the references it lies in
        /// (the innermost on top).
        /// </summary>
        public class CollisionTupleItem
        {
            public Entity Entity { get; set; }

            public Transformation Transformation { get; set; }

            public string ParentName { get; set; }

            public Stack<BlockReference> Parents { get; set; }
        }

        /// <summary>
        /// A pair of colliding entities and what was found where they meet (contact points), when
        /// that was computed.
        /// </summary>
        public class CollisionResult
        {
            public Tuple<CollisionTupleItem, CollisionTupleItem> CollidedEntities { get; set; }

            public List<Entity> CollisionItems { get; set; }
        }

        private readonly IList<Entity> list1;
        private readonly IList<Entity> list2;
        protected internal BlockKeyedCollection blocks;
        protected collisionCheckType _checkMethod;
        private readonly int maxTrianglesNumForOctreeNode;
        private List<CollisionResult> result = new List<CollisionResult>();

        /// <summary>Checks done so far, for the progress.</summary>
        protected internal int currentProgress;

        /// <summary>The progress total, raised as the checks go on.</summary>
        protected internal int progressMax;

        protected CollisionDetection2D(IList<Entity> list1, IList<Entity> list2, BlockKeyedCollection blocksCollection, bool firstOnly, collisionCheckType checkMethod, int maxTrianglesNumForOctreeNode)
        {
            this.list1 = list1;
            this.list2 = list2;
            blocks = blocksCollection;
            FirstOnly = firstOnly;
            _checkMethod = checkMethod;
            this.maxTrianglesNumForOctreeNode = maxTrianglesNumForOctreeNode;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the text of the detection step that compares oriented bounding boxes.
        /// </summary>
        public static string obbCollisionText { get; set; } = "Oriented bounding box collision check";

        /// <summary>
        /// Gets or sets whether the detection ends at the first colliding pair.
        /// </summary>
        public bool FirstOnly { get; set; }

        /// <summary>
        /// Gets or sets whether entities that only touch collide.
        /// </summary>
        public bool CoincidenceAsCollision { get; set; }

        /// <summary>
        /// Gets or sets whether the contact points of each colliding pair are computed.
        /// </summary>
        public bool GetCollisionVolumes { get; set; }

        /// <summary>
        /// Gets or sets the collision check method.
        /// </summary>
        public collisionCheckType CheckMethod
        {
            get { return _checkMethod; }
            set { _checkMethod = value; }
        }

        /// <summary>
        /// Gets the colliding pairs found by the last run.
        /// </summary>
        public List<CollisionResult> Result
        {
            get { return result; }
        }

        #endregion

        /// <summary>
        /// Compares every entity of the first collection with every entity of the second one (or,
        /// with no second collection, every pair of the first), after making their boxes and, for
        /// the tree methods, their subdivision trees.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            result = new List<CollisionResult>();
            currentProgress = 0;

            bool trees = _checkMethod == collisionCheckType.SubdivisionTree || _checkMethod == collisionCheckType.OBWithSubdivisionTree;
            HashSet<Entity> prepared = new HashSet<Entity>();
            Prepare(list1, prepared, trees, worker, doWorkEventArgs);
            if (list2 != null)
                Prepare(list2, prepared, trees, worker, doWorkEventArgs);

            List<Tuple<Entity, Entity>> pairs = new List<Tuple<Entity, Entity>>();
            for (int i = 0; i < list1.Count; i++)
            {
                if (list2 == null)
                {
                    for (int j = i + 1; j < list1.Count; j++)
                        pairs.Add(Tuple.Create(list1[i], list1[j]));
                }
                else
                {
                    foreach (Entity other in list2)
                        pairs.Add(Tuple.Create(list1[i], other));
                }
            }

            progressMax = Math.Max(1, pairs.Count);
            foreach (Tuple<Entity, Entity> pair in pairs)
            {
                List<Entity> intersectionData;
                bool collide = _checkMethod == collisionCheckType.SubdivisionTree
                    ? IntersectTree(pair.Item1, pair.Item2, ref result, out intersectionData, worker, doWorkEventArgs)
                    : IntersectOB(pair.Item1, pair.Item2, ref result, out intersectionData, worker, doWorkEventArgs);

                if (Cancelled(worker, doWorkEventArgs))
                    return;

                if (collide && FirstOnly)
                    break;
            }

            if (GetCollisionVolumes)
            {
                foreach (CollisionResult collision in result)
                {
                    if (collision.CollisionItems != null)
                        continue;

                    CollisionTupleItem first = collision.CollidedEntities.Item1, second = collision.CollidedEntities.Item2;
                    List<Entity> items = new List<Entity>();
                    if (trees ? ComputeSubdivisionTreeVolume(first.Entity, first.Transformation, second.Entity, second.Transformation, ref items)
                              : ComputeAccurateVolume(first.Entity, first.Transformation, second.Entity, second.Transformation, ref items))
                        collision.CollisionItems = items;
                }
            }

            UpdateProgressTo100(obbCollisionText, worker);
        }

        /// <summary>
        /// Makes the bounding boxes, the oriented boxes and (for the tree methods) the subdivision
        /// trees of the entities and of the entities of the blocks they reference, each once.
        /// </summary>
        private void Prepare(IEnumerable<Entity> entities, HashSet<Entity> prepared, bool trees, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            foreach (Entity entity in entities)
            {
                if (!prepared.Add(entity))
                    continue;

                if (entity is BlockReference reference)
                {
                    Block block;
                    if (blocks != null && blocks.TryGetValue(reference.BlockName, out block))
                        Prepare(block.Entities, prepared, trees, worker, doWorkEventArgs);
                }
                else
                {
                    entity.UpdateBoundingBox(new TraversalParams((Transformation)null, blocks));
                    if (trees)
                        BuildEntityTree(entity, maxTrianglesNumForOctreeNode, worker, doWorkEventArgs);
                }

                entity.UpdateOrientedBoundingBox(new TraversalParams((Transformation)null, blocks));
            }
        }

        /// <summary>
        /// Records a colliding pair of which one or both are entities of blocks (they carry their
        /// <see cref="CollisionTupleItem"/> in EntityData). A block reference is not recorded: the
        /// pairs of its entities were recorded when it was looked into.
        /// </summary>
        protected void FillCollidedTuple(Entity ent1, Entity ent2, List<CollisionResult> collisionResults, List<Entity> intersectionData)
        {
            if (ent1 is BlockReference || ent2 is BlockReference)
                return;

            CollisionTupleItem firstItem = ent1.EntityData as CollisionTupleItem ?? new CollisionTupleItem { Entity = ent1, Transformation = null, ParentName = string.Empty };
            CollisionTupleItem secondItem = ent2.EntityData as CollisionTupleItem ?? new CollisionTupleItem { Entity = ent2, Transformation = null, ParentName = string.Empty };
            collisionResults.Add(new CollisionResult { CollidedEntities = new Tuple<CollisionTupleItem, CollisionTupleItem>(firstItem, secondItem), CollisionItems = intersectionData });
        }

        /// <summary>
        /// The entity a subdivision tree is built on for the given one; null when none can be.
        /// </summary>
        protected abstract Entity GetEntityForSubdivisionTree(Entity entity);

        /// <summary>
        /// Builds the subdivision tree of the entity, with at most <paramref name="limitTriangles"/>
        /// elements a node (zero: the tree's own limit).
        /// </summary>
        protected abstract void BuildEntityTree(Entity entity, int limitTriangles, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs);

        /// <summary>
        /// Checks two entities (block references looked into) through their subdivision trees.
        /// </summary>
        protected abstract bool IntersectTree(Entity ent1, Entity ent2, ref List<CollisionResult> collisionResults, out List<Entity> intersectionData, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs);

        /// <summary>
        /// Checks two entities (block references looked into) through their oriented boxes and, by
        /// the check method, their trees or their geometry.
        /// </summary>
        protected abstract bool IntersectOB(Entity ent1, Entity ent2, ref List<CollisionResult> collisionResult, out List<Entity> intersectionData, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs);

        /// <summary>
        /// Checks the geometry of two entities placed where they are compared.
        /// </summary>
        protected abstract bool AccurateIntersection(Entity ent1, Entity ent2, bool coincidencesAsCollision, out List<Entity> intersectionData);

        /// <summary>
        /// Finds where two entities, each placed by its transformation (null: as it is), meet.
        /// </summary>
        protected abstract bool ComputeAccurateVolume(Entity ent1, Transformation t1, Entity ent2, Transformation t2, ref List<Entity> intersectionData);

        /// <summary>
        /// Finds where the meshes of the subdivision trees of two entities meet.
        /// </summary>
        protected abstract bool ComputeSubdivisionTreeVolume(Entity ent1, Transformation t1, Entity ent2, Transformation t2, ref List<Entity> intersectionData);
    }
}
