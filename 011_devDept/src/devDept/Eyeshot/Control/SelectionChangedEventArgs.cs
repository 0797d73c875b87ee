using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System.Diagnostics;
using System;

namespace devDept.Eyeshot.Control
{
	/// <summary>Provides selection changed event data.</summary>
	public class SelectionChangedEventArgs : EventArgs
	{
		#region Constructor 

		/// <summary>Initializes a new instance of the Eyeshot.SelectionChangedEventArgs class.</summary>
        public SelectionChangedEventArgs ()
		{
			// Both lists are always created, so handlers can iterate them without null checks.
			AddedItems = new List<SelectedItem>();
			RemovedItems = new List<SelectedItem>();
		}

        /// <summary>Initializes a new instance of the Eyeshot.SelectionChangedEventArgs class.</summary>
        public SelectionChangedEventArgs(Int32[] added, Int32[] removed, IWorkspace ws) : this(added, removed, ws.Document)
        {
        }

		/// <summary>Initializes a new instance of the Eyeshot.SelectionChangedEventArgs class.</summary>
		public SelectionChangedEventArgs(Int32[] added, Int32[] removed, Document document) : this()
		{
			// Each index is looked up in document.Entities, so an index out of range throws. A
			// null array just leaves that list empty.
			if (added != null)
			{
				for (int i = 0; i < added.Length; i++)
				{
					// The cast throws if the entity at that index does not implement
					// ISelectableItem.
					AddedItems.Add(new SelectedItem((ISelectableItem)document.Entities[added[i]]));
				}
			}

			if (removed != null)
			{
				for (int i = 0; i < removed.Length; i++)
				{
					RemovedItems.Add(new SelectedItem((ISelectableItem)document.Entities[removed[i]]));
				}
			}
		}


		/// <summary>Initializes a new instance of the Eyeshot.SelectionChangedEventArgs class.</summary>
		public SelectionChangedEventArgs(IEnumerable<SelectedItem> added, IEnumerable<SelectedItem> removed) : this()
		{
			// The items are copied into the existing lists; the sequences passed in are not kept.
			if (added != null)
				AddedItems.AddRange(added);

			if (removed != null)
				RemovedItems.AddRange(removed);
		}


		#endregion



		#region Properties
		/// <summary>Gets or sets the list of <see cref="Eyeshot.SelectedItem">selected items</see>.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public List<SelectedItem> AddedItems { get; set; }



		/// <summary>Gets or sets the list of unselected <see cref="Eyeshot.SelectedItem">selected items</see>.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public List<SelectedItem> RemovedItems { get; set; }
		#endregion

		/// <exclude/>
		public void Clear()
		{
			AddedItems.Clear();
			RemovedItems.Clear();
		}

		/// <exclude/>
		internal void SetItems(IList<SelectedItem> added, IList<SelectedItem> removed)
		{
			// Clears first, so the previous contents are replaced rather than appended to. Unlike
			// the constructors, null lists are not accepted here.
			Clear();
			AddedItems.AddRange(added);			
			RemovedItems.AddRange(removed);			
		}
	}
}
