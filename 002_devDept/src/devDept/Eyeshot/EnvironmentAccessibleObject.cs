/*
 * Exposes the workspace control to accessibility clients. Reading Value asks a
 * ViewportAutomationBridge built for the control for its status, and writing Value passes the text
 * to that bridge as an action. Name reports the control's name as read at construction, or the
 * base name when that was null.
 */
#region Using directives

using System.Diagnostics;
using System.Windows.Forms;

#endregion

namespace devDept.Eyeshot
{
    public class EnvironmentAccessibleObject : System.Windows.Forms.Control.ControlAccessibleObject, Accessibility.IAccessible
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ViewportAutomationBridge accessibilityHelper;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string environmentName;

        public EnvironmentAccessibleObject( Control.Workspace environment ) : base( environment )
        {
            accessibilityHelper = new ViewportAutomationBridge(environment);
            environmentName = environment.Name;
        }

        public override string Value
        {
            get { return accessibilityHelper.GetStatus(); }
            // The assigned string goes to the bridge as an action, not stored, so a later read
            // returns the bridge's status.
            set { accessibilityHelper.ExecuteAction(value); }
        }

        public override string Name
        {
            get { return environmentName ?? base.Name; }
            set { base.Name = value; }
        }
    }
}
