/*
 * Keeps settings and counters that decide when Enabled turns true: internal code updates
 * currentComplexity and lagAmount, and the public properties only read them. Handlers for delay
 * changes are kept in one delegate field, updated without locks, and invoked when
 * DetailedDrawingDelay is set.
 */
using System;
using System.Diagnostics;

namespace devDept.Eyeshot
{
    public class TurboSettings : ITurboSettings
    {
        #region Fields

        /// <summary>
        /// No int exceeds int.MaxValue, so Enabled stays false until this is lowered.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int maxComplexity = int.MaxValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        operatingType operatingMode = operatingType.GeometryAndEdges;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        EventHandler enabledChanged;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int detailedDrawingDelay = 1000;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long lagAmount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int currentComplexity;

        #endregion

        #region Properties

        public int MaxComplexity
        {
            get { return maxComplexity; }
            set { maxComplexity = value; }
        }

        public operatingType OperatingMode
        {
            get { return operatingMode; }
            set { operatingMode = value; }
        }

        public bool Enabled
        {
            get
            {
                // Strict comparison: with a maximum of 1000, a complexity of 1000 gives false and
                // 1001 gives true.
                return (currentComplexity > MaxComplexity);
            }
        }

        public int DetailedDrawingDelay
        {
            get { return detailedDrawingDelay; }
            // Handlers run on every assignment, even when the value is unchanged.
            set { detailedDrawingDelay = value; if (enabledChanged != null) enabledChanged(this, EventArgs.Empty); }
        }

        #endregion

        internal void AddDelayChangedHandler(EventHandler en)
        {
             EventHandler ing;
             EventHandler ed = enabledChanged;
             // CompareExchange returns the value it found. If that differs from ing, another
             // thread changed the field, so the combine is redone on the newer delegate.
             do
             {
                 ing = ed;
                 EventHandler enter = (EventHandler)Delegate.Combine(ing, en);
                 ed = System.Threading.Interlocked.CompareExchange<EventHandler>(ref enabledChanged, enter, ing);
             } while (ed != ing);
        }

        internal void RemoveDelayChangedHandler(EventHandler en)
        {
             EventHandler ing;
             EventHandler ed = enabledChanged;
             // Same retry loop as when adding, using Delegate.Remove.
             do
             {
                 ing = ed;
                 EventHandler exit = (EventHandler)Delegate.Remove(ing, en);
                 ed = System.Threading.Interlocked.CompareExchange<EventHandler>(ref enabledChanged, exit, ing);
             } while (ed != ing);
        }

        public long Lag
        {
            get { return lagAmount; }
        }
    }
}
