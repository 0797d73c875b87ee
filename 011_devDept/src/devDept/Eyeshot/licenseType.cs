namespace devDept.Eyeshot
{
    /// <summary>
    /// Product editions in rising order: a feature that requires an edition is refused to a
    /// licensed edition below it, while None and Trial are not ranked.
    /// </summary>
    public enum licenseType : byte
    {
        None = 0,
        Trial = 1,
        Pro = 2,
        Ultimate = 3,
        Fem = 4
    }
}
