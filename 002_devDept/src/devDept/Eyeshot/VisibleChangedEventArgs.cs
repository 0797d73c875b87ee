using System;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Arguments of the VisibleChanged event of INotifyVisibleChanged.
    /// </summary>
    public class VisibleChangedEventArgs : EventArgs
    {
    }
}
