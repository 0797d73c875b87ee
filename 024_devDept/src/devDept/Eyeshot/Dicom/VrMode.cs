namespace devDept.Eyeshot.Dicom
{
    /// <summary>
    /// How the data elements of a DICOM file give their value representation: written beside the
    /// tag (explicit) or known from the tag through the dictionary (implicit).
    /// </summary>
    internal enum VrMode
    {
        Explicit,
        Implicit
    }
}
