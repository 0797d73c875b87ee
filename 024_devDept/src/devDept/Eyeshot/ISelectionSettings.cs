using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The selection look a workspace exposes through <see cref="IWorkspace"/>.
    /// </summary>
    public interface ISelectionSettings
    {
        Color Color { get; set; }

        Color ColorDynamic { get; set; }

        float LineWeightScaleFactor { get; set; }
    }
}
