/// <summary>
/// A drawing-file record as the readers and writers pass it along.
/// </summary>
internal sealed class dje_zLARSYF9AL5VDK85GZRDVV_ejd
{
}
