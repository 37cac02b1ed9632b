/*
 * Fills recorded-sales rows from the ASTransaction items held by the base adapter, reusing a
 * recycled row view when the list offers one.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// Rows of recorded sales: address, price, floor space, building type, age and month.
    /// </summary>
    public class ASMapTransactionAdapter : ASHbListAdapter
    {
        public ASMapTransactionAdapter(Activity context, List<ASHb> list) : base(context, list)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.listview_transaction_item, null);
            }
            // The list must hold only transactions: the as cast gives null for anything else, and
            // the next line would then throw.
            ASTransaction transaction = GetList()[position] as ASTransaction;
            convertView.FindViewById<TextView>(Resource.Id.item_trans_address).Text = transaction.address;
            convertView.FindViewById<TextView>(Resource.Id.item_trans_price).Text = transaction.price;
            // Floor space is shown as received, without the 坪 unit that the house rows append.
            convertView.FindViewById<TextView>(Resource.Id.item_trans_space).Text = transaction.floorSpace;
            convertView.FindViewById<TextView>(Resource.Id.item_trans_type).Text = transaction.buildingType;
            convertView.FindViewById<TextView>(Resource.Id.item_trans_age).Text = transaction.age;
            convertView.FindViewById<TextView>(Resource.Id.item_trans_date).Text = transaction.updateTime;
            return convertView;
        }
    }
}
