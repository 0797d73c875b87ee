/*
 * Loads a stack of raw slice files as 16-bit volume data and can render one file as a grayscale
 * preview. Each file is read as rows of big-endian two-byte samples into a byte grid. That grid is
 * then either packed into the ushort pixel array of a PictureData, or windowed into one byte per
 * sample and copied into a 24-bit bitmap. DoWork loads every file with progress reports, then
 * hands over to the base class only if the work was not cancelled. The column and row counts given
 * to the constructor size every slice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Control.Dicom;
using devDept.Eyeshot.Triangulation;
using devDept.Geometry;

internal sealed class VolumeSliceRenderer : VolumeRenderingBase<ushort>
{
    public VolumeSliceRenderer(string[] fileNames, Point3D center, int numberOfFrames, float width, int depth, float height, int rows, float thickness, ScalarField3D scalarField, int columnsCount, int rowsCount) : base(fileNames, center, numberOfFrames, width, depth, height, rows, thickness, scalarField)
    {
        SetColumns(columnsCount);
        SetRows(rowsCount);
    }
    /// <summary>
    /// The shorter overloads supply Point3D.Origin as center, a null scalar field, or both, and all
    /// end at the first constructor.
    /// </summary>
    public VolumeSliceRenderer(string[] fileNames, int numberOfFrames, float width, int depth, float height, int rows, float thickness, ScalarField3D scalarField, int columnsCount, int rowsCount) : this(fileNames, Point3D.Origin, numberOfFrames, width, depth, height, rows, thickness, scalarField, columnsCount, rowsCount)
    {
    }
    public VolumeSliceRenderer(string[] fileNames, Point3D center, int numberOfFrames, float width, int depth, float height, int rows, float thickness, int columnsCount, int rowsCount) : this(fileNames, center, numberOfFrames, width, depth, height, rows, thickness, (ScalarField3D)null, columnsCount, rowsCount)
    {
    }
    public VolumeSliceRenderer(string[] fileNames, int numberOfFrames, float width, int depth, float height, int rows, float thickness, int columnsCount, int rowsCount) : this(fileNames, Point3D.Origin, numberOfFrames, width, depth, height, rows, thickness, (ScalarField3D)null, columnsCount, rowsCount)
    {
    }
    /// <summary>
    /// Set once by the constructor and used to size and read every slice in DoWork.
    /// </summary>
    private int columns;
    private int rows;
    private int GetColumns()
    {
        return columns;
    }
    private void SetColumns(int value)
    {
        columns = value;
    }
    private int GetRows()
    {
        return rows;
    }
    private void SetRows(int value)
    {
        rows = value;
    }
    private void LoadSlice(string fileName, int columnsCount, int rowsCount, ushort[,] existingData)
    {
        // ReadRawData takes rows before columns, the reverse of this method's parameter order.
        byte[,] data = ReadRawData(fileName, rowsCount, columnsCount);
        for (int row = 0; row < data.GetLength(0); row++)
        {
            int byteIndex = 0;
            // Each row holds two bytes per column, so the loop runs once per column and byteIndex
            // steps by two.
            for (int i = 0; i < (data.GetLength(1) / 2); i++)
            {
                // Left-to-right evaluation makes the first byte the high one: 0x01 then 0x2C gives
                // 300.
                existingData[row, i] = (ushort)((data[row, byteIndex++] << 8) | data[row, byteIndex++]);
            }
        }
    }
    private static byte[,] ReadRawData(string filePath, int imageRows, int imageColumns)
    {
        // Reading starts at the first byte of the file with no header skipped; at end of file
        // ReadByte returns -1, which the byte cast turns into 255.
        var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        // Two bytes per column, so 512 columns give 1024 bytes per row.
        var result = new byte[imageRows, imageColumns * 2];
        for (int i = 0; i < imageRows; i++)
        {
            int byteIndex = 0;
            for (int column = 0; column < imageColumns; column++)
            {
                byte high = (byte)stream.ReadByte();
                byte low = (byte)stream.ReadByte();
                result[i, byteIndex++] = high;
                result[i, byteIndex++] = low;
            }
        }
        stream.Close();
        return result;
    }
    public static Bitmap CreatePreviewBitmap(string fileName, int imgCols, int imgRows, int imageCenter, int imageWidth)
    {
        byte[,] data = ReadRawData(fileName, imgRows, imgCols);
        var result = new Bitmap(imgCols, imgRows, PixelFormat.Format24bppRgb);
        BitmapData bmData = result.LockBits(new Rectangle(0, 0, imgCols, imgRows), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
        // One gray byte is produced for each sample, written three times per pixel to fill the
        // 24-bit format.
        byte[] pixels = ApplyWindowToBytes(data, imageCenter, imageWidth);
        int columnsCount = data.GetLength(1) / 2;
        for (int row = 0; row < data.GetLength(0); row++)
        {
            // Copies row by row because Stride can exceed columns times 3 when rows are padded:
            // 101 columns need 303 bytes, but the stride is 304.
            Marshal.Copy(pixels, row * columnsCount * 3, IntPtr.Add(bmData.Scan0, row * bmData.Stride), columnsCount * 3);
        }
        result.UnlockBits(bmData);
        return result;
    }
    internal static byte[] ApplyWindowToBytes(byte[,] data, int center, int width)
    {
        // Lower edge of the window: center 40 and width 400 give -160; the integer division halves
        // width rounding toward zero.
        int lower = center - (width / 2);
        int rowsCount = data.GetLength(0);
        int columnsCount = data.GetLength(1) / 2;
        byte[] pixels = new byte[rowsCount * columnsCount * 3];
        int index = 0;
        for (int row = 0; row < rowsCount; row++)
        {
            int byteIndex = 0;
            for (int column = 0; column < columnsCount; column++)
            {
                // The same byte goes into all three channels, giving a gray pixel.
                byte value = CtSliceInfo.MapToByte((data[row, byteIndex++] << 8) | data[row, byteIndex++], lower, width);
                pixels[index++] = value;
                pixels[index++] = value;
                pixels[index++] = value;
            }
        }
        return pixels;
    }
    public override void DoWork(BackgroundWorker bgw, DoWorkEventArgs e)
    {
        // A new array on every call, with one PictureData per file sized by the constructor's
        // columns and rows.
        Pictures = new PictureData<ushort>[FileNames.Length];
        UpdateProgress(0, FileNames.Length, LoadingFilesText, bgw, false);
        for (int i = 0; i < FileNames.Length; i++)
        {
            Pictures[i] = new PictureData<ushort>(GetColumns(), GetRows());
            LoadSlice(FileNames[i], GetColumns(), GetRows(), Pictures[i].Pixels);
            UpdateProgressAndCheckCancelled(i, FileNames.Length, LoadingFilesText, bgw, e, false);
        }
        // The base step runs only when the loop finished without cancellation.
        if (!Cancelled(bgw, e))
        {
            base.DoWork(bgw, e);
        }
    }
}
