using Android.Content;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// The edit overlay of one compare column; it carries the column's house for the delete.
    /// </summary>
    public class CompareEditLayout : RelativeLayout
    {
        public ASHbHouse House { get; set; }

        public CompareEditLayout(Context context) : base(context)
        {
        }
    }
}
