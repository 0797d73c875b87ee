/*
 * Resolves a pair of record indexes, read from a call's first two integer arguments, to one line
 * or arc and copies its data into the base record's fields. ClearDirty looks up both indexes again
 * on each call and keeps the first match in this order: first line, second line, first arc, second
 * arc.
 */
using System;




using System.Collections.Generic;



using System.Linq;


using devDept;

using devDept.Eyeshot;





using devDept.Eyeshot.Entities;

using System.Xml.Serialization;


using System.Drawing.Design;

using devDept.Geometry;



sealed class PairedReference : ParsedRecord
{
   internal LineEntity lineRef;

   internal ArcEntity arcRef;

   private int firstIndex = -1;
   private int secondIndex = -1;

   internal PairedReference(FunctionCall call,Dictionary<int,ParsedRecord> records,ref int position,bool flag):
      base(call.Index,call.Name,string.Empty,records,ref position,flag)
   {
      firstIndex = call.GetInt(0,0);
      secondIndex = call.GetInt(1,0);
      // Sized for the three line values that ClearDirty copies.
      values = new double[3];
   }

   /// <summary>
   /// A line fills valueText from Comment and values from uks, ukt and uku; an arc fills only
   /// valueText, from xcg. When neither index resolves to either type, the fields keep their
   /// previous content.
   /// </summary>
   internal override void ClearDirty(Dictionary<int,ParsedRecord> records,bool flag)
   {
      var firstLine = FindByIndex(firstIndex,records) as LineEntity;
      var secondLine = FindByIndex(secondIndex,records) as LineEntity;
      var firstArc = FindByIndex(firstIndex,records) as ArcEntity;
      var secondArc = FindByIndex(secondIndex,records) as ArcEntity;

      if (firstLine != null)
      {
         lineRef = firstLine;
         if (lineRef != null)
         {
            valueText = lineRef.Comment;
            values[0] = lineRef.uks;
            values[1] = lineRef.ukt;
            values[2] = lineRef.uku;
         }
      }
      else if (secondLine != null)
      {
         lineRef = secondLine;
         if (lineRef != null)
         {
            valueText = lineRef.Comment;
            values[0] = lineRef.uks;
            values[1] = lineRef.ukt;
            values[2] = lineRef.uku;
         }
      }
      else if (firstArc != null)
      {
         arcRef = firstArc;
         valueText = arcRef.xcg;
      }
      else if (secondArc != null)
      {
         arcRef = secondArc;
         valueText = arcRef.xcg;
      }
   }
}
