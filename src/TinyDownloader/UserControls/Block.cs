/*
 * Stores a length and a position in a class marked Serializable, and gives the position as a
 * fraction of the length.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace TinyDownloader.UserControls
{
    [Serializable]
    public sealed class Block
    {
        long length;
        long position;

        public Block(long length, long position)
        {
            SetLength(length);
            SetPosition(position);
        }

        #region Properties

        public long GetLength()
        {
            return length;
        }

        public void SetLength(long value)
        {
            length = value;
        }

        public long GetPosition()
        {
            return position;
        }

        public void SetPosition(long value)
        {
            position = value;
        }

        #region Wrapper

        /// <summary>
        /// Example: position 250 with length 1000 gives 0.25; float division makes a zero length
        /// give infinity or NaN rather than an exception.
        /// </summary>
        public float GetFraction()
        {
            return GetPosition() * 1.0f / GetLength();
        }

        #endregion

        #endregion
    }
}
