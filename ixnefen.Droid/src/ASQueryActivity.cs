/*
 * Edits, in place, the shared search condition held by ASRequestManager. The field list shows each
 * field with its current value, and tapping a field fills a second list with its choices. Which
 * fields appear depends on the query name and type from the intent. Choosing an option writes into
 * the condition and redraws the fields. For non-price types, region choices toggle and keep the
 * option list open. Street choices come from data the request manager loads per county, and a
 * message subscription redraws them when they arrive. Submitting resets the page and saves the
 * condition under a key built from the name and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// 條件搜尋: edits the search condition of the list or map that opened it. Tapping a field
    /// lists its choices below it. 搜尋 keeps the condition for its query and type and returns
    /// isQuery; back returns without a search.
    /// </summary>
    [Activity(Label = "ASQueryActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASQueryActivity : Activity
    {
        /// <summary>
        /// These labels serve both as row text and as the keys on which the switches in
        /// GetFieldValue, ShowOptions and ChooseOption branch.
        /// </summary>
        private const string F_COUNTY = "縣市";
        private const string F_REGION = "區域";
        private const string F_STREET = "街道";
        private const string F_PRICE = "總價";
        private const string F_RENT = "租金";
        private const string F_AREA = "坪數";

        /// <summary>
        /// Range choices: ChooseOption splits each on ~ into a start and an end, and 不拘 alone means
        /// no limit.
        /// </summary>
        private static readonly string[] PRICE_RANGES = { "不拘", "0~500", "500~1000", "1000~2000", "2000~不拘" };
        private static readonly string[] RENT_RANGES = { "不拘", "0~1", "1~2", "2~4", "4~不拘" };
        private static readonly string[] AREA_RANGES = { "不拘", "0~20", "20~40", "40~60", "60~不拘" };

        /// <summary>
        /// Query name and type from the intent; together they decide which fields are shown and the
        /// key the condition is saved under.
        /// </summary>
        private string mQueryName;
        private string mQueryType;
        /// <summary>
        /// Taken from the request manager; every choice is written straight into this condition.
        /// </summary>
        private ASCondition mCondition;
        private List<string> mFields = new List<string>();
        /// <summary>
        /// The field whose options are open, or empty when none are; the street message handler and
        /// ChooseOption both read it.
        /// </summary>
        private string mField = "";
        /// <summary>
        /// The raw values behind the option rows; ChooseOption indexes it by the tapped position,
        /// so it must stay in the same order as the rows shown.
        /// </summary>
        private string[] mOptions = new string[0];
        private ListView mFieldListView;
        private ListView mOptionListView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.acty_query);

            // Without extras, the screen edits a location query for sale.
            mQueryName = Intent.GetStringExtra("query_name") ?? Consts.COND_BY_LOCATION;
            mQueryType = Intent.GetStringExtra("query_type") ?? "sale";
            mCondition = ASRequestManager.Instance().mCondition;

            // Example: a region search for price shows 縣市, 區域, 街道; a region search for rent shows
            // 縣市, 區域, 租金, 坪數; a location search for sale shows only 總價 and 坪數.
            if (mQueryName == Consts.COND_BY_REGION)
            {
                mFields.Add(F_COUNTY);
                mFields.Add(F_REGION);
                if (mQueryType == "price")
                {
                    mFields.Add(F_STREET);
                }
            }
            if (mQueryType != "price")
            {
                mFields.Add(mQueryType == "rent" ? F_RENT : F_PRICE);
                mFields.Add(F_AREA);
            }

            mFieldListView = FindViewById<ListView>(Resource.Id.listview_query);
            mFieldListView.ItemClick += (sender, e) => ShowOptions(mFields[e.Position]);
            mOptionListView = FindViewById<ListView>(Resource.Id.listview_option);
            mOptionListView.ItemClick += (sender, e) => ChooseOption(e.Position);
            FindViewById<Button>(Resource.Id.btnQuerySubmit).Click += OnSubmitClick;

            // Streets come from the server, region by region.
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager>(this, Consts.N_GET_REGIONS, (sender) => {
                // Redraws the streets only while their options are open; otherwise the new streets
                // are read the next time 街道 is tapped.
                if (mField == F_STREET)
                {
                    ShowOptions(F_STREET);
                }
            });
            // Requests the streets for the current county up front whenever a street field is
            // shown.
            if (mFields.Contains(F_STREET))
            {
                ASRequestManager.Instance().DoGetRegionsRequest(mCondition.county);
            }
            ReloadFields();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the subscription so the handler no longer runs for this destroyed screen.
            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager>(this, Consts.N_GET_REGIONS);
        }

        private void ReloadFields()
        {
            // Each row reads label：value, for example 總價：0 ~ 不拘 after 不拘 was chosen.
            string[] rows = mFields.Select(field => field + "：" + GetFieldValue(field)).ToArray();
            // A fresh adapter on every call keeps the rows in step with the condition.
            mFieldListView.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, rows);
        }

        private string GetFieldValue(string field)
        {
            switch (field)
            {
                case F_COUNTY:
                    return mCondition.county;
                case F_REGION:
                    // Price queries hold a single region, while the other types keep a checklist
                    // in regionDataArray.
                    if (mQueryType == "price")
                    {
                        return mCondition.region;
                    }
                    string[] regions = mCondition.regionDataArray.Where(data => data.isOn).Select(data => data.title).ToArray();
                    // Example: checked regions A and B show as A、B; with none checked the row
                    // shows 不拘.
                    return regions.Length == 0 ? "不拘" : string.Join("、", regions);
                case F_STREET:
                    // An empty street means no street limit.
                    return mCondition.street == "" ? "不拘" : mCondition.street;
                case F_PRICE:
                    return mCondition.priceStart + " ~ " + mCondition.priceEnd;
                case F_RENT:
                    return mCondition.rentStart + " ~ " + mCondition.rentEnd;
                default:
                    return mCondition.areaStart + " ~ " + mCondition.areaEnd;
            }
        }

        private string[] GetRegions()
        {
            // The county's position in county_names picks its region array; a county not in that
            // array gives no regions.
            int countyIndex = Array.IndexOf(Resources.GetStringArray(Resource.Array.county_names), mCondition.county);
            // Region arrays kept in the same order as county_names.
            int[] regionArrays = { Resource.Array.regions_taipei, Resource.Array.regions_new_taipei };
            return countyIndex < 0 ? new string[0] : Resources.GetStringArray(regionArrays[countyIndex]);
        }

        private void ShowOptions(string field)
        {
            // Remembered so that ChooseOption knows which field the tapped row belongs to.
            mField = field;
            switch (field)
            {
                case F_COUNTY:
                    mOptions = Resources.GetStringArray(Resource.Array.county_names);
                    break;
                case F_REGION:
                    mOptions = GetRegions();
                    break;
                case F_STREET:
                    // 不拘 is always row 0 and empty street names are dropped; ChooseOption maps row
                    // 0 back to an empty street.
                    mOptions = new string[] { "不拘" }.Concat(ASRequestManager.Instance().GetStreetsBy(mCondition.region).Where(street => street != "")).ToArray();
                    break;
                case F_PRICE:
                    mOptions = PRICE_RANGES;
                    break;
                case F_RENT:
                    mOptions = RENT_RANGES;
                    break;
                default:
                    mOptions = AREA_RANGES;
                    break;
            }
            string[] rows = mOptions;
            if (field == F_REGION && mQueryType != "price")
            {
                // Several regions can be checked for houses; a check mark shows each one.
                rows = mOptions.Select(region => (mCondition.regionDataArray.Any(data => data.isOn && data.title == region) ? "✓ " : "") + region).ToArray();
            }
            mOptionListView.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, rows);
            mOptionListView.Visibility = ViewStates.Visible;
        }

        private void ChooseOption(int position)
        {
            string option = mOptions[position];
            // Example: 1000~2000 gives 1000 and 2000, 2000~不拘 gives 2000 and 不拘, and 不拘 gives 0
            // and 不拘. The split is done for every field, but only the range cases use it.
            string[] range = option == "不拘" ? new string[] { "0", "不拘" } : option.Split('~');
            switch (mField)
            {
                case F_COUNTY:
                    // A new county clears the checked regions and the street and preselects its
                    // first region, or an empty one if it has none, because the old values
                    // belonged to the previous county.
                    mCondition.county = option;
                    mCondition.regionDataArray = new List<ASCheckboxData>();
                    mCondition.region = GetRegions().FirstOrDefault() ?? "";
                    mCondition.street = "";
                    if (mFields.Contains(F_STREET))
                    {
                        // Requests the streets of the new county; the message handler redraws them
                        // if the street options are open.
                        ASRequestManager.Instance().DoGetRegionsRequest(option);
                    }
                    break;
                case F_REGION:
                    if (mQueryType == "price")
                    {
                        // The street is cleared because it belonged to the previous region.
                        mCondition.region = option;
                        mCondition.street = "";
                        break;
                    }
                    // Toggles the tapped region, creating its entry the first time: tapping an
                    // unlisted region adds it as on, and tapping it again turns it off.
                    ASCheckboxData checkbox = mCondition.regionDataArray.FirstOrDefault(data => data.title == option);
                    if (checkbox == null)
                    {
                        checkbox = new ASCheckboxData { title = option };
                        mCondition.regionDataArray.Add(checkbox);
                    }
                    checkbox.isOn = !checkbox.isOn;
                    ReloadFields();
                    // Returns early so the option list stays open for more regions, redrawn with
                    // the new check marks.
                    ShowOptions(F_REGION);
                    return;
                case F_STREET:
                    // Row 0 is the 不拘 entry, saved as an empty street.
                    mCondition.street = position == 0 ? "" : option;
                    break;
                case F_PRICE:
                    mCondition.priceStart = range[0];
                    mCondition.priceEnd = range[1];
                    break;
                case F_RENT:
                    mCondition.rentStart = range[0];
                    mCondition.rentEnd = range[1];
                    break;
                default:
                    mCondition.areaStart = range[0];
                    mCondition.areaEnd = range[1];
                    break;
            }
            // Any other choice closes the option list and clears mField, so a late street message
            // won't reopen it.
            mOptionListView.Visibility = ViewStates.Gone;
            mField = "";
            ReloadFields();
        }

        private string GetConditionKey()
        {
            if (mQueryName == Consts.COND_BY_REGION)
            {
                // Example: region with rent gives COND_FOR_REGION_RENT; any type other than rent
                // or price, such as sale, falls to the SALE key.
                return mQueryType == "rent" ? Consts.COND_FOR_REGION_RENT : mQueryType == "price" ? Consts.COND_FOR_REGION_PRICE : Consts.COND_FOR_REGION_SALE;
            }
            return mQueryType == "rent" ? Consts.COND_FOR_LOCATION_RENT : mQueryType == "price" ? Consts.COND_FOR_LOCATION_PRICE : Consts.COND_FOR_LOCATION_SALE;
        }

        private void OnSubmitClick(object sender, EventArgs e)
        {
            // A new condition starts again from its first page.
            mCondition.page = "1";
            ((MainApplication)Application).SaveCondition(mCondition, GetConditionKey());

            Intent intent = new Intent();
            intent.PutExtra("isQuery", true);
            // An OK result carrying isQuery tells the opener that a new search condition was
            // saved.
            SetResult(Result.Ok, intent);
            Finish();
            OverridePendingTransition(Resource.Animation.anim_left_right_in, Resource.Animation.anim_left_right_out);
        }
    }
}
