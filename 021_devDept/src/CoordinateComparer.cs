/*
 * Orders graphics elements by width index, then by pattern index, and returns 0 only when both
 * indices match.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class CoordinateComparer : IComparer<GfxElement> {
 public CoordinateComparer() {}

 public int Compare(GfxElement a, GfxElement b) {
  if(a.WidthIndex < b.WidthIndex) {
   return -1;
  }
  if(a.WidthIndex > b.WidthIndex) {
   return 1;
  }
  if(a.PatternIndex < b.PatternIndex) {
   return -1;
  }
  if(a.PatternIndex > b.PatternIndex) {
   return 1;
  }
  return 0;
 }
}
