/*
 * Treats two KeyedItem values as equal when their adow fields match, and hashes by that field
 * alone.
 */
using System.Collections.Generic;
sealed class KeyedEqualityComparer : IEqualityComparer<KeyedItem> {
	public KeyedEqualityComparer() {
	}
	public bool Equals(KeyedItem first, KeyedItem second) {
		return first.adow == second.adow;
	}
	public int GetHashCode(KeyedItem item) {
		return item.adow.GetHashCode();
	}
}
