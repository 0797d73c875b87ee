/*
 * Typed access to ActivationProfile objects kept in the inner list of WithEventsCollection, with
 * lookup by index or by reference id.
 */
using System;
namespace ZaltaVex.Licensing.v5
{
	[System.Serializable()]
	internal sealed class ActivationProfileCollection : WithEventsCollection
	{
		public ActivationProfileCollection() : base() {}
		public ActivationProfile this[int index] {
			get {
				// The as cast yields null for an element that is not an ActivationProfile.
				return GetInnerList()[index] as ActivationProfile;
			}
			set {
				GetInnerList()[index] = value;
			}
		}

		/// <summary>
		/// Parses the id and scans in list order, returning the first profile with that reference
		/// id, or null when none matches.
		/// </summary>
		public ActivationProfile this[string referenceId] {
			get {
				int refId = Utility.Parse(referenceId);
				foreach (ActivationProfile profile in this) {
					if (profile.GetReferenceId() == refId) {
						return profile;
					}
				}

				return null;
			}
		}

		public int Add(ActivationProfile value) {
			return GetInnerList().Add(value);
		}

		/// <summary>
		/// A null array is ignored; each element is added in order through Add.
		/// </summary>
		public void AddRange(ActivationProfile[] value) {
			if (value == null) {
				return;
			}

			foreach (ActivationProfile profile in value)
			{
				Add(profile);
			}
		}

		public void AddRange(ActivationProfileCollection value) {
			if (value == null) {
				return;
			}

			foreach (ActivationProfile profile in value)
			{
				Add(profile);
			}
		}

		public void Insert(int index, ActivationProfile value) {
			GetInnerList().Insert(index, value);
		}

		public void Remove(ActivationProfile value) {
			GetInnerList().Remove(value);
		}

		public void CopyTo(ActivationProfile[] array, int index) {
			GetInnerList().CopyTo(array, index);
		}

		public int IndexOf(ActivationProfile value) {
			return GetInnerList().IndexOf(value);
		}

		public bool Contains(ActivationProfile value) {
			return GetInnerList().Contains(value);
		}
	}
}
