/*
 * Queries a remote service for objects near a map centre and drops a pin for each name not seen
 * before. DoWork hands the coordinates to getmapob, which posts an XML query as a form field,
 * parses the XML reply and adds pins. It then recentres the map and trims the list of seen names
 * to the newest 150. The map property must be set before DoWork runs, and each call blocks until
 * the response is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using System.Net.Http;

using System.Xml.Linq;
using Xamarin.Forms.Maps;


namespace ixnefen
{
    public class Worker
    {
        public Controls.CustomMap map { get; set; }
        //開始進行通訊工作
        public void DoWork(double latitude,double longitude)
        {
            getmapob(latitude,longitude);      
        }
        /// <summary>
        /// One HttpClient is kept per Worker and reused for every query.
        /// </summary>
        HttpClient client = new HttpClient();
        public void getmapob(double centerLatitude,double centerLongitude)
        {
            // Coordinates use the invariant culture so the decimal point is always a period, for
            // example 25.03 and never 25,03, whatever the device locale.
            string queryXml = "<query tag=\"23434567\">" +
                "<name>GetObjectsByLoaction</name>" +
                "<conditions>" +
                    "<condition name=\"latitude\">"+centerLatitude.ToString(CultureInfo.InvariantCulture)+"</condition>" +
                    "<condition name=\"longitude\">"+centerLongitude.ToString(CultureInfo.InvariantCulture)+ "</condition>" +
                    "<condition name=\"distance\">500</condition>" +
                    "<condition name=\"transactionType\">sale</condition>" +
                    "<condition name=\"priceStart\">0</condition>" +
                    "<condition name=\"priceEnd\">不拘</condition>" +
                "</conditions>" +
            "</query>";

            // The whole XML query travels URL-encoded as the single form field param1.
            var formContent = new FormUrlEncodedContent(new[]
            {
             new KeyValuePair<string, string>("param1", queryXml),
            });

            // Both asynchronous calls are waited on with .Result, so this thread holds until the
            // full body is read.
            var response = client.PostAsync(Consts.HOST_01, formContent).Result;
            var responseData = response.Content.ReadAsStringAsync().Result;
            XDocument xRoot = XDocument.Parse(responseData);

            // Expects root, then objects, then object elements; if none are present the sequence
            // is empty and no pins are added.
            var query = from c in xRoot.Root.Elements("objects").Elements("object")
                        select c;

            foreach (XElement item in query)
            {
                //新增pin
                string name = item.Element("name").Value;
                // Each object needs name, longitude and latitude children, since a missing one
                // makes Element return null and .Value throw.
                string longitude = item.Element("longitude").Value;
                string latitude = item.Element("latitude").Value;
                // Names are the key for skipping duplicates, so two objects sharing a name at
                // different spots give only the first pin.
                if (!addString(name))
                {
                    double lon = Convert.ToDouble(longitude, CultureInfo.InvariantCulture);
                    double lat = Convert.ToDouble(latitude, CultureInfo.InvariantCulture);
                    var position = new Position(lat, lon);
                    CustomPin pin = new CustomPin
                    {
                        Pin = new Pin
                        {
                            Type = PinType.Place,
                            Position = position,
                            Label = name,
                            Address = name,
                        },
                        Id = "sale",
                        Url = "https://developer.xamarin.com/guides/xamarin-forms/application-fundamentals/custom-renderer/map/customized-pin/"
                    };
                    // Only the inner Pin goes on the map; the wrapper's Id and Url are not
                    // attached here.
                    map.Pins.Add(pin.Pin);
                }
            }
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(centerLatitude, centerLongitude), Distance.FromKilometers(0.3)));
            // Trimming runs after all adds, so the list can hold more than 150 names during a
            // call.
            trimList();
        }

        List<String> list = new List<string>();//存放唯一值list
        private void trimList() {
            // Example: with 180 names, count is 30 and index 0 is removed 30 times, keeping the
            // 150 added last.
            if (list.Count > 150)
            {
                int count = list.Count - 150;
                for (int i = 0; i < count; i++)
                {
                    list.Remove(list[0]);
                }
            }            
        }
        /// <summary>
        /// Does a linear search with a case-sensitive Equals. It returns true when s is already
        /// listed, and otherwise appends s and returns false.
        /// </summary>
        public Boolean addString(String s) {
            Boolean flag = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Equals(s)) 
                {
                    flag = true;
                    break;
                }                    
            }
            if (!flag)
            {
                list.Add(s);
                return false;
            }                
            else
            {
                return true;
            }
                
        }

    }
}
