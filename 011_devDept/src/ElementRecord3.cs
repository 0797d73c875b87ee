using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ElementRecord3 {
	public HeaderRecord Owner;
	public Frame2 Descriptor;
	public ushort Index;
	public string Label;

	public ElementRecord3() {
	}
}
