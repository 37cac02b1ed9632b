using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// Rows of houses for sale or rent: thumbnail, name, price, floor space, layout, address and
    /// whether the house is a favourite.
    /// </summary>
    public class ASHouseListAdapter : ASHbListAdapter
    {
        private Activity mContext;

        public string prev_page;
        public string now_page;

        public ASHouseListAdapter(Activity context, List<ASHb> list) : base(context, list)
        {
            mContext = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.listview_house_item, null);
            }
            ASHbHouse house = GetList()[position] as ASHbHouse;
            convertView.FindViewById<TextView>(Resource.Id.item_house_name).Text = house.name;
            convertView.FindViewById<TextView>(Resource.Id.item_house_price).Text = house.totalPrice;
            convertView.FindViewById<TextView>(Resource.Id.item_house_space).Text = house.floorSpace + "坪";
            convertView.FindViewById<TextView>(Resource.Id.item_house_layout).Text = house.layout;
            convertView.FindViewById<TextView>(Resource.Id.item_house_address).Text = house.address;
            convertView.FindViewById<MyImageView>(Resource.Id.item_house_thumbnail).SetImage(house.thumbnail);
            // Read on every draw, so a favourite changed on the detail screen shows on resume.
            bool isFavorite = MainApplication.ExistFavorite(mContext, house);
            convertView.FindViewById<ImageView>(Resource.Id.item_house_favorite).Visibility = isFavorite ? ViewStates.Visible : ViewStates.Gone;
            return convertView;
        }
    }
}
