/*
 * Exposes an Environment control to UI Automation through the Value pattern, so automation clients
 * can read and write it as a string. The constructor wraps the same environment in an
 * EnvironmentValueAccessor, and Value and SetValue forward to it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace devDept.Eyeshot
{
    public class EnvironmentAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EnvironmentValueAccessor valueAccessor;
        public EnvironmentAutomationPeer(Environment environment) : base(environment)
        {
            EnvironmentValueAccessor accessor = new EnvironmentValueAccessor(environment);
            this.valueAccessor = accessor;
        }

        public string Value
        {
            get
            {
                return this.valueAccessor.GetValue();
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // A constant false tells clients the value is always writable, so they may call
                // SetValue.
                return false;
            }
        }

        public void SetValue(string value)
        {
            this.valueAccessor.SetValue(value);
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }
            // Every pattern other than Value falls back to the base peer's answer.
            return base.GetPattern(patternInterface);
        }
    }
}
