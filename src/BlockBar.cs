/*
 * Paints download progress as a bar: SetBlocks stores a list of Block parts and repaints, and
 * OnPaint fills the rectangles that GetRectangles derives from them, then draws a 3D border. The
 * list is kept by reference, so the merging in GetRectangles also changes the list the caller
 * passed in or got from GetBlocks.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TinyDownloader.UserControls;

public sealed class BlockBar : Control
{
    private List<Block> blocks;

    public BlockBar()
    {
        this.blocks = new List<Block>();
        // ResizeRedraw is needed because every rectangle width scales with Width, and double
        // buffering avoids flicker on frequent refreshes.
        this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
        this.DoubleBuffered = true;
    }

    public List<Block> GetBlocks()
    {
        return this.blocks;
    }

    public void SetBlocks(List<Block> value)
    {
        this.blocks = value;
        // Refresh repaints at once rather than waiting for the next invalidation.
        this.Refresh();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // Any exception while drawing is swallowed, so base.OnPaint still runs.
        try
        {
            if (this.GetBlocks() != null)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                using (SolidBrush brush = new SolidBrush(Palette.AccentGreen))
                {
                    RectangleF[] rectangles = this.GetRectangles();
                    if (rectangles.Length > 0)
                        e.Graphics.FillRectangles(brush, rectangles);
                }

                // Drawn after the fill so the border sits on top of the bars.
                ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle);
            }
        }
        catch
        {
        }

        base.OnPaint(e);
    }

    private RectangleF[] GetRectangles()
    {
        // merge finished blocks with the following one
        for (int i = this.blocks.Count - 1; i > 0; i--)
        {
            // A block counts as finished when its position equals its length. Walking backwards
            // lets it absorb a successor that was already merged: (100,100),(50,50),(80,10) as
            // (length,position) become one block (230,160).
            if (this.blocks[i - 1].GetLength() == this.blocks[i - 1].GetPosition())
            {
                Block previous = this.blocks[i - 1];
                previous.SetLength(previous.GetLength() + this.blocks[i].GetLength());
                previous.SetPosition(previous.GetPosition() + this.blocks[i].GetPosition());
                this.blocks.RemoveAt(i);
            }
        }

        long totalLength = 0;
        foreach (Block block in this.blocks)
        {
            totalLength += block.GetLength();
        }

        // Width 200 and a total length of 400 give 0.5 px per unit.
        float scale = (float)this.Width / (float)totalLength;
        List<RectangleF> rectangles = new List<RectangleF>();
        float x = 0f;

        foreach (Block block in this.blocks)
        {
            if (block.GetFraction() > 0f)
            {
                // Only the fraction of the span is filled, but x always advances by the full span:
                // at 0.5 px per unit, a block of length 300 with fraction 0.4 fills 60 of its 150
                // px.
                float width = scale * block.GetLength() * block.GetFraction();
                rectangles.Add(new RectangleF(x, 0f, width, (float)this.Height));
            }

            x += scale * block.GetLength();
        }

        return rectangles.ToArray();
    }
}
