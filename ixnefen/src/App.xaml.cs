using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Json;


namespace ixnefen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Start at 0 and are not set here, so readers should treat 0 as not yet measured.
        /// </summary>
        public static double ScreenHeight = 0;
        public static double ScreenWidth = 0;
        public static int statusbar_height = 0;
        public App()
        {
            InitializeComponent();

            MainPage = new MainPageCS(0, 0);
        }
        public App(double latitude, double longitude)
        {
            // Loads App.xaml resources before the main page is built.
            InitializeComponent();


            // latitude and longitude pass through unchanged, in this order.
            MainPage = new MainPageCS(latitude, longitude);
        }


        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
    
}
