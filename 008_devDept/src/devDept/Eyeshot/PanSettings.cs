
namespace devDept.Eyeshot
{
    /// <summary>
    /// Pan settings of a viewport.
    /// </summary>
    public class PanSettings : MovementSettingsBase
    {
        public PanSettings(MouseButton mouseButton, int keysStep, bool enabled)
            : base(mouseButton, keysStep, enabled)
        {
        }
    }
}
