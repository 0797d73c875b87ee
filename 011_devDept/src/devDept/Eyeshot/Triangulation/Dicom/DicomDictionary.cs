/*
 * Gives the partial DicomDictionary class a public parameterless constructor that does nothing.
 */
namespace devDept.Eyeshot.Triangulation.Dicom
{
    public partial class DicomDictionary
    {
        public DicomDictionary()
        {
        }
    }
}
