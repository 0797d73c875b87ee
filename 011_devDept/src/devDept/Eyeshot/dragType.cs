namespace devDept.Eyeshot
{
    /// <summary>
    /// How a dragged component may move: Free (the default) frees its translation and rotation,
    /// TranslationOnly only its translation, RotationOnly only its rotation.
    /// </summary>
    public enum dragType
    {
        Free = 0,
        TranslationOnly = 1,
        RotationOnly = 2
    }
}
