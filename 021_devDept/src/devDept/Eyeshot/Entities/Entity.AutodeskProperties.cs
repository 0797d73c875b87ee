namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>Thickness, extrusion direction and extended data read from a drawing file; null when none.</summary>
        public AutodeskMiscProperties AutodeskProperties { get; set; }
    }
}
