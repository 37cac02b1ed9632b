/*
 * Builds a location query around the given center point, posts it to a server as one form field,
 * parses the XML reply and shows each returned object in the list view. All of this runs inside
 * the constructor and waits for the server, so the page is ready only after the request and
 * parsing finish.
 */
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using System.Xml.Linq;

namespace ixnefen
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainViewXaml : ContentPage
	{
		/// <summary>
		/// Filled in the constructor and then set as the list's item source at its end.
		/// </summary>
		public ObservableCollection<VeggieViewModel> veggies { get; set; }
		HttpClient client = new HttpClient();
		public MainViewXaml(double centerLatitude, double centerLongitude)
		{
			
			// Must run before lstView is used, because it creates the controls declared in the
			// XAML.
			InitializeComponent();
			veggies = new ObservableCollection<VeggieViewModel>();
			// centerLatitude and centerLongitude are joined into the query as latitude and
			// longitude using the invariant number format; the search radius is 500 and only sale
			// listings are asked for.
			string queryXml = "<query tag=\"23434567\"><name>GetObjectsByLoaction</name><conditions><condition name=\"latitude\">" + centerLatitude.ToString(CultureInfo.InvariantCulture) + "</condition>" + "<condition name=\"longitude\">" + centerLongitude.ToString(CultureInfo.InvariantCulture) + "</condition><condition name=\"distance\">500</condition><condition name=\"transactionType\">sale</condition><condition name=\"priceStart\">0</condition><condition name=\"priceEnd\">不拘</condition></conditions></query>";
			
			var postData = new List<KeyValuePair<string, string>>();
			// The whole XML query is sent as the single form field param1.
			postData.Add(new KeyValuePair<string, string>("param1", queryXml));
			var content = new FormUrlEncodedContent(postData);
			var response = client.PostAsync(Consts.HOST_01, content).Result;
			var responseString = response.Content.ReadAsStringAsync().Result;
			XDocument xdoc = XDocument.Parse(responseString);
			// Only object elements under an objects child of the root are read, so a reply without
			// them leaves the list empty.
			foreach (XElement element in xdoc.Root.Elements("objects").Elements("object"))
			{
				// Element returns null for a missing child, so an object lacking any of these
				// eight fields throws here.
				string name = element.Element("name").Value;
				string totalPrice = element.Element("totalPrice").Value;
				string floorSpace = element.Element("floorSpace").Value;
				string layout = element.Element("layout").Value;
				string address = element.Element("address").Value;
				string longitude = element.Element("longitude").Value;
				string latitude = element.Element("latitude").Value;
				string thumbnail = element.Element("thumbnail").Value;
				(new Label { Text = "Transparent"}).BackgroundColor = Color.Transparent;
				// Floor space and layout get fixed text joined around the raw values, while
				// longitude and latitude are not passed on.
				veggies.Add(new VeggieViewModel{Name=name, TotalPrice = totalPrice , FloorSpace="建坪"+floorSpace+"坪" ,Layout="|"+layout ,Address=address,Image=thumbnail});
			}
			lstView.ItemsSource = veggies;
		}
	}
}
