/*
 * Keeps a list of ProductBindingRule items on top of ContainerBase, with every member forwarding
 * to AsList(), so the base class holds all state.
 */
using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

	[Serializable]
	internal sealed class ElementCollection : ContainerBase
	{
		public ElementCollection() { }
		/// <summary>
		/// The getter casts with as, so a stored element of another type reads back as null instead
		/// of throwing.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Item")]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public ProductBindingRule this[int index] { get { return AsList()[index] as ProductBindingRule; } set { AsList()[index] = value; } }
		public int Add4(ProductBindingRule item) { return AsList().Add(item); }
		/// <summary>
		/// A null array is skipped; otherwise items are appended in array order through Add4.
		/// </summary>
		public void AddRange(ProductBindingRule[] items) { if (items == null) { return; } foreach (ProductBindingRule element in items) { Add4(element); } }
		/// <summary>
		/// Walks the other collection as a plain IEnumerable and appends each element through Add4.
		/// </summary>
		public void AddRange(ElementCollection items) { if (items == null) { return; } foreach (ProductBindingRule element in (IEnumerable)items) { Add4(element); } }
		public void Insert3(int index, ProductBindingRule item) { AsList().Insert(index, item); }
		public void Remove3(ProductBindingRule item) { AsList().Remove(item); }
		public void CopyTo3(ProductBindingRule[] array, int index) { AsList().CopyTo(array, index); }
		public int IndexOf3(ProductBindingRule item) { return AsList().IndexOf(item); }
		public bool Contains3(ProductBindingRule item) { return AsList().Contains(item); }
		/// <summary>
		/// Adds no cleanup of its own and leaves disposal to ContainerBase.
		/// </summary>
		protected override void Dispose(bool disposing) { base.Dispose(disposing); }
	}
