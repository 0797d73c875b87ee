/*
 * Reads a source descriptor in one of two layouts, chosen by the value that
 * reader.__n64db0980a9193c3c67f8eb50() returns. A value of 9 or more reads a ByteBlob, a section
 * and a count. A lower value reads a chunk, a count that must be 1, and a Block4. Each constructor
 * keeps only one of block and section, so the other accessor returns that field's default.
 */
using devDept.Eyeshot;



using devDept;

using devDept.Eyeshot.Entities;



using System;

using System.Drawing.Design;

using devDept.Geometry;

sealed class SourceInfo
{
  private Block4 block;
  private Section section;

  public SourceInfo(ChunkInfo chunk,int count,Block4 block)
  {
     this.block = block;
  }

  public SourceInfo(ByteBlob blob,Section section,int count)
  {
     this.section = section;
  }

  public Block4 FirstBlock()
  {
     return block;
  }

  public Section SecondBlock()
  {
     return section;
  }

  public static SourceInfo Read(Reader reader)
  {

     if (reader.__n64db0980a9193c3c67f8eb50() >= 9)
     {
        var blob = ByteBlob.ReadFrom(reader);
        var section = Section.vqn(reader, true, false, false);
        int count = reader.__na67338dfc74f6f6cb8ebfb4f().hss();
        return new SourceInfo(blob, section, count);
     }
     else
     {
        var chunk = ChunkInfo.ReadChunkInfo(reader, true, false, false);
        int count = reader.__na67338dfc74f6f6cb8ebfb4f().hss();
        // The count is checked before the block is read, so a bad count stops reading there; the
        // message ends with the count.
        if (count != 1)
        {
           throw new ArgumentException(StringLookup.GetString(1159824834) + count);
        }

        var block = Block4.jxs(reader);

        return new SourceInfo(chunk, count, block);
     }
  }
}
