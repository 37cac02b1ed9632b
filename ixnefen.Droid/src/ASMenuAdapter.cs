/*
 * Backs an Android menu list in which each title is paired with the icon at the same index, and
 * each row shows a count badge read from ASRequestManager. The constructor subscribes to a
 * MessagingCenter message from ASRequestManager, so each time that message arrives the list
 * rebinds its rows and GetView fetches fresh badge counts. Rows are recycled through a ViewHolder
 * stored in each view's Tag.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Json;
using MessagingCenter=Xamarin.Forms.MessagingCenter;

namespace ixnefen.Droid
{
    public class ASMenuAdapter : BaseAdapter
    {
        //各項目圖片
        private LayoutInflater mInflater;
        /// <summary>
        /// GetView reads this array by the same position as titles, so both arrays must keep the
        /// same order, and images needs at least as many entries as titles.
        /// </summary>
        private int[] images = new int[] { Resource.Drawable.icon_menu_local, Resource.Drawable.icon_menu_rent, 
            Resource.Drawable.icon_menu_price, Resource.Drawable.icon_menu_search,Resource.Drawable.icon_menu_heart,
            Resource.Drawable.ic_menu_new,Resource.Drawable.ic_menu_history,Resource.Drawable.ic_menu_loan,
            Resource.Drawable.ic_menu_recommand,Resource.Drawable.icon_menu_activity_information,Resource.Drawable.icon_menu_look_house
        };
        //各項目文字
        private string[] titles = new string[] { "區域搜尋", "租屋搜尋","區域行情", "關鍵字搜尋", "我的最愛", "即時新聞", "瀏覽紀錄", "房貸試算", "智能推薦", "活動訊息", "看屋小工具" };
        //各項目badge數值
        private int[] badges = new int[12];

        /// <summary>
        /// The inflater comes from the given context and is reused for every row.
        /// </summary>
        public ASMenuAdapter(Context context) : base()
        {
            this.mInflater = LayoutInflater.From(context);

            SubsrcibeMessagingCenter();
        }

        public override int Count
        {
            get
            {
                // Only titles sets the row count, which is eleven entries.
                return titles.Count();
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return titles[position];
        }

        public override long GetItemId(int position)
        {
            // Every row reports the same id, 0.
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;
            // A null convertView means there is no recycled row, so a new one is inflated and its
            // holder is filled.
            if (convertView == null)
            {
                holder = new ViewHolder();
                convertView = mInflater.Inflate(Resource.Layout.listview_app_menu, null);
                convertView.Tag = holder;

                holder.imageView = convertView.FindViewById<ImageView>(Resource.Id.item_outmenu_imageview);
                holder.textView = convertView.FindViewById<TextView>(Resource.Id.item_outmenu_title_textview);
                holder.badgeView = convertView.FindViewById<RelativeLayout>(Resource.Id.item_outmenu_badge_view);
                holder.badgeSmall = convertView.FindViewById<ImageView>(Resource.Id.item_outmenu_badge_small);
                holder.badgeMid = convertView.FindViewById<ImageView>(Resource.Id.item_outmenu_badge_mid);
                holder.badgeLarge = convertView.FindViewById<ImageView>(Resource.Id.item_outmenu_badge_large);
                holder.bagdeTextView = convertView.FindViewById<TextView>(Resource.Id.item_outmenu_badge_textview);
            }
            else
            {
                // A recycled row already carries its holder in Tag, so the view lookups are
                // skipped.
                holder = convertView.Tag as ViewHolder;
            }

            //將資料顯示到畫面
            holder.imageView.SetImageResource(images[position]);
            holder.textView.Text = titles[position];
            // The badge value picks one background: 5 shows badgeSmall, 42 shows badgeMid and 150
            // shows badgeLarge, while 0 or less hides the whole badge container.
            int badge = ASRequestManager.Instance().GetMenuBadge(position);
            holder.badgeView.Visibility = badge > 0 ? ViewStates.Visible : ViewStates.Gone;
            holder.badgeSmall.Visibility = badge > 0 && badge < 10 ? ViewStates.Visible : ViewStates.Gone;
            holder.badgeMid.Visibility = badge > 9 && badge < 100 ? ViewStates.Visible : ViewStates.Gone;
            holder.badgeLarge.Visibility = badge > 99 ? ViewStates.Visible : ViewStates.Gone;
            // For 1200, badgeLarge stays visible and the text reads "999+".
            holder.bagdeTextView.Text = badge > 999 ? "999+" : Convert.ToString(badge); //badge不得超過999，超過就顯示999+

            return convertView;
        }

        /// <summary>
        /// Subscribe到MessagingCenter，處理同步工作
        /// </summary>
        void SubsrcibeMessagingCenter()
        {
            // NotifyDataSetChanged makes GetView run again for the visible rows, which is how new
            // badge counts reach the screen.
            MessagingCenter.Subscribe<ASRequestManager>(this, Consts.N_MENU_NOTIFY_DATA_SET_CHANGED, (sender) =>
            {
                NotifyDataSetChanged();

            });
        }

        /// <summary>
        /// Holds a row's child views so that recycled rows skip FindViewById.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public ImageView imageView;
            public TextView textView;
            public RelativeLayout badgeView;
            public ImageView badgeSmall;
            public ImageView badgeMid;
            public ImageView badgeLarge;
            public TextView bagdeTextView;
        }

    }

}
