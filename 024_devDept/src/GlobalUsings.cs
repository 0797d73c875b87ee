// The DXGI pixel-format enumeration, which the native structs and format tables here name ColorValue3.
global using ColorValue3 = SharpDX.DXGI.Format;
