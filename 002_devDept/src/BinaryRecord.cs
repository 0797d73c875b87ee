/*
 * Holds one record: a mesh, a flag word, a name, float rows, a scalar, three int arrays and an
 * extra row array that is present only when flag bit 1 is set. Read builds it field by field.
 * CloneUnder rebuilds it under a new parent and clones its children recursively. The size
 * overrides delegate to the mesh.
 */
using System.Runtime.CompilerServices;

internal sealed class BinaryRecord : ElementNode
{
	private MeshData mesh;

	private int flags;

	private string name;

	private float[][] rows;

	private float scalar;

	private int[] firstIndices;

	private int[] secondIndices;

	private int[] thirdIndices;

	private float[][] optionalRows;

	public BinaryRecord(MeshData mesh, int flags, string name, float[][] rows, float scalar, int[] firstIndices, int[] secondIndices, int[] thirdIndices, float[][] optionalRows)
	{
		this.mesh = mesh;
		this.flags = flags;
		this.name = name;
		this.rows = rows;
		this.scalar = scalar;
		this.firstIndices = firstIndices;
		this.secondIndices = secondIndices;
		this.thirdIndices = thirdIndices;
		this.optionalRows = optionalRows;
	}

	[SpecialName]
	public sealed override int __nceea74903f47e916cd254066()
	{
		return mesh.__nceea74903f47e916cd254066();
	}

	[SpecialName]
	public sealed override int[] GetSizes()
	{
		return mesh.GetSizes();
	}

	[SpecialName]
	public sealed override int[] __n6fa2446db74ac40f256feab7()
	{
		return mesh.__n6fa2446db74ac40f256feab7();
	}

	public string GetName()
	{
		return name;
	}

	public sealed override ElementNode CloneUnder(ElementNode parent)
	{
		// Each array goes through ArrayCopier.qdh and the mesh through its own method; flags, name
		// and scalar are passed as they are.
		BinaryRecord obj = new BinaryRecord(mesh.__n238cba3ca4bf0a51f65e695a(), flags, name, ArrayCopier.qdh(rows), scalar, ArrayCopier.qdh(firstIndices), ArrayCopier.qdh(secondIndices), ArrayCopier.qdh(thirdIndices), ArrayCopier.qdh(optionalRows));
		obj.SetDependencies(__n888a3f4e2abfd5b771d994da());
		obj.SetMappings(GetMappings());
		// The parent is set first, and each child is cloned with the new record as its parent.
		obj.__nd38bcc2a5488baeca05165db(parent);
		foreach (ElementNode item in GetChildren())
		{
			obj.__n7a04a51609de28cedb50aff6(item.CloneUnder(obj));
		}
		return obj;
	}

	public static BinaryRecord Read(DataSource source)
	{
		BinaryReader2 obj = source.__nf763dc8f4f2d6ebe4c0b7b34();
		int num;
		float[][] array2;
		MeshData val = MeshData.lar(source);
		num = obj.wxl();
		string a_2 = obj.wxc();
		float[][] a_3 = obj.wxv();
		float a_4 = obj.wxf();
		int[] a_5 = obj.wxw();
		int[] a_6 = obj.wxw();
		int[] a_7 = obj.wxw();
		array2 = null;
		// When flag bit 1 is clear, nothing more is read and optionalRows stays null.
		if ((num & 1) != 0)
		{
			array2 = obj.wxv();
		}
		return new BinaryRecord(val, num, a_2, a_3, a_4, a_5, a_6, a_7, array2);
	}
}
