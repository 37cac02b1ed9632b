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
        /// <summary>
        /// Must be set before DoWork is called; every call ends by moving this map, even when the
        /// server returns no objects.
        /// </summary>
        public Controls.CustomMap map { get; set; }
        //開始進行通訊工作
        public void DoWork(double i,double j)
        {
            // i is the latitude and j is the longitude, as used in the query and in the Position
            // below.
            getmapob(i,j);      
        }
        /// <summary>
        /// One client is kept and reused for every request this worker makes.
        /// </summary>
        HttpClient client = new HttpClient();
        public void getmapob(double i,double j)
        {
            string XML = "<query tag=\"23434567\">" +
                "<name>GetObjectsByLoaction</name>" +
                "<conditions>" +
                    "<condition name=\"latitude\">"+i.ToString(CultureInfo.InvariantCulture)+"</condition>" +
                    "<condition name=\"longitude\">"+j.ToString(CultureInfo.InvariantCulture)+ "</condition>" +
                    "<condition name=\"distance\">500</condition>" +
                    "<condition name=\"transactionType\">sale</condition>" +
                    "<condition name=\"priceStart\">0</condition>" +
                    "<condition name=\"priceEnd\">不拘</condition>" +
                "</conditions>" +
            "</query>";

            var formContent = new FormUrlEncodedContent(new[]
            {
             new KeyValuePair<string, string>("param1", XML),
            });

            // Blocks until the server answers. A failed request or unparsable reply throws here,
            // before any pin is added.
            var response2 = client.PostAsync(Consts.HOST_01, formContent).Result;
            var response_data2 = response2.Content.ReadAsStringAsync().Result;
            XDocument xRoot = XDocument.Parse(response_data2);

            // Only object elements under objects under the root are read; if there are none, no
            // pins are added.
            var query = from c in xRoot.Root.Elements("objects").Elements("object")
                        select c;

            foreach (XElement item in query)
            {
                //新增pin
                string name = item.Element("name").Value;
                string longitude = item.Element("longitude").Value;
                string latitude = item.Element("latitude").Value;
                // The name is the only key, so two homes with the same name get a single pin.
                Boolean flag = addString(name);
                if (!flag)
                {
                    // Throws on text that is not a number, which stops the remaining objects and
                    // the map move.
                    double lon = Convert.ToDouble(longitude, CultureInfo.InvariantCulture);
                    double lat = Convert.ToDouble(latitude, CultureInfo.InvariantCulture);
                    // Position takes latitude first, then longitude.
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
                    map.Pins.Add(pin.Pin);
                }
            }
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(i, j), Distance.FromKilometers(0.3)));
            // Trimming runs after the whole batch, so the list can pass 150 during a loop.
            cl();
        }

        List<String> list = new List<string>();//存放唯一值list
        /// <summary>
        /// Drops the oldest names from the front. For example, 160 entries lose the first 10. Names
        /// dropped here can be pinned again later.
        /// </summary>
        private void cl() {
            if (list.Count > 150)
            {
                int count = list.Count - 150;
                for (int i = 0; i < count; i++)
                {
                    String s = list[0];
                    list.Remove(s);
                }
            }            
        }
        /// <summary>
        /// Returns true if s was already stored, leaving the list unchanged. Otherwise it appends s
        /// and returns false. The match is case-sensitive.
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
