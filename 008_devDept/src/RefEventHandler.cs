using System;
using System.Collections.Generic;

/// <summary>
/// The argument is passed by reference so that handlers can change it in place, and later handlers
/// see those changes.
/// </summary>
internal delegate void RefEventHandler<T>(object sender, ref T e);
