/*
 * Offers the sort orders for one list type, built once in the constructor as two parallel arrays:
 * titles shown in the rows and mode keys returned by GetMode. A caller shows GetTitle and sends
 * GetMode for the same position. The price type sorts recorded sales by price, floor space, age
 * and sale time. Every other type sorts houses, and the price label switches to rent for the rent
 * type.
 */
using Android.App;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// The sort choices of a list: houses for sale or rent, or recorded prices. Each title has the
    /// ASRequestManager.OrderBy key at the same position; position 0 keeps the server's order.
    /// </summary>
    public class ASSortAdapter : BaseAdapter
    {
        private Activity mContext;
        /// <summary>
        /// mTitles and mModes must keep the same length and order: Count comes from mTitles, while
        /// GetMode indexes mModes by the same position.
        /// </summary>
        private string[] mTitles;
        private string[] mModes;

        public ASSortAdapter(Activity context, string type) : base()
        {
            mContext = context;
            if (type == "price")
            {
                mTitles = new string[] { "依系統預設", "依成交總價 高-低", "依成交總價 低-高", "依坪數 高-低", "依坪數 低-高", "依屋齡 高-低", "依屋齡 低-高", "依成交時間 新-舊", "依成交時間 舊-新" };
                mModes = new string[] { Consts.SORT_BY_DEFAULT, Consts.SORT_BY_TRANS_PRICE_DESC, Consts.SORT_BY_TRANS_PRICE_ASC, Consts.SORT_BY_TRANS_SPACE_DESC, Consts.SORT_BY_TRANS_SPACE_ASC,
                    Consts.SORT_BY_TRANS_AGE_DESC, Consts.SORT_BY_TRANS_AGE_ASC, Consts.SORT_BY_TRANS_TIME_DESC, Consts.SORT_BY_TRANS_TIME_ASC };
            }
            else
            {
                // Example: rent gives 依租金 高-低; sale or any other type gives 依總價 高-低.
                string price = type == "rent" ? "租金" : "總價";
                // House lists add a discount order and have only newest-first listing time,
                // whereas recorded sales offer sale time in both directions.
                mTitles = new string[] { "依系統預設", "依" + price + " 高-低", "依" + price + " 低-高", "依坪數 高-低", "依坪數 低-高", "依屋齡 高-低", "依屋齡 低-高", "依降價幅度 大-小", "依上架時間 新-舊" };
                mModes = new string[] { Consts.SORT_BY_DEFAULT, Consts.SORT_BY_HOUSE_PRICE_DESC, Consts.SORT_BY_HOUSE_PRICE_ASC, Consts.SORT_BY_HOUSE_SPACE_DESC, Consts.SORT_BY_HOUSE_SPACE_ASC,
                    Consts.SORT_BY_HOUSE_AGE_DESC, Consts.SORT_BY_HOUSE_AGE_ASC, Consts.SORT_BY_HOUSE_DISCOUNT_DESC, Consts.SORT_BY_HOUSE_TIME_DESC };
            }
        }

        public string GetTitle(int position)
        {
            return mTitles[position];
        }

        /// <summary>
        /// Returns the key at the tapped position, so position 0 gives SORT_BY_DEFAULT for either
        /// type.
        /// </summary>
        public string GetMode(int position)
        {
            return mModes[position];
        }

        public override int Count
        {
            get { return mTitles.Length; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return mTitles[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses the recycled row when it is a TextView and otherwise makes a new one.
            TextView textView = convertView as TextView ?? new TextView(mContext);
            textView.Text = mTitles[position];
            return textView;
        }
    }
}
