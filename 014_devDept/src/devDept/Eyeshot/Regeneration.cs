using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Regenerates, in parallel, the entities of a list that are flagged for regeneration.
    /// </summary>
    internal sealed class Regeneration : WorkUnit
    {
        private readonly IList<Entity> entities;
        private readonly RegenParams regenParams;
        private readonly bool skipTextsAndBlockReferences;

        /// <summary>
        /// With skipTextsAndBlockReferences set, texts and block references are left to the
        /// caller, which regenerates them one by one afterwards.
        /// </summary>
        public Regeneration(IList<Entity> entities, BlockKeyedCollection blocks, LayerKeyedCollection layers, RegenParams regenParams, Stack<BlockReference> parents, bool selectedOnly, bool skipTextsAndBlockReferences)
        {
            this.entities = entities;
            this.regenParams = regenParams;
            this.skipTextsAndBlockReferences = skipTextsAndBlockReferences;
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            Parallel.For(0, entities.Count, i =>
            {
                Entity entity = entities[i];
                if (skipTextsAndBlockReferences && (entity is Text || entity is BlockReference))
                    return;
                if (entity.RegenMode == regenType.RegenAndCompile)
                    entity.Regen(regenParams);
            });
        }
    }
}
