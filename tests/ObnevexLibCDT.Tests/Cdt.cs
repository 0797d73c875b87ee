using System.IO;
using System.Text;
using Obnevex.LibCDT;

namespace ObnevexLibCDT.Tests
{
    /// <summary>
    /// Small CDT texts for the tests: one line per element, values in the order the parsers read them.
    /// </summary>
    static class Cdt
    {
        public const string Wall =
            "TS:2400:45:95:0:0:0:C24:2400:mm:T1;\n" +
            "BS:2400:45:95:0:2355:0:C24:2400:mm:B1;\n" +
            "ST:45:2310:95:600:45:0:C24:2310:mm:S1;\n" +
            "MSB:90:2310:95:1200:45:0:M1;\n" +
            "ST:45:2310:95:1200:45:0:C24:2310:mm:S2;\n" +
            "ST:45:2310:95:1245:45:0:C24:2310:mm:S3;\n" +
            "MSE;\n" +
            "SUB:600:1200:95:1800:600:0:W1;\n" +
            "ST:45:1200:95:1800:600:0:C24:1200:mm:S4;\n" +
            "SUE;\n" +
            "BOO1:1200:2400:12:0:0:95:OSB1;\n" +
            "NL:100:0:107:100:1000:107:150:1;\n" +
            "ROB:300:300:107:2;\n" +
            "RL:300:1500:107:12;\n" +
            "ROE;\n" +
            "FST:0:0:107:0:0:57:1:note;\n" +
            "STK:1:2400:1:5;\n";

        public static CDTFile Parse(string text) => CDTFile.Parse(new MemoryStream(Encoding.UTF8.GetBytes(text)));

        public static string Write(CDTFile file)
        {
            var writer = new CDTStringWriter();
            file.Write(writer);
            return writer.ToString().Replace("\r\n", "\n");
        }
    }
}
