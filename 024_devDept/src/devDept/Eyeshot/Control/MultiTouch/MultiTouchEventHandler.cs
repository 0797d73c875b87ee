namespace devDept.Eyeshot.Control.MultiTouch
{
    /// <summary>
    /// Handles a touch contact going down, moving or going up.
    /// </summary>
    public delegate void MultiTouchEventHandler(object sender, TouchEventArgs e);
}
