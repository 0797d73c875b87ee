using System.Runtime.CompilerServices;

namespace devDept.Eyeshot.Triangulation
{
    /// <summary>
    /// Represents a scalar field that maps 2D coordinates to a single floating-point value.
    /// </summary>
    /// <param name="x">The x-coordinate in 2D space to be evaluated.</param>
    /// <param name="y">The y-coordinate in 2D space to be evaluated.</param>
    /// <returns>A floating-point value representing the result of the scalar field evaluation at the given 2D coordinates (x, y).</returns>
    public delegate float ScalarField2D(float x, float y);

    /// <summary>
    /// Represents a vector field that maps 3D coordinates to a single floating-point value.
    /// </summary>
    /// <param name="x">The x-coordinate in 3D space.</param>
    /// <param name="y">The y-coordinate in 3D space.</param>
    /// <param name="z">The z-coordinate in 3D space.</param>
    /// <returns>A floating-point value representing the result of the vector field evaluation at the given 3D coordinates.</returns>
    public delegate float ScalarField3D(float x, float y, float z);
}

namespace devDept.Eyeshot.Triangulation.Dicom
{
    /// <exclude />
    public enum DicomVersion
    {
        /// <exclude />
        NotDicom = 0,
        /// <exclude />
        Dicom3 = 1,
        /// <exclude />
        DicomOldType = 2,
        /// <exclude />
        DicomUnknownTransferSyntax = 3
    }
}
