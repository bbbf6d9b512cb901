/*
 * Holds a list-view column's index, display order, width, removed flag and header text in a form
 * XmlSerializer can write; XmlIgnore keeps the live ColumnHeader out.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TinyDownloader.UserControls
{
    public class ColumnInfo
    {
        public ColumnInfo()
        {
        }

        #region Properties
        [XmlIgnore]
        public ColumnHeader Column { get; set; }
        public int Index { get; set; }
        public int DisplayIndex { get; set; }
        public int Width { get; set; }
        public bool Removed { get; set; }
        public string Text { get; set; }
        #endregion
    }
}
