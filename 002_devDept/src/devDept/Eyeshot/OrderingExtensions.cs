/*
 * Two SortByKeys overloads order rows and elements by position. The first item's alignment applies
 * to the whole set only when every item shares it. Each of the four fixed alignments sorts on one
 * coordinate. Any other alignment, including a mixed set, sorts by the quadrant of the average
 * rotation. The input is enumerated several times, so it should be a sequence that gives the same
 * items each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Eyeshot
{
	#pragma warning disable 1591

	internal static class OrderingExtensions
	{
		#region Extension Methods

		public static List<SourceRow> SortByKeys(this IEnumerable<SourceRow> rows)
		{
			// With zero items or one item, a list copy is returned without reading any alignment
			// or rotation.
			if (rows.Count() <= 1)
			{
				return rows.ToList();
			}

			//sort the data according to the plane the dimension is placed on
			Alignment alignment = rows.First().ztj();

			// A single differing item collapses the alignment to aeg, which then falls through the
			// switch to the rotation rule.
			if (alignment != Alignment.aeg)
			{
				foreach (SourceRow item in rows)
				{
					if (item.ztj() != alignment)
					{
						alignment = Alignment.aeg;
						break;
					}
				}
			}


			switch (alignment)
			{
				case Alignment.zew:
					return rows.OrderBy(r => r.ztk().BottomLeft.X).ToList();
				case Alignment.zex:
					return rows.OrderByDescending(r => r.ztk().BottomLeft.X).ToList();
				case Alignment.zey:
					return rows.OrderByDescending(r => r.ztk().BottomLeft.Y).ToList();
				case Alignment.zez:
					return rows.OrderBy(r => r.ztk().BottomLeft.Y).ToList();
			}

			//check the angle between the x axis and the average between the points
			double average = rows.Average(r => r.ztk().Rotation);

			// The average is NaN if any rotation is NaN, so a single bad rotation is enough to
			// stop the sort.
			if (double.IsNaN(average))
			{
				throw new NotFiniteNumberException(StringTable.plg(-908905535), average);
			}

			// For example, rotations of 30 and 60 average to 45, so items sort by X and then Y,
			// both ascending. An average of exactly 0 falls in the last band.
			if (0 < average && average <= 90)
			{
				//sort points by x and then y
				return rows.OrderBy(r => r.ztk().BottomLeft.X).ThenBy(r => r.ztk().BottomLeft.Y).ToList();
			}
			else if (90 < average && average <= 180)
			{
				//sort points by x and then y
				return rows.OrderByDescending(r => r.ztk().BottomLeft.X).ThenBy(r => r.ztk().BottomLeft.Y).ToList();
			}
			else if (-180 < average && average <= -90)
			{
				//sort points by x and then y
				return rows.OrderByDescending(r => r.ztk().BottomLeft.X).ThenByDescending(r => r.ztk().BottomLeft.Y).ToList();
			}
			else if (-90 < average && average <= 0)
			{
				//sort points by x and then y
				return rows.OrderBy(r => r.ztk().BottomLeft.X).ThenByDescending(r => r.ztk().BottomLeft.Y).ToList();
			}
			else
			{
                // This is reached when the average is at or below -180 or above 180.
                throw new ArgumentException(StringTable.plg(-908905871), StringTable.plg(-908905827));
			}
        }


        /// <summary>
        /// This has the same structure as the first overload, but each case maps to different keys.
        /// For example, zew sorts by Y descending here, while the first overload sorts by X
        /// ascending.
        /// </summary>
        public static IReadOnlyList<Element3> SortByKeys(this IEnumerable<Element3> elements)
        {
            if (elements.Count() <= 1)
            {
                return elements.ToList();
            }

            Alignment alignment = elements.First().gnv();

            if (alignment != Alignment.aeg)
            {
                foreach (Element3 item in elements)
                {
                    if (item.gnv() != alignment)
                    {
                        alignment = Alignment.aeg;
                        break;
                    }
                }
            }

            switch (alignment)
            {
                case Alignment.zew:
                    return elements.OrderByDescending(m => m.gnw().BottomLeft.Y).ToList();
                case Alignment.zex:
                    return elements.OrderBy(m => m.gnw().BottomLeft.Y).ToList();
                case Alignment.zey:
                    return elements.OrderByDescending(m => m.gnw().BottomLeft.X).ToList();
                case Alignment.zez:
                    return elements.OrderBy(m => m.gnw().BottomLeft.X).ToList();
            }

            //check the angle between the x axis and the average between the points
            double average = elements.Average(m => m.gnw().Rotation);
            if (double.IsNaN(average))
            {
                throw new NotFiniteNumberException(StringTable.plg(-908905844), average);
            }

            // For example, an average of 45 sorts by Y descending and then X ascending. An average
            // of 120 sorts by X and then Y, both ascending.
            if (0 < average && average <= 90)
            {
                return elements.OrderByDescending(m => m.gnw().BottomLeft.Y).ThenBy(m => m.gnw().BottomLeft.X).ToList();
            }
            else if (90 < average && average <= 180)
            {
                //sort points by x and then y
                return elements.OrderBy(m => m.gnw().BottomLeft.X).ThenBy(m => m.gnw().BottomLeft.Y).ToList();
            }
            else if (-180 < average && average <= -90)
            {
                return elements.OrderBy(m => m.gnw().BottomLeft.Y).ThenByDescending(m => m.gnw().BottomLeft.X).ToList();
            }
            else if (-90 < average && average <= 0)
            {
                //sort points by x and then y
                return elements.OrderByDescending(m => m.gnw().BottomLeft.X).ThenByDescending(m => m.gnw().BottomLeft.Y).ToList();
            }
            else
            {
                throw new ArgumentException(StringTable.plg(-908906180), StringTable.plg(-908905827));
            }
        }
		#endregion
	}

	#pragma warning restore 1591
}
