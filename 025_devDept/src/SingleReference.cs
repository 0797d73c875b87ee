/*
 * Resolves one record index, taken from a call's first integer argument, to a point and passes
 * ClearDirty on to that point.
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



sealed class SingleReference : ParsedRecord
{
   internal PointEntity targetRef;

   private int targetIndex = -1;

   internal SingleReference(FunctionCall call,Dictionary<int,ParsedRecord> records,ref int position,bool flag):
      base(call.Index,call.Name,string.Empty,records,ref position,flag)
   {
      targetIndex = call.GetInt(0,0);
   }

   internal override void ClearDirty(Dictionary<int,ParsedRecord> records,bool flag)
   {
      // If the found record is not a PointEntity, targetRef becomes null; if no record is found,
      // targetRef keeps its old value. The point's own ClearDirty receives the same records and
      // flag.
      var record = FindByIndex(targetIndex,records);

      if (record != null)
      {
         targetRef = record as PointEntity;
         if (targetRef != null)
         {
            targetRef.ClearDirty(records,flag);
         }
      }
   }
}
