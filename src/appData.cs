/*
 * Plain data holders: three brushes for a window background and alternating grid rows, a
 * save-dialog file-type entry with display text, filter pattern and id, and two empty classes.
 */
using System.Windows.Media;

namespace galmeTec
{
    // theme colours
    public class colorSet
    {
        public Brush backGroundColor { get; set; }
        public Brush gridRowColor { get; set; }
        public Brush gridAltRowColor { get; set; }
    }

    // file type entry of the save dialog
    public class fileFilterData
    {
        public string Content { get; set; }
        public string Filter { get; set; }
        public int id { get; set; }
    }

    public class licenseInfo
    {
    }

    public class allData
    {
    }
}
