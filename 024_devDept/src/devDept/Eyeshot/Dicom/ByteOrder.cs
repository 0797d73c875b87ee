namespace devDept.Eyeshot.Dicom
{
    /// <summary>
    /// The byte order of the numbers of a DICOM data set.
    /// </summary>
    internal enum ByteOrder
    {
        LittleEndian,
        BigEndian
    }
}
