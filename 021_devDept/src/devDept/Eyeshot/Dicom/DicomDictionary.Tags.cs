using System;
using System.Collections.Generic;
using System.Globalization;

namespace devDept.Eyeshot.Dicom
{
    public partial class DicomDictionary
    {
        /// <summary>
        /// The data elements the DICOM readers name: tag (group in the high word, element in the low
        /// one), value representation and name.
        /// </summary>
        private static readonly Dictionary<uint, KeyValuePair<string, string>> tags = new Dictionary<uint, KeyValuePair<string, string>>
        {
            { 0x00020000, Entry("UL", "File Meta Information Group Length") },
            { 0x00020001, Entry("OB", "File Meta Information Version") },
            { 0x00020002, Entry("UI", "Media Storage SOP Class UID") },
            { 0x00020003, Entry("UI", "Media Storage SOP Instance UID") },
            { 0x00020010, Entry("UI", "Transfer Syntax UID") },
            { 0x00020012, Entry("UI", "Implementation Class UID") },
            { 0x00080016, Entry("UI", "SOP Class UID") },
            { 0x00080018, Entry("UI", "SOP Instance UID") },
            { 0x00080060, Entry("CS", "Modality") },
            { 0x00100010, Entry("PN", "Patient's Name") },
            { 0x00180050, Entry("DS", "Slice Thickness") },
            { 0x00180088, Entry("DS", "Spacing Between Slices") },
            { 0x0020000D, Entry("UI", "Study Instance UID") },
            { 0x0020000E, Entry("UI", "Series Instance UID") },
            { 0x00200013, Entry("IS", "Instance Number") },
            { 0x00200032, Entry("DS", "Image Position (Patient)") },
            { 0x00200037, Entry("DS", "Image Orientation (Patient)") },
            { 0x00280002, Entry("US", "Samples per Pixel") },
            { 0x00280004, Entry("CS", "Photometric Interpretation") },
            { 0x00280006, Entry("US", "Planar Configuration") },
            { 0x00280008, Entry("IS", "Number of Frames") },
            { 0x00280010, Entry("US", "Rows") },
            { 0x00280011, Entry("US", "Columns") },
            { 0x00280030, Entry("DS", "Pixel Spacing") },
            { 0x00280100, Entry("US", "Bits Allocated") },
            { 0x00280101, Entry("US", "Bits Stored") },
            { 0x00280102, Entry("US", "High Bit") },
            { 0x00280103, Entry("US", "Pixel Representation") },
            { 0x00281050, Entry("DS", "Window Center") },
            { 0x00281051, Entry("DS", "Window Width") },
            { 0x00281052, Entry("DS", "Rescale Intercept") },
            { 0x00281053, Entry("DS", "Rescale Slope") },
            { 0x00281201, Entry("OW", "Red Palette Color Lookup Table Data") },
            { 0x00281202, Entry("OW", "Green Palette Color Lookup Table Data") },
            { 0x00281203, Entry("OW", "Blue Palette Color Lookup Table Data") },
            { 0x7FE00010, Entry("OW", "Pixel Data") },
        };

        private static KeyValuePair<string, string> Entry(string vr, string name)
        {
            return new KeyValuePair<string, string>(vr, name);
        }

        /// <summary>
        /// The text of a tag, as the readers key the elements: "(GGGG,EEEE)" in hexadecimal.
        /// </summary>
        public static string FormatTag(uint tag)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:X4},{1:X4})", tag >> 16, tag & 0xFFFF);
        }

        /// <summary>
        /// The tag of a text made by <see cref="FormatTag"/>: its eight hexadecimal digits; 0 when it
        /// has not eight.
        /// </summary>
        public static uint ParseTag(string tag)
        {
            string digits = string.Empty;
            foreach (char c in tag ?? string.Empty)
            {
                if (Uri.IsHexDigit(c))
                    digits += c;
            }

            return digits.Length == 8 ? uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// The value representation of a tag given as text; "UN" (unknown) for a tag not in the
        /// dictionary.
        /// </summary>
        public static string GetVR(string tag)
        {
            return tags.TryGetValue(ParseTag(tag), out KeyValuePair<string, string> entry) ? entry.Key : "UN";
        }

        /// <summary>
        /// The name of a tag given as text; "Unknown" for a tag not in the dictionary.
        /// </summary>
        public static string GetTagName(string tag)
        {
            return tags.TryGetValue(ParseTag(tag), out KeyValuePair<string, string> entry) ? entry.Value : "Unknown";
        }
    }
}
