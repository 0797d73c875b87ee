/*
 * Holds one record's values: a primary Vector33, a weight, a flags word and a secondary value.
 */
using System;
using System.Numerics;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Geometry;
using System.Text;
using Point3D = devDept.Geometry.Point3D;

internal sealed class Record
{
	public Vector33 primary;
	public double weight;

	public uint flags;

	public dje_zXSQ79KGSD2W8EHME96WBNP9PWP7A_ejd secondary;
}
