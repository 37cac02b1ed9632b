/*
 * Loads the list of houses saved as JSON in default shared preferences and lays them out as
 * side-by-side columns next to a fixed label column, with one row per attribute. Picking from the
 * sort panel reorders the in-memory list and rebuilds every column, while the first choice reloads
 * the stored order. In edit mode a checkbox overlay covers each column. Overlays are found again
 * by a tag built from the column index, so the list order and the built views have to match, and
 * each change to the list is followed by a full rebuild. Deleting removes the checked houses,
 * rebuilds, leaves edit mode and writes the shorter list back under the same key. Tapping a column
 * either returns that house to a calling detail screen or opens a detail screen for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Newtonsoft.Json;

namespace ixnefen.Droid
{
    /// <summary>
    /// Locked to portrait, so the screen height that createCompareListView sizes every cell from is
    /// the portrait height.
    /// </summary>
    [Activity(
        Label = "ASCompareActivity",
        Icon = "@drawable/icon",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASCompareActivity : AppCompatActivity
    {
        /// <summary>
        /// Houses being compared, in display order. A house's position here is the index used for
        /// its overlay tag and for the CurrentIndex extra, so the views must be rebuilt after any
        /// reorder or removal. It stays empty if no saved JSON is found.
        /// </summary>
        private List<ASHbHouse> mHbHouseList = new List<ASHbHouse>();
        private LinearLayout mLayoutSort;
        private ListView mListViewSort;
        private TextView mButtonEdit;
        private Button mButtonDelete;
        /// <summary>
        /// Overlay of column i is tagged 100 + i. FindViewWithTag also tests the view it is called
        /// on, so an overlay must never carry tag 0, which is the tag of the checkbox searched for
        /// inside it.
        /// </summary>
        private int TAG_EDIT_VIEW = 100;
        /// <summary>
        /// Static so that the scroll delegates, which are field initializers and cannot read
        /// instance fields, can use it. It is reassigned on every build.
        /// </summary>
        private static ScrollView mScrollView;
        private LinearLayout mLayoutScroll;
        /// <summary>
        /// True while the sort panel is closed. The icon button flips it, and each close path sets
        /// it back to true.
        /// </summary>
        private bool isHiddenSortList = true;
        /// <summary>
        /// False in normal mode. changeEditState reads it before flipping it at the end.
        /// </summary>
        private bool isEdit;
        /// <summary>
        /// When set, a column tap returns a result to the opener instead of starting a new detail
        /// screen.
        /// </summary>
        private bool isFromHouseDetail;
        /// <summary>
        /// Used only to post the scroll actions so they run after the current click handler
        /// returns.
        /// </summary>
        private Handler mHandler = new Handler();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_compare);
            this.isFromHouseDetail = this.Intent.GetBooleanExtra("isFromHouseDetail", false);
            // getData must run before createCompareListView so that the first build shows the
            // saved houses. The click handlers reach mLayoutScroll and mLayoutSort only when
            // tapped, by which time both are set.
            this.getData();
            this.createButtonListener();
            this.createCompareListView();
            this.createSortListLayout();

            // With a single saved house there is nothing to compare, so the user is prompted to
            // add more.
            if (this.mHbHouseList.Count == 1)
            {
                Toast.MakeText(this, "請再加入其他物件進行比較", ToastLength.Short).Show();
            }
            BigData view_bigdata = new BigData(Consts.kBdLogType_PageView, "");
            // Page names come from the opener's extras and are null when it passed none.
            view_bigdata.prev_page = this.Intent.GetStringExtra("prev_page");
            view_bigdata.now_page = this.Intent.GetStringExtra("now_page");
            ((MainApplication)this.Application).ReportBigData(view_bigdata);
        }

        protected override void OnStart()
        {
            // Runs on every start, so coming back from the detail screen reports another screen
            // view.
            base.OnStart();
            ((MainApplication)this.Application).ReportGoogleAnalyticsScreen(Consts.kGaScreenToolCompare, nameof(ASCompareActivity));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Released so the static field does not keep this finished screen alive.
            mScrollView = null;
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back closes with the same downward transition as the close button, and returns false
            // after finishing.
            if (keyCode == Keycode.Back)
            {
                this.Finish();
                this.OverridePendingTransition(Resource.Animation.activity_down_in, Resource.Animation.activity_down_out);
                return false;
            }
            else
            {
                return base.OnKeyDown(keyCode, e);
            }
        }

        /// <summary>
        /// Replaces mHbHouseList with the list stored under CompareJsonDataKey. A missing key
        /// leaves the current list in place. A parse error is written to the console and also
        /// leaves the list unchanged, because the assignment happens only after a successful parse.
        /// </summary>
        private void getData()
        {
            try
            {
                ISharedPreferences sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(this);
                string value = sharedPreferences.GetString(Consts.CompareJsonDataKey, null);
                if (value != null)
                {
                    this.mHbHouseList = JsonConvert.DeserializeObject<List<ASHbHouse>>(value);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private void createButtonListener()
        {
            View layout_menu = this.FindViewById(Resource.Id.layout_menu);
            // The header layout is shared; this screen shows its menu row and sets its own title.
            layout_menu.Visibility = ViewStates.Visible;

            TextView type_name = (TextView)this.FindViewById(Resource.Id.name);
            type_name.Text = "比較列表";

            ImageButton buttonBack = FindViewById<ImageButton>(Resource.Id.button_close);
            buttonBack.Click += delegate
            {
                this.Finish();
                this.OverridePendingTransition(Resource.Animation.activity_down_in, Resource.Animation.activity_down_out);
            };

            ImageButton buttonIcon = FindViewById<ImageButton>(Resource.Id.button_icon);
            buttonIcon.Click += delegate
            {
                // The icon toggles the sort panel between shown and gone.
                this.isHiddenSortList = !this.isHiddenSortList;
                this.mLayoutSort.Visibility = this.isHiddenSortList ? ViewStates.Gone : ViewStates.Visible;
            };

            this.mButtonEdit = FindViewById<TextView>(Resource.Id.button_edit);
            this.mButtonEdit.Click += delegate
            {
                this.changeEditState();
            };

            this.mButtonDelete = FindViewById<Button>(Resource.Id.layout_delete);
            this.mButtonDelete.Click += delegate
            {
                try
                {
                    // count is taken before any removal, so i visits every overlay built from the
                    // old list. The tags still match the old indices because nothing is rebuilt
                    // until the loop ends.
                    int count = this.mHbHouseList.Count;
                    for (int i = 0; i < count; i++)
                    {
                        CompareEditLayout editLayout = (CompareEditLayout)this.mLayoutScroll.FindViewWithTag(TAG_EDIT_VIEW + i);
                        ImageButton editButton = (ImageButton)editLayout.FindViewWithTag(0);
                        if (editButton.Selected)
                        {
                            // Removes the house object that was stored on the overlay when it was
                            // built, so no index into the changed list is needed.
                            this.mHbHouseList.Remove(editLayout.House);
                        }
                    }
                    // The rebuild must come before changeEditState. The new overlays start shown,
                    // as isEdit is still set, and changeEditState then walks the shortened list,
                    // hides them, flips isEdit back to false and restores the "編輯" label.
                    this.resetCompareListView();
                    this.changeEditState();

                    //Save
                    ISharedPreferences sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(this);
                    ISharedPreferencesEditor editor = sharedPreferences.Edit();
                    editor.PutString(Consts.CompareJsonDataKey, JsonConvert.SerializeObject(this.mHbHouseList));
                    editor.Commit();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            };
        }

        private void createSortListLayout()
        {
            this.mLayoutSort = FindViewById<LinearLayout>(Resource.Id.layout_sort);
            this.mListViewSort = FindViewById<ListView>(Resource.Id.listView_sort);

            // Labels map to sort choices by position only, so this order must stay in step with
            // the branches in the click handler.
            string[] items = new string[] { "依系統預設", "依總價 高-低", "依總價 低-高", "依坪數 高-低", "依坪數 低-高", "依屋齡 高-低", "依屋齡 低-高", "依降價幅度 大-小", "依上架時間 新-舊" };
            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, items);

            this.mListViewSort.Adapter = adapter;
            this.mListViewSort.ItemClick += (sender, e) =>
            {
                try
                {
                    // The panel is closed first, so it is hidden even if the sort below throws.
                    this.isHiddenSortList = true;
                    this.mLayoutSort.Visibility = ViewStates.Gone;
                    int position = e.Position;
                    if (position == 0)
                    {
                        // Option 0 re-reads the saved JSON, which brings back the stored order and
                        // discards any earlier sort.
                        this.getData();
                    }
                    else if (position == 1)
                    {
                        // Positions 1 to 8 sort the list in place with the comparer for that
                        // label. List.Sort is not stable, so houses that compare equal may swap
                        // places.
                        this.mHbHouseList.Sort(new ComparePriceDecending());
                    }
                    else if (position == 2)
                    {
                        this.mHbHouseList.Sort(new ComparePrice());
                    }
                    else if (position == 3)
                    {
                        this.mHbHouseList.Sort(new CompareFloorSpaceDecending());
                    }
                    else if (position == 4)
                    {
                        this.mHbHouseList.Sort(new CompareFloorSpace());
                    }
                    else if (position == 5)
                    {
                        this.mHbHouseList.Sort(new CompareHouseAgeDecending());
                    }
                    else if (position == 6)
                    {
                        this.mHbHouseList.Sort(new CompareHouseAge());
                    }
                    else if (position == 7)
                    {
                        this.mHbHouseList.Sort(new CompareDiscount());
                    }
                    else if (position == 8)
                    {
                        this.mHbHouseList.Sort(new CompareUpdateTime());
                    }
                    // Rebuilt so that the tags and CurrentIndex follow the new positions.
                    this.resetCompareListView();
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            };

            // Tapping the panel layout outside the list items closes the panel without changing
            // the order.
            this.mLayoutSort.Click += delegate
            {
                this.isHiddenSortList = true;
                this.mLayoutSort.Visibility = ViewStates.Gone;
            };
        }

        /// <summary>
        /// Removes every child, the label column included, and builds all the columns again. The
        /// new overlays take their visibility from the current isEdit.
        /// </summary>
        private void resetCompareListView()
        {
            this.mLayoutScroll.RemoveAllViews();
            this.createCompareListView();
        }

        // Convert pixel value to DPI value and expire fractional part of the result, different approach from ConvertDpToPixel().
        private int ConvertPixelsToDp(float pixelValue)
        {
            // Fractional results are cut off: 300 px at density 3 gives 100, and 301 px also gives
            // 100.
            return (int)((pixelValue) / Resources.DisplayMetrics.Density);
        }

        // Convert DPI value to pixel value and expire fractional part of the result
        private int ConvertDpToPixels(int dp)
        {
            // Fractional results are cut off: 45 dp at density 3 gives 135 px, and at density
            // 2.625 it gives 118 from 118.125.
            return (int)((dp) * Resources.DisplayMetrics.Density);
        }

        private void createCompareListView()
        {
            // ui
            mScrollView = FindViewById<ScrollView>(Resource.Id.layout_scroll);
            this.mLayoutScroll = FindViewById<LinearLayout>(Resource.Id.layout_vertical);

            // 螢幕資訊
            var displayMetrics = Resources.DisplayMetrics;
            // Every size below derives from this height. For example, 1920 px at density 3 leaves
            // 1920 - 135 = 1785.
            var height = displayMetrics.HeightPixels - this.ConvertDpToPixels(45);

            // 寬高計算基準
            int textView_height = (int)(height * 0.08) + 30;
            int top_textView_height = textView_height * 2;
            int width = top_textView_height * 2;
            // 物件 logo 比例是 3:4 ，刪除於 layout 內 bottom 部分
            int logo_height = (int)(width * 0.75);

            // Full column height, the picture row plus eight attribute rows: 516 + 8 * 172 = 1892
            // in the example.
            int scrollView_height = logo_height + (textView_height * 8);

            // 建立左側固定選項 ListItemView
            LinearLayout itemLayout = new LinearLayout(this);
            itemLayout.Orientation = Orientation.Vertical;
            // The label column gets the narrower 344 width and index -1. A null house makes
            // createListItemView write labels and ignore taps.
            this.createListItemView(itemLayout, null, logo_height, textView_height, top_textView_height, -1);
            this.mLayoutScroll.AddView(itemLayout);

            if (this.mHbHouseList.Count > 0)
            {
                int index = 0;
                foreach (var house in this.mHbHouseList)
                {

                    var houseLayout = new RelativeLayout(this);

                    // 建立右側多個可橫滑物件 ListItemView
                    itemLayout = new LinearLayout(this);
                    itemLayout.Orientation = Orientation.Vertical;
                    this.createListItemView(itemLayout, house, logo_height, textView_height, width, index);
                    houseLayout.AddView(itemLayout);

                    // 建立 Edit View
                    int checkboxSize = (int)(textView_height * 1.4);
                    this.createEditView(houseLayout, width, scrollView_height, checkboxSize, index, house);

                    this.mLayoutScroll.AddView(houseLayout);
                    index++;
                }
            }
        }

        /// <summary>
        /// Places an overlay the size of the column plus the checkbox strip over the column inside
        /// houseLayout. The overlay is added after the column, so it lies on top. It keeps the
        /// house so that deletion can remove it directly.
        /// </summary>
        private void createEditView(RelativeLayout houseLayout, int width, int height, int checkboxSize, int index, ASHbHouse house)
        {
            var editLayout = new CompareEditLayout(this);
            editLayout.LayoutParameters = new RelativeLayout.LayoutParams(width, height + checkboxSize);
            editLayout.SetBackgroundResource(Resource.Color.editViewBgColor);
            editLayout.House = house;
            editLayout.Tag = TAG_EDIT_VIEW + index;
            // A sort during edit mode rebuilds the overlays already shown, with every box
            // unchecked.
            editLayout.Visibility = isEdit ? ViewStates.Visible : ViewStates.Gone;

            ImageButton imageButton = new ImageButton(this);
            imageButton.SetImageResource(Resource.Drawable.icon_checkbox_unselected);
            imageButton.SetScaleType(ImageView.ScaleType.FitCenter);
            imageButton.SetBackgroundColor(Color.Transparent);
            // Tag 0 is how changeEditState and the delete handler find this checkbox inside its
            // overlay.
            imageButton.Tag = 0;
            imageButton.Click += (sender, e) =>
            {
                // Selected is the only record of a check; nothing else tracks which houses are
                // marked.
                imageButton.Selected = !imageButton.Selected;
            };
            RelativeLayout.LayoutParams imageBtnParams = new RelativeLayout.LayoutParams(checkboxSize, checkboxSize);
            imageBtnParams.AddRule(LayoutRules.AlignParentBottom);
            imageBtnParams.AddRule(LayoutRules.CenterHorizontal);
            editLayout.AddView(imageButton, imageBtnParams);

            // A tap anywhere on the overlay toggles the same checkbox. Because the overlay is
            // clickable and lies on top, taps in edit mode do not reach the column beneath.
            editLayout.Click += (sender, e) =>
            {
                imageButton.Selected = !imageButton.Selected;
            };
            houseLayout.AddView(editLayout);
        }

        /// <summary>
        /// Adds nine cells to itemLayout, one per row, and wires a tap on the whole column. A null
        /// house builds the label column; otherwise the cell text comes from the house's fields.
        /// The parameter named top_textView_height receives the picture-row height from its caller
        /// and sizes row 0.
        /// </summary>
        private void createListItemView(LinearLayout itemLayout, ASHbHouse house, int top_textView_height, int textView_height, int width, int index)
        {
            int height = 0;
            for (int y = 0; y < 9; y++)
            {
                string text = "";
                Color bgColor, textColor;
                if (y == 0)
                {
                    height = top_textView_height;
                    if (house == null)
                    {
                        text = "物件名稱";
                    }
                }
                else
                {
                    height = textView_height;
                    if (y == 1)
                    {
                        if (house == null)
                        {
                            text = "總價";
                        }
                        else
                        {
                            text = house.totalPrice;
                        }
                    }
                    else if (y == 2)
                    {
                        if (house == null)
                        {
                            text = "坪數";
                        }
                        else
                        {
                            text = house.floorSpace;
                        }
                    }
                    else if (y == 3)
                    {
                        if (house == null)
                        {
                            text = "屋齡";
                        }
                        else
                        {
                            text = house.houseAge;
                        }
                    }
                    else if (y == 4)
                    {
                        if (house == null)
                        {
                            text = "格局";
                        }
                        else
                        {
                            text = house.layout;
                        }
                    }
                    else if (y == 5)
                    {
                        if (house == null)
                        {
                            text = "坐向";
                        }
                        else
                        {
                            text = house.direction;
                        }
                    }
                    else if (y == 6)
                    {
                        if (house == null)
                        {
                            text = "車位";
                        }
                        else
                        {
                            text = house.parkingSpace;
                        }
                    }
                    else if (y == 7)
                    {
                        if (house == null)
                        {
                            text = "降價幅度";
                        }
                        else if (house.prePrice != "")
                        {
                            // The 萬元 suffix is stripped and the drop is taken as a percentage of
                            // the earlier price. For example, 1000萬元 before and 900萬元 now gives
                            // (1000 - 900) / 1000 * 100 = 10.00%. A price rise gives a negative
                            // value.
                            float prePrice = float.Parse(house.prePrice.Replace("萬元", ""));
                            float totalPrice = float.Parse(house.totalPrice.Replace("萬元", ""));
                            float percent = (prePrice - totalPrice) / prePrice * 100;
                            text = string.Format("{0:0.00}", percent) + "%";
                        }
                        else
                        {
                            text = "0%";
                        }
                    }
                    else if (y == 8)
                    {
                        if (house == null)
                        {
                            text = "上架時間";
                        }
                        else
                        {
                            text = house.updateTime;
                        }
                    }
                }

                bgColor = Color.White;
                // Even rows, row 0 among them, are gray and odd rows are white, so the stripes
                // line up across all columns.
                if (y % 2 == 0)
                {
                    bgColor = Color.Rgb(234, 234, 234);
                }

                textColor = Color.DarkGray;
                // Labels stay dark gray and house values use the accent color.
                if (house != null)
                {
                    textColor = Color.ParseColor("#9E348E");
                }

                // Row 0 of a house column is its picture with the name over it; the label column
                // gets a plain text cell instead.
                if (y == 0 && house != null)
                {
                    itemLayout.AddView(this.createListImageView(width, height, house));
                }
                else 
                {
                    itemLayout.AddView(this.createListTextView(width, height, bgColor, textColor, text));
                }
            }

            itemLayout.Click += (sender, e) =>
            {
                // Taps on the label column do nothing.
                if (house == null)
                {
                    return;
                }

                var app = (MainApplication)this.Application;
                // A copy of the list in its displayed order is handed to the application, so
                // CurrentIndex refers to a position in that copy.
                app.mHouseDetailSimilarArray = new List<ASHb>(this.mHbHouseList);

                // When the screen was opened from a detail screen, the choice is passed back as a
                // result and this screen closes instead of stacking another detail screen.
                if (isFromHouseDetail)
                {
                    Intent resultIntent = new Intent();
                    resultIntent.PutExtra("HouseID", house.uid);
                    resultIntent.PutExtra("HouseTotalPrice", house.totalPrice);
                    resultIntent.PutExtra("CurrentIndex", index);
                    this.SetResult(Result.Ok, resultIntent);
                    this.Finish();
                    this.OverridePendingTransition(Resource.Animation.activity_down_in, Resource.Animation.activity_down_out);
                    return;
                }

                Intent intent = new Intent(this, typeof(ASHouseDetailWebActivity));
                intent.PutExtra("HouseID", house.uid);
                intent.PutExtra("HouseTotalPrice", house.totalPrice);
                intent.PutExtra("CurrentIndex", index);
                intent.PutExtra("isFromCompare", true);
                // This screen's now_page becomes the next screen's prev_page, which chains the
                // page-view log.
                intent.PutExtra("prev_page", this.Intent.GetStringExtra("now_page"));
                intent.PutExtra("now_page", Consts.kBdScreenHouseDetail);

                this.StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.activity_up_in, Resource.Animation.activity_down_in);
            };
        }

        private RelativeLayout createListTextView(int width, int height, Color bgColor, Color textColor, string text)
        {
            RelativeLayout layout = new RelativeLayout(this);
            layout.LayoutParameters = new RelativeLayout.LayoutParams(width, height);
            layout.SetBackgroundResource(Resource.Color.listItemViewBgColor);
            // The 1 px padding lets the container background show as a thin border around each
            // cell.
            layout.SetPadding(1, 1, 1, 1);

            TextView textView = new TextView(this);
            textView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
            textView.Gravity = GravityFlags.Center;
            textView.Text = text;
            textView.TextSize = 18;
            textView.SetTextColor(textColor);
            textView.SetBackgroundColor(bgColor);
            layout.AddView(textView);

            return layout;
        }

        private RelativeLayout createListImageView(int width, int height, ASHbHouse house)
        {
            RelativeLayout layout = new RelativeLayout(this);
            layout.LayoutParameters = new RelativeLayout.LayoutParams(width, height);
            layout.SetBackgroundResource(Resource.Color.listItemViewBgColor);
            layout.SetPadding(1, 1, 1, 1);

            var imageView = new MyImageView(this);
            imageView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
            imageView.SetScaleType(ImageView.ScaleType.FitXy);
            // Shows the first picture when the house has any, and a placeholder drawable
            // otherwise.
            if (house.pictures.Count > 0)
            {
                imageView.SetImage(house.pictures[0]);
            }
            else
            {
                imageView.SetImageResource(Resource.Drawable.house_unknown);
            }

            layout.AddView(imageView);

            //create textView
            var text = new TextView(this);
            text.SetBackgroundResource(Resource.Color.compareTransparent);
            text.Gravity = GravityFlags.CenterVertical;
            text.Text = house.name;
            text.TextSize = 14;
            text.SetTextColor(Color.White);
            text.SetPadding(20, 0, 20, 0);
            // The name bar covers the bottom third of the picture cell, 172 of 516 px in the
            // example.
            RelativeLayout.LayoutParams textParams = new RelativeLayout.LayoutParams(width, height / 3);
            textParams.AddRule(LayoutRules.AlignParentBottom);
            layout.AddView(text, textParams);

            return layout;
        }

        /// <summary>
        /// Switches between normal and edit mode, reading isEdit before the flip at the end.
        /// Entering edit mode shows each overlay and the delete button, sets the label to 取消,
        /// scrolls toward the bottom and prompts the user. Leaving hides them, restores 編輯 and
        /// scrolls up. Both directions clear every checkbox. Overlays are looked up by index 0 to
        /// Count - 1, so the built columns must match mHbHouseList.
        /// </summary>
        private void changeEditState()
        {
            try
            {
                mButtonEdit.Text = isEdit ? "編輯" : "取消";
                for (int i = 0; i < this.mHbHouseList.Count; i++)
                {
                    CompareEditLayout editLayout = (CompareEditLayout)mLayoutScroll.FindViewWithTag(TAG_EDIT_VIEW + i);
                    editLayout.Visibility = isEdit ? ViewStates.Gone : ViewStates.Visible;
                    ImageButton editButton = (ImageButton)editLayout.FindViewWithTag(0);
                    editButton.Selected = false;
                }
                this.mButtonDelete.Visibility = isEdit ? ViewStates.Gone : ViewStates.Visible;

                if (isEdit)
                {
                    // Posted rather than called directly, so the scroll runs after this click has
                    // been handled.
                    mHandler.Post(scrollToTopAction);
                }
                else
                {
                    mHandler.Post(scrollToBottomAction);
                    Toast.MakeText(this, "請勾選物件進行刪除", ToastLength.Short).Show();
                }

                this.isEdit = !isEdit;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private Action scrollToTopAction = delegate
        {
            // Keeps the horizontal offset and scrolls to the view's own Top position.
            mScrollView.ScrollTo(mScrollView.ScrollX, mScrollView.Top);
        };

        private Action scrollToBottomAction = delegate
        {
            // Keeps the horizontal offset and scrolls to the view's own Bottom position, toward
            // the checkbox strip below the columns.
            mScrollView.ScrollTo(mScrollView.ScrollX, mScrollView.Bottom);
        };
    }
}
