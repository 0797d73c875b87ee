namespace devDept.Eyeshot
{
    /// <summary>
    /// When the center of rotation of the 3D mouse is drawn.
    /// </summary>
    public enum centerOfRotationVisibilityType
    {
        NeverShow,
        AlwaysShow,
        ShowOnlyWhenMouseIsActive
    }
}
