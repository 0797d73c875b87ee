/// <summary>
/// Windows family codes where related members share a base, such as 96 and 97, and WindowsCE is 16
/// though listed late.
/// </summary>
internal enum WindowsFamily
{
  NotSet = 0,
  Windows32s = 48,
  Windows9x = 64,
  WindowsNT = 65,
  Windows2000 = 80,
  WindowsXP = 81,
  Windows2003 = 82,
  WindowsVista = 96,
  Windows2008 = 97,
  Windows7 = 112,
  Windows8 = 128,
  Windows2012 = 129,
  WindowsCE = 16,
  Windows10 = 256,
  Windows2016 = 257,
  Unknown = 4096,
}
