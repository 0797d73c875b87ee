/*
 * Stands in for BlockReferenceEx during serialization and carries its custom properties. Each
 * value is wrapped in a ProtoObject when saving and unwrapped when restoring, while the base
 * surrogate handles the remaining block reference data.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Serialization
{
    public class BlockReferenceExSurrogate : BlockReferenceSurrogate
    {
        private List<KeyValuePair<string, ProtoObject>> customProperties;
        
        public BlockReferenceExSurrogate(BlockReferenceEx blockReferenceEx) : base(blockReferenceEx)
        {

        }

        public List<KeyValuePair<string, ProtoObject>> CustomProperties
        {
            get { return customProperties; }
            set { customProperties = value; }
        }

        protected override Entity ConvertToObject()
        {
            // Builds the entity from the stored transformation and block name, then fills in
            // custom properties and base data.
            var blockReferenceEx = new BlockReferenceEx(Transformation, BlockName);
            CopyDataToObject(blockReferenceEx);
            return blockReferenceEx;
        }

        protected override void CopyDataToObject(Entity entity)
        {
            var blockReferenceEx = entity as BlockReferenceEx;

            // A null list leaves the entity's properties untouched, and a null wrapper restores as
            // a null value.
            if (CustomProperties != null)
            {
                blockReferenceEx.CustomProperties = new List<KeyValuePair<string, object>>();
                foreach (var kv in CustomProperties)
                {
                    var value = kv.Value;
                    blockReferenceEx.CustomProperties.Add(new KeyValuePair<string, object>(kv.Key, value != null ? value.Object : null));
                }
            }

            base.CopyDataToObject(entity);
        }

        protected override void CopyDataFromObject(Entity entity)
        {
            // The entity must be a BlockReferenceEx, otherwise the cast yields null and the next
            // line throws.
            var blockReferenceEx = entity as BlockReferenceEx;

            if (blockReferenceEx.CustomProperties != null)
            {
                CustomProperties = new List<KeyValuePair<string, ProtoObject>>();
                foreach (var kv in blockReferenceEx.CustomProperties)
                {
                    // Every value, including null, gets its own new ProtoObject wrapper.
                    CustomProperties.Add(new KeyValuePair<string, ProtoObject>(kv.Key, new ProtoObject(kv.Value)));
                }
            }
            
            base.CopyDataFromObject(entity);
        }
    }
}
