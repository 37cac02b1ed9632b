using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System.Net.Http;

namespace ixnefen
{

//---------------------------------------------------
//           主畫面結構
//---------------------------------------------------
    public class MainPageCS : FlyoutPage
    {
        MasterPageCS masterPage;

        //宣告與雲端溝通
        HttpClient client;// Http 連線物件
        double lat, lon;

        public MainPageCS(double latitude, double longitude)
        {
            
            client = new HttpClient();
            lat = latitude;
            lon = longitude;

            masterPage = new MasterPageCS();
            Flyout = masterPage;

            // The start page is the map centred on latitude and longitude, and the menu later
            // replaces it rather than pushing onto it.
            Detail = new NavigationPage(new MapPage(latitude, longitude))
            {
                BarTextColor = Color.White,
            };

            //選單
            masterPage.ListView.ItemSelected += OnItemSelected;

        }

        // Menu 中的項目是按下去的處理 
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                // MapPage opens at the position this page was given; any other TargetType must
                // name a Page type with a public parameterless constructor.
                Detail = new NavigationPage(item.TargetType == typeof(MapPage) ? new MapPage(lat, lon) : (Page)System.Activator.CreateInstance(item.TargetType))
                {
                    BarBackgroundColor = Color.FromRgb(117, 183, 36),
                    BarTextColor = Color.White,
                };
                // Clearing the selection lets the same item be chosen again; this re-raises
                // ItemSelected with a null item, which the null check ignores.
                masterPage.ListView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
