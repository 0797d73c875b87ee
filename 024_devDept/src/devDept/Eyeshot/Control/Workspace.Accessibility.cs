using System.Windows.Forms;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace
    {
        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new EnvironmentAccessibleObject(this);
        }
    }
}
