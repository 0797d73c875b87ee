/*
 * Groups entities with a non-blank layer into segments, once for each of three categories, where
 * each category buckets entities by a rounded value taken from their bounding box.
 * ClusterByCategory runs GetSections for the categories in parallel and gathers one list per
 * category. GetSections drops small buckets, splits a bucket wherever another entity straddles its
 * key, and turns each piece into a segment.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal static class ClusterBuilder {
    /// <summary>
    /// Each entry pairs a category with its bucket key, rounded to whole units, so Front values 9.6
    /// and 10.4 share key 10.
    /// </summary>
    private static readonly Tuple<Category2, Func<PdfRectangle, double>>[] RequiredDetails = {
        Tuple.Create(Category2.Front, (Func<PdfRectangle, double>) (bb => Math.Round(bb.Front, 0))),
        Tuple.Create(Category2.Back, (Func<PdfRectangle, double>) (bb => Math.Round(bb.Front + bb.Depth / 2, 0))),
        Tuple.Create(Category2.Side, (Func<PdfRectangle, double>) (bb => Math.Round(bb.Back, 0)))
    };
    public static IReadOnlyDictionary<Category2, List<LineSegment>> ClusterByCategory(IEnumerable<ResourceSource> entities, int minimumSectionObjects, int maxDegree) {
        if (minimumSectionObjects < 0) {
            throw new ArgumentException(ResourceStrings.GetString(984733209), ResourceStrings.GetString(984733377));
        }
        IEnumerable<ResourceSource> sectionableEntities = entities.Where(e => e.LayerId.Trim() != "");
        var results = new ConcurrentDictionary<Category2, List<LineSegment>>();
        ParallelOptions parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = maxDegree };
        Parallel.ForEach(RequiredDetails, parallelOptions, tuple => {
            // Each category occurs once in RequiredDetails, so no TryAdd here meets an existing
            // key.
            results.TryAdd(tuple.Item1, GetSections(sectionableEntities, tuple.Item2, minimumSectionObjects));
        });
        return results.ToDictionary(g => g.Key, g => g.Value);
    }

    private static List<LineSegment> GetSections(IEnumerable<ResourceSource> entities, Func<PdfRectangle, double> getter, int minimumSectionObjects) {
        // Buckets smaller than minimumSectionObjects are dropped; with a minimum of zero every
        // bucket stays.
        var groupings = entities.GroupBy(e => getter(e.BoundingBox)).Where(g => g.Count() >= minimumSectionObjects).ToDictionary(g => g.Key, g => g.ToList());
        var output = new Dictionary<double, List<List<ResourceSource>>>();
        foreach (var grouping in groupings) {
            var orderedItems = grouping.Value.OrderBy(e => e.BoundingBox.Right).ToList();
            output.Add(grouping.Key, new List<List<ResourceSource>>());

            // Breakers are other entities whose Front-to-Back span contains the key and whose
            // Right exceeds the bucket's smallest Right while their Left is below its largest
            // Left.
            var besideItems = entities.Except(grouping.Value).Where(e => e.BoundingBox.Front < grouping.Key && e.BoundingBox.Back > grouping.Key).Where(f => f.BoundingBox.Right > grouping.Value.Min(c => c.BoundingBox.Right) && f.BoundingBox.Left < grouping.Value.Max(e => e.BoundingBox.Left)).OrderBy(e => e.BoundingBox.Right).ToList();
            if (besideItems.Count > 0) {
                foreach (var item in besideItems) {
                    // Taking breakers in Right order, members left of each breaker's Right form a
                    // piece and leave the remainder, and pieces under the minimum are discarded.
                    var elementsBefore = orderedItems.Where(targetItem => targetItem.BoundingBox.Left < item.BoundingBox.Right).ToList();
                    if(elementsBefore.Count > 0 && elementsBefore.Count >= minimumSectionObjects){
                        output[grouping.Key].Add(elementsBefore);
                    }
                    orderedItems = orderedItems.Except(elementsBefore).ToList();
                }
                if (orderedItems.Count > 0 && orderedItems.Count >= minimumSectionObjects) {
                    output[grouping.Key].Add(orderedItems);
                }
            }
            else {
                output[grouping.Key].Add(orderedItems);
            }
        }
        // Each piece becomes a segment built from the key, its smallest Right, the key again and
        // its largest Left.
        return output.SelectMany(g => g.Value.Select(members => new LineSegment(g.Key, members.Min(e => e.BoundingBox.Right), g.Key, members.Max(e => e.BoundingBox.Left)))).ToList();
    }
}
