using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Security.Permissions;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Linq;
using devDept.Graphics.Shaders;

internal enum ResultCode
{
	Unknown = 0,
	Success = 1,
	Failure = 2,
	Incomplete = 3,
	NotShown = 4,
	Retry = 5,
	Closed = 6,
	/// <summary>
	/// A flag value kept far above the plain codes so it can be OR-ed onto one of them.
	/// </summary>
	DontReshowPanel = 0x80000,
}
