using System.Collections.Generic;
using System.Drawing;
using TinyDownloader.UserControls;
using Xunit;

public class BlockBarTests
{
    private static Bitmap Paint(BlockBar bar)
    {
        Bitmap bitmap = new Bitmap(bar.Width, bar.Height);
        bar.DrawToBitmap(bitmap, new Rectangle(0, 0, bar.Width, bar.Height));
        return bitmap;
    }

    private static bool IsGreen(Bitmap bitmap, int x)
    {
        return bitmap.GetPixel(x, 10).ToArgb() == Palette.AccentGreen.ToArgb();
    }

    [Fact]
    public void PaintsTheDownloadedShareOfEachBlock()
    {
        using (BlockBar bar = new BlockBar())
        {
            bar.Size = new Size(200, 20);
            bar.SetBlocks(new List<Block> { new Block(100, 20), new Block(100, 100) });
            using (Bitmap bitmap = Paint(bar))
            {
                Assert.True(IsGreen(bitmap, 10));
                Assert.False(IsGreen(bitmap, 30));
                Assert.False(IsGreen(bitmap, 90));
                Assert.True(IsGreen(bitmap, 110));
                Assert.True(IsGreen(bitmap, 190));
            }
            Assert.Equal(2, bar.GetBlocks().Count);
        }
    }

    [Fact]
    public void MergesAFinishedBlockWithTheNext()
    {
        using (BlockBar bar = new BlockBar())
        {
            bar.Size = new Size(200, 20);
            bar.SetBlocks(new List<Block> { new Block(100, 100), new Block(100, 50) });
            using (Bitmap bitmap = Paint(bar))
            {
                Assert.True(IsGreen(bitmap, 140));
                Assert.False(IsGreen(bitmap, 160));
            }
            Assert.Single(bar.GetBlocks());
            Assert.Equal(200, bar.GetBlocks()[0].GetLength());
            Assert.Equal(150, bar.GetBlocks()[0].GetPosition());
        }
    }
}
