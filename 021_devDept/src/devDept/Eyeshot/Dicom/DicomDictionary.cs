/*
 * Gives DicomDictionary a public parameterless constructor whose body runs no setup.
 */
namespace devDept.Eyeshot.Dicom
{
    public partial class DicomDictionary
    {
        public DicomDictionary() {}
    }
}
