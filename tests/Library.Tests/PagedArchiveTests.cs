using System;
using Xunit;

public class PagedArchiveTests
{
    // A 1024-byte archive page: 1020 data bytes, then their CRC-32C stored big-endian.
    static byte[] Page()
    {
        byte[] page = new byte[1024];
        for (int i = 0; i < 1020; i++)
            page[i] = (byte)(i * 7 + 3);
        page[1020] = 0x5B; page[1021] = 0x40; page[1022] = 0x9F; page[1023] = 0x6A;
        return page;
    }

    [Fact]
    public void PageTrailerIsCheckedWithCrc32C()
    {
        byte[] page = Page();
        PagedFile.VerifyPage(page, 0);

        page[500] ^= 1;
        Assert.ThrowsAny<Exception>(() => PagedFile.VerifyPage(page, 0));
    }

    [Fact]
    public void LogicalAndPhysicalOffsetsSkipThePageTrailers()
    {
        PagedFile file = new PagedFile();
        Assert.Equal(2058uL, file.PhysicalOffset(2050));
        Assert.Equal(2050uL, file.LogicalOffset(2058));
        // An address inside a trailer clamps to the end of the page's data.
        Assert.Equal(1020uL, file.LogicalOffset(1022));
    }

    [Fact]
    public void BufferSeeksRelativeToTheCurrentPosition()
    {
        SeekableBuffer buffer = new SeekableBuffer("abcdef".ToCharArray(), 6);
        Assert.True(buffer.Seek(1, ReadKind.ModeNone));
        Assert.True(buffer.Seek(2, ReadKind.ModeOne));
        Assert.Equal(3uL, buffer.GetPosition());
        byte[] read = new byte[1];
        buffer.Read(read, 1);
        Assert.Equal((byte)'d', read[0]);
    }
}
