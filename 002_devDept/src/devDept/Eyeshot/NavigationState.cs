namespace devDept.Eyeshot
{
    /// <summary>
    /// A keyboard navigation under way: the camera it moves, the keys held and the length of the
    /// next step.
    /// </summary>
    internal sealed class NavigationState
    {
        internal Camera Camera;

        internal PressedKeys Keys;

        internal double Speed;
    }
}
