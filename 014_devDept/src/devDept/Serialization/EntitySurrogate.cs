using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Serialization
{
    /// <summary>
    /// Serializable copy of an entity's data. Each level of the surrogate hierarchy copies its own
    /// data from and to the entity, then calls the base; this level holds the attributes every
    /// entity has.
    /// </summary>
    public abstract class EntitySurrogate : Surrogate<Entity>
    {
        protected EntitySurrogate()
        {
        }

        protected EntitySurrogate(Entity entity) : base(entity)
        {
        }

        public string LayerName { get; set; }

        public Color Color { get; set; }

        public colorMethodType ColorMethod { get; set; }

        public float LineWeight { get; set; }

        public colorMethodType LineWeightMethod { get; set; }

        public string LineTypeName { get; set; }

        public colorMethodType LineTypeMethod { get; set; }

        public float LineTypeScale { get; set; }

        public string MaterialName { get; set; }

        public bool Visible { get; set; }

        public int GroupIndex { get; set; }

        /// <summary>
        /// Writes the surrogate's data into the entity.
        /// </summary>
        protected override void CopyDataToObject(Entity entity)
        {
            entity.LayerName = LayerName;
            entity.Color = Color;
            entity.ColorMethod = ColorMethod;
            entity.LineWeight = LineWeight;
            entity.LineWeightMethod = LineWeightMethod;
            entity.LineTypeName = LineTypeName;
            entity.LineTypeMethod = LineTypeMethod;
            entity.LineTypeScale = LineTypeScale;
            entity.MaterialName = MaterialName;
            entity.Visible = Visible;
            entity.GroupIndex = GroupIndex;
        }

        /// <summary>
        /// Reads the entity's data into the surrogate.
        /// </summary>
        protected override void CopyDataFromObject(Entity entity)
        {
            LayerName = entity.LayerName;
            Color = entity.Color;
            ColorMethod = entity.ColorMethod;
            LineWeight = entity.LineWeight;
            LineWeightMethod = entity.LineWeightMethod;
            LineTypeName = entity.LineTypeName;
            LineTypeMethod = entity.LineTypeMethod;
            LineTypeScale = entity.LineTypeScale;
            MaterialName = entity.MaterialName;
            Visible = entity.Visible;
            GroupIndex = entity.GroupIndex;
        }

        /// <summary>
        /// A null surrogate gives a null entity.
        /// </summary>
        public static implicit operator Entity(EntitySurrogate surrogate)
        {
            return (object)surrogate == null ? null : surrogate.ConvertToObject();
        }

        public static implicit operator EntitySurrogate(Entity source)
        {
            return (object)source == null ? null : source.ConvertToSurrogate();
        }
    }
}
