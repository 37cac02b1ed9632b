/*
 * Builds a page whose content is a stack layout holding a map. It starts a Worker on that map at
 * the given coordinates and centers the view there with a 0.3 km radius. A PropertyChanged handler
 * then recenters the map, with the same radius, whenever the visible center has moved more than
 * 0.001 degrees from the last recorded center. A string list beside it keeps unique entries
 * through addString and can be trimmed to its newest 150 by trimList.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Forms.Maps;
using ixnefen.Controls;

namespace ixnefen
{
	public partial class MapPage : ContentPage
	{
		public Button MainButton { get; set; }
        public CustomMap map { get; set; }

        HttpClient client;
        public MapPage(double latitude, double longitude)
		{
        
            client = new HttpClient();
            list = new List<string>();

            MainButton = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Text = "Click Me",
                
            };

            this.Title = "示範不動產";

            map = new CustomMap
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var myRelativeLayout = new RelativeLayout
            {

                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Fill    
            };
            // Each constraint reads the parent's X, Y, Width and Height, so the map covers the
            // whole relative layout.
            myRelativeLayout.Children.Add(map, Constraint.RelativeToParent(parent => parent.X),
                   Constraint.RelativeToParent(parent => parent.Y),
                    Constraint.RelativeToParent(parent => parent.Width),
                     Constraint.RelativeToParent(parent => parent.Height));
       
            var rel = new StackLayout
            {
              
            };
            rel.Children.Add(myRelativeLayout);
            Content = rel;

            // The Worker gets the map before the first MoveToRegion below.
            getmapob(latitude, longitude);


          map.MoveToRegion(MapSpan.FromCenterAndRadius(
                   new Position(latitude, longitude),
                   Distance.FromKilometers(0.3)));

            map.PropertyChanged += (sender, e) =>
            {

                Map myMap= sender as Map;
                if (myMap.VisibleRegion != null)
                {
                    // The stored center starts at 0,0, so the first real region passes; a center
                    // at latitude 25.0 differs by 25 > 0.001. After that, only a move of more than
                    // 0.001 degrees on either axis passes, so a region whose center is already
                    // stored does not re-enter this branch.
                    if (Math.Abs(myMap.VisibleRegion.Center.Latitude - oldLatitude) > 0.001 ||
                                Math.Abs(myMap.VisibleRegion.Center.Longitude - oldLongitude) > 0.001)
                    {
                     
                        oldLatitude = myMap.VisibleRegion.Center.Latitude;
                        oldLongitude = myMap.VisibleRegion.Center.Longitude;

                        selcetcount++;


                        // Keeps the new center but resets the radius to 0.3 km.
                        map.MoveToRegion(MapSpan.FromCenterAndRadius(
                       new Position(myMap.VisibleRegion.Center.Latitude, myMap.VisibleRegion.Center.Longitude),
                       Distance.FromKilometers(0.3)));
                    }
                }

            };
          
        }
        public void getmapob(double latitude, double longitude)
        {
            new Worker { map = map }.DoWork(latitude, longitude);


        }
        List<string> list;
        /// <summary>
        /// Center last handled by the PropertyChanged handler.
        /// </summary>
        double oldLatitude, oldLongitude;
       
        int selcetcount;

        /// <summary>
        /// Removes entries from the front until 150 remain; with 160 entries, count is 10. Lists of
        /// 150 or fewer are untouched.
        /// </summary>
        private void trimList()
        {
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
        /// Returns true and leaves the list unchanged when an equal string is already present;
        /// otherwise appends it and returns false. The scan is linear over all entries.
        /// </summary>
        public bool addString(string s)
        {
            bool had = false;

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Equals(s))
                {
                    had = true;
                    break;
                }
            }

            if (!had)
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
