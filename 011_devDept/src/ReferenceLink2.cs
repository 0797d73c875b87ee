using devDept.Geometry;
using System;
using System.Collections.Generic;
using devDept.Eyeshot.v2025;

internal sealed class ReferenceLink2 : Element2
{
   private System.Int32 targetObjectId;
   private System.Int32 targetSectionId;
   internal TargetObject targetObject = null;
   internal Body2 targetSection = null;

   internal ReferenceLink2 (System.Int32 iId,System.String iName,
      System.String iContent,System.Collections.Generic.Dictionary<System.Int32,
      Element2> ipDictionaryObjects,
      ref System.Int32 iSelfMinObjId,System.Boolean iIsFromXdr):
      base(iId, iName, string.Empty, ipDictionaryObjects, ref iSelfMinObjId,
      iIsFromXdr)
   {
      this.targetObjectId = -1;
      this.targetSectionId = -1;
      this.targetObject = null;
      this.targetSection = null;

      this.Text = iContent;

      this.Reset(ipDictionaryObjects,
         iIsFromXdr);
   }

   /// <summary>
   /// This is a two-pass resolver. The first pass parses the two '#' ids from Text. A later pass
   /// looks up both objects in the dictionary, and only advances once both resolve to the expected
   /// types, so it can be retried until they do.
   /// </summary>
   internal override void Reset(
      System.Collections.Generic.Dictionary<System.Int32,
      Element2> ipDictionaryObjs,
      System.Boolean iIsFromXdr)
   {
      this.Visited = false;

      switch (this.Kind)
      {
         case ParseState2.Unparsed:
            System.String line = this.Text;
            System.String row = System.String.Empty;
            System.Int32 parsedInt32 = -1;

            StepValueHelper.SplitTopLevelComma (ref line, ref row);

            row = row.Trim();
            // Each field is trimmed and its leading character removed before parsing. If TryParse
            // fails, the id becomes 0 rather than staying -1.
            row = row.Remove(0, 1);
            System.Int32.TryParse(row, out parsedInt32);
            this.targetObjectId = parsedInt32;

            StepValueHelper.SplitTopLevelComma (ref line, ref row);
            row = row.Trim();
            row = row.Remove(0, 1);
            System.Int32.TryParse(row, out parsedInt32);
            this.targetSectionId = parsedInt32;

            this.Visited = false;
            this.Kind = ParseState2.Parsed;
            break;

         case ParseState2.Parsed:
            System.Object curve3d_object = Element2.Find(this.targetObjectId, ipDictionaryObjs);
            System.Object topology_object = Element2.Find(this.targetSectionId, ipDictionaryObjs);

            this.targetObject = curve3d_object as TargetObject;
            this.targetSection = topology_object as Body2;

            if (this.targetObject != null && this.targetSection != null)
            {
               this.Visited = true;
               this.Kind = ParseState2.Resolved;
            }
            break;

         case ParseState2.Resolved:
            this.Visited = true;
            break;
      }
   }
}
