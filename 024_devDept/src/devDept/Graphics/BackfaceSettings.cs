using System.Drawing;

namespace devDept.Graphics
{
    /// <summary>
    /// How the back faces of entities are shown: culled, in the entity color or in one color.
    /// </summary>
    public class BackfaceSettings
    {
        public BackfaceSettings()
            : this(backfaceColorMethodType.EntityColor, Color.Red)
        {
        }

        public BackfaceSettings(backfaceColorMethodType colorMethod, Color color)
        {
            ColorMethod = colorMethod;
            Color = color;
        }

        public backfaceColorMethodType ColorMethod { get; set; }

        /// <summary>Color of back faces when <see cref="ColorMethod"/> is SingleColor.</summary>
        public Color Color { get; set; }
    }
}
