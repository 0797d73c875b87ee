using devDept.Geometry;
using System;
using System.Collections.Generic;
using devDept.Eyeshot.v2025;

internal sealed class ShortRecord : ICountable
{
   private VersionedHeader header = null;

   public ShortRecord (VersionedHeader iStreamPar,
         System.Int16 iPrevObj,System.Int16 iNextObj,System.Int16 iFaceListObj,
         System.Int16 iFlagObj,System.Int16 iSenseObj,System.Int16 iLoopObj)
   {
      this.header = iStreamPar;
   }

   public System.Int32 Count()
   {
      return this.header.Count();
   }

   public static ShortRecord Read(
         ParameterBlock iInputStream)
   {
      ByteBuffer tmpBstrmInte =
         iInputStream.GetSource();
      VersionedHeader tmpBstrmPar =
         VersionedHeader.Read(iInputStream);

      // The six shorts are read only to advance the stream past them. The constructor discards
      // them, so their read order must still match the file layout.
      return new ShortRecord(tmpBstrmPar,
         (System.Int16)tmpBstrmInte.ReadAlignedShort(), (System.Int16)tmpBstrmInte.ReadAlignedShort(),
         (System.Int16)tmpBstrmInte.ReadAlignedShort(), (System.Int16)tmpBstrmInte.ReadAlignedShort(),
         (System.Int16)tmpBstrmInte.ReadAlignedShort(), (System.Int16)tmpBstrmInte.ReadAlignedShort());
   }
}
