/*
 * Base screen for the side-menu pages: it sets the simple layout, takes the title from the
 * intent's now_page, and wires the drawer menu. Choosing a menu item other than the current page
 * hands the position to MainApplication, which does the navigation. Choosing the current page only
 * closes the drawer. Subclasses call this OnCreate first and then find their own views in the same
 * layout.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// A page that the side menu opens (menu items 3 to 10): its title and the side menu.
    /// </summary>
    public class ASMenuPageActivity : Activity
    {
        private DrawerLayout mDrawer;
        private RelativeLayout mMenuView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.acty_simple);
            FindViewById<TextView>(Resource.Id.txtTitle).Text = Intent.GetStringExtra("now_page");

            mDrawer = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            mMenuView = FindViewById<RelativeLayout>(Resource.Id.menu);
            ListView menuListView = FindViewById<ListView>(Resource.Id.menulistview);
            menuListView.Adapter = new ASMenuAdapter(this);
            menuListView.ItemClick += OnMenuItemClick;
            // The menu button toggles the drawer, so a second tap closes it.
            FindViewById<ImageButton>(Resource.Id.imgBtnMenu).Click += (sender, e) =>
            {
                if (mDrawer.IsDrawerOpen(mMenuView))
                {
                    mDrawer.CloseDrawer(mMenuView);
                }
                else
                {
                    mDrawer.OpenDrawer(mMenuView);
                }
            };
        }

        private void OnMenuItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // CurPageIndex is the application's record of the open page; tapping that page leaves
            // it in place and just closes the drawer.
            if (e.Position == ((MainApplication)Application).CurPageIndex)
            {
                mDrawer.CloseDrawer(mMenuView);
                return;
            }
            ((MainApplication)Application).OnMenuItemClick(this, e.Position);
        }
    }
}
