/*
 * Abstracts CDT output; components call WriteLine with a function id and values, as Stud and
 * Subassembly do.
 */
namespace Obnevex.LibCDT
{
    public interface ICDTWriter
    {
        void WriteLine(string functionId, params object[] values);
        void WriteLineUnsafe(string value);
        void WriteLine(string value);
        void WriteEnd();
        void WriteLine(string header, string value);
        void WriteIfValue(string header, string value);
        void WriteEmptyLines(int count);
    }
}
