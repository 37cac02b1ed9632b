using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// The list part of the house and transaction adapters: rows are the items of the list set last;
    /// a null list shows no rows.
    /// </summary>
    public abstract class ASHbListAdapter : BaseAdapter
    {
        protected LayoutInflater mInflater;
        private List<ASHb> mList;

        protected ASHbListAdapter(Activity context, List<ASHb> list) : base()
        {
            mList = list ?? new List<ASHb>();
            mInflater = LayoutInflater.From(context);
        }

        public List<ASHb> GetList()
        {
            return mList;
        }

        public void SetList(List<ASHb> list)
        {
            mList = list ?? new List<ASHb>();
        }

        public override int Count
        {
            get { return mList.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return mList[position].uid;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
    }
}
