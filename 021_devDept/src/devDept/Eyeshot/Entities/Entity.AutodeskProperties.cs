namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>Thickness, extrusion direction and extended data read from a drawing file; null when none.</summary>
        public AutodeskMiscProperties AutodeskProperties { get; set; }

        /// <summary>
        /// Extended data read from a drawing file, as group code and value pairs: the XData of
        /// <see cref="AutodeskProperties"/>, made when set; null when none.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<short, object>> XData
        {
            get { return AutodeskProperties == null ? null : AutodeskProperties.XData; }
            set
            {
                if (AutodeskProperties == null)
                {
                    if (value == null)
                        return;
                    AutodeskProperties = new AutodeskMiscProperties();
                }
                AutodeskProperties.XData = value;
            }
        }
    }
}
