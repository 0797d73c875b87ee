using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Graphics
{
	[Serializable]
	internal sealed class ElementCollection : ContainerBase
	{
		public ElementCollection() { }
		[System.Runtime.CompilerServices.IndexerName("Item")]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Element this[int index] { get { return GetInnerList()[index] as Element; } set { GetInnerList()[index] = value; } }
		public int Add4(Element item) { return GetInnerList().Add(item); }
		/// <summary>
		/// A null array is ignored rather than rejected, leaving the collection unchanged.
		/// </summary>
		public void AddRange(Element[] items) { if (items == null) { return; } foreach (Element element in items) { Add4(element); } }
		/// <summary>
		/// Iterates the source as a plain IEnumerable and re-adds each item through Add4, so
		/// passing this same collection would modify it while enumerating it.
		/// </summary>
		public void AddRange(ElementCollection items) { if (items == null) { return; } foreach (Element element in (IEnumerable)items) { Add4(element); } }
		public void Insert3(int index, Element item) { GetInnerList().Insert(index, item); }
		public void Remove3(Element item) { GetInnerList().Remove(item); }
		public void CopyTo3(Element[] array, int index) { GetInnerList().CopyTo(array, index); }
		public int IndexOf3(Element item) { return GetInnerList().IndexOf(item); }
		public bool Contains3(Element item) { return GetInnerList().Contains(item); }
		protected override void Dispose(bool disposing) { base.Dispose(disposing); }
	}
}
