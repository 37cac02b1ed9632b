/*
 * Shows the houses around one coordinate as a scrolling list of cards. The constructor does all
 * the work. It posts an XML query to a server and waits for the reply, then parses the XML it gets
 * back. For each returned object it adds a card with a thumbnail and seven text fields to one
 * vertical stack. The only state kept is the HttpClient field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Xml.Linq;
using Xamarin.Forms;

namespace ixnefen
{
//---------------------------------------------------
//           列表模式
//---------------------------------------------------

    public class ListPage : ContentPage
    {

        /// <summary>
        /// Created in the constructor and used for one POST per page.
        /// </summary>
        HttpClient client;

        /// <summary>
        /// Both .Result calls wait, so the constructor returns only after the reply is read and
        /// every card is built.
        /// </summary>
        public ListPage(double latitude, double longitude)

        {
            client = new HttpClient();

            // latitude and longitude are inserted with the invariant number format, so the
            // coordinates keep a decimal point in every locale. The distance, transaction type and
            // price range are fixed for every query.
            string queryXml = "<query tag=\"23434567\"><name>GetObjectsByLoaction</name><conditions><condition name=\"latitude\">" + latitude.ToString(CultureInfo.InvariantCulture) + "</condition><condition name=\"longitude\">" + longitude.ToString(CultureInfo.InvariantCulture) + "</condition><condition name=\"distance\">500</condition><condition name=\"transactionType\">sale</condition><condition name=\"priceStart\">0</condition><condition name=\"priceEnd\">不拘</condition></conditions></query>";

            // 送出的參數
            var postData = new List<KeyValuePair<string, string>>();
            // The whole query travels as the value of the form field param1. FormUrlEncodedContent
            // percent-encodes its angle brackets and quotes.
            postData.Add(new KeyValuePair<string, string>("param1", queryXml));

            // 建立 HttpContent，並包含上述 XML 字串參數；編碼為 UTF-8
            HttpContent content = new FormUrlEncodedContent(postData);


            // 送出 HTTP POST 請求，取得回應內容
            var response = client.PostAsync(Consts.HOST_01, content).Result;

            // 讀取回應 XML (假設為 UTF-8 編碼)
            var xml = response.Content.ReadAsStringAsync().Result;

            // 解析 XML
            var doc = XDocument.Parse(xml);


            // Only object elements inside an objects element directly under the root are taken. If
            // the root has no objects element, the sequence is empty and no error occurs. For
            // example, a root holding objects with two object children yields two cards.
            var objectElements = doc.Root.Elements("objects").Elements("object");


            var houses = new StackLayout();
            // The stack is placed in a ScrollView before the cards are added, so a long list can
            // scroll. Children added later still show.
            Content = new ScrollView { Content = houses };
            foreach (var objectElement in objectElements)
            {
                {
                    // Element returns null for a missing child, and the .Value reads below would
                    // then throw, so each object needs all eight children.
                    var objectName = objectElement.Element("name");
                    var objectPrice = objectElement.Element("totalPrice");
                    var objectFloorSpace = objectElement.Element("floorSpace");
                    var objectLayout = objectElement.Element("layout");
                    var objectAddress = objectElement.Element("address");
                    var objectLongitude = objectElement.Element("longitude");
                    var objectLatitude = objectElement.Element("latitude");
                    var objectPic = objectElement.Element("thumbnail");

                    // The thumbnail text must be an absolute URI; new Uri throws on a relative or
                    // malformed string.
                    var pic_string = objectPic.Value;
                    // A 200-unit height with Aspect.Fill stretches the picture to fill the card
                    // width and ignores its aspect ratio.
                    Xamarin.Forms.Image masterImage = new Xamarin.Forms.Image()
                    {
                        HeightRequest = 200,

                        Aspect = Aspect.Fill,
                        Source = ImageSource.FromUri(new Uri(pic_string))
                    };
                    // Each label shows the element's raw text with no number or currency
                    // formatting.
                    Label name_Label = new Label
                    {
                        Text = objectName.Value,
                    };
                    Label price_Label = new Label
                    {
                        Text = objectPrice.Value,
                    };
                    Label floorSpace_Label = new Label
                    {
                        Text = objectFloorSpace.Value,
                    };
                    Label layout_Label = new Label
                    {
                        Text = objectLayout.Value,
                    };
                    Label address_Label = new Label
                    {
                        Text = objectAddress.Value,
                    };
                    Label longitude_Label = new Label
                    {
                        Text = objectLongitude.Value,
                    };
                    Label latitude_Label = new Label
                    {
                        Text = objectLatitude.Value,
                    };
                    // Card order is picture, name, price, floor space, layout, address, longitude,
                    // latitude.
                    var stackLayout = new StackLayout
                    {
                        Children = {
                            masterImage,
                            name_Label,
                            price_Label,
                            floorSpace_Label,
                            layout_Label,
                            address_Label,
                            longitude_Label,
                            latitude_Label
                        }
                    };
                    // Each object's layout is added to the page's scrolling list, so every house
                    // is shown. When no objects come back, the list stays empty.
                    houses.Children.Add(stackLayout);
                }

            }

        }
    }
}
