using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class BlockReference
    {
        /// <summary>
        /// The vertices of the entities of the referenced block, nested references included,
        /// placed by this reference and the traversal transformation; the entities are walked in
        /// parallel. When <paramref name="cancellation"/> (a <see cref="CancellationToken"/>) is
        /// cancelled the walk stops and the vertices gathered so far are returned.
        /// </summary>
        internal bool GetAllVerticesParallel(TraversalParams data, object cancellation, out IList<Point3D> vertices)
        {
            CancellationToken token = cancellation is CancellationToken ct ? ct : CancellationToken.None;

            Transformation placement = GetFullTransformation(data.Blocks);
            if (data.Transformation != null)
                placement = data.Transformation * placement;

            EntityList entities = GetEntities(data.Blocks, null);
            IList<Point3D>[] perEntity = new IList<Point3D>[entities.Count];

            Parallel.For(0, entities.Count, (i, state) =>
            {
                if (token.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }

                TraversalParams entityData = new TraversalParams(placement, data.Blocks) { Environment = data.Environment, Workspace = data.Workspace };
                if (entities[i] is BlockReference nested)
                    nested.GetAllVerticesParallel(entityData, token, out perEntity[i]);
                else
                    entities[i].GetAllVertices(entityData, out perEntity[i]);
            });

            List<Point3D> all = new List<Point3D>();
            foreach (IList<Point3D> list in perEntity)
            {
                if (list != null)
                    all.AddRange(list);
            }

            vertices = all;
            return all.Count > 0;
        }
    }
}
