#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps the fields in the declared order for any marshalling of this class.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class Archive
{
  public uint Version;
  public IndexRange[] Ranges;
  public uint SectionCount;
  public Fragment[] Fragments;
  public uint Size;
  public string Title;
}
