/*
 * Backs a list of page numbers whose size Reload sets. Each row is a bare TextView showing the
 * title for its position.
 */
using Android.App;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// The page picker: one row for each page of the last result, position p being page p + 1.
    /// </summary>
    public class ASPageAdapter : BaseAdapter
    {
        private Activity mContext;
        /// <summary>
        /// Zero until Reload is called, so the list starts with no rows.
        /// </summary>
        private int mTotalPages = 0;

        public ASPageAdapter(Activity context) : base()
        {
            mContext = context;
        }

        public void Reload(int totalPages)
        {
            mTotalPages = totalPages;
            // Tells the list to read the new Count and redraw.
            NotifyDataSetChanged();
        }

        public string GetTitle(int position)
        {
            // Example: position 0 gives 第 1 頁 and position 4 gives 第 5 頁.
            return "第 " + (position + 1).ToString() + " 頁";
        }

        public override int Count
        {
            get { return mTotalPages; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return GetTitle(position);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView textView = convertView as TextView ?? new TextView(mContext);
            textView.Text = GetTitle(position);
            return textView;
        }
    }
}
