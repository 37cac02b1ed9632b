/*
 * Shows houses on a Google map around a search position and lets the user browse them from
 * markers. OnCreate loads a saved search condition into the shared ASRequestManager. OnMapReady
 * centres the camera, optionally on the device's last known location, and DoRequst asks the
 * manager for houses under a fresh tag. While the fragment is resumed, the manager's replies
 * arrive through MessagingCenter: one message stores the full list, and another carrying the
 * matching tag triggers RefreshAnnotations, which clusters pins by screen distance in Group and
 * draws one bitmap marker per cluster. Tapping a marker loads its cluster into the shared list
 * adapter; panning re-requests at the new centre, while zooming only re-clusters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Content;
using Android.Widget;
using Android.Graphics;


namespace ixnefen.Droid
{
    public class ASMapFragment : Fragment, IOnMapReadyCallback
    {
        private GoogleMap mMap;
        /// <summary>
        /// Used for the first camera move and compared against each camera change to tell a zoom
        /// (re-cluster only) from a pan (new request).
        /// </summary>
        private float mZoomLevel = 15;
        private ListView mListView01;
        private ListView mListView02;
        /// <summary>
        /// One adapter backs both list views; the tapped cluster's size decides which view is
        /// visible.
        /// </summary>
        private ASMapHouseAdapter mAdapter01;
        /// <summary>
        /// Cleared by marker taps and set by the first same-zoom camera change after that, so only
        /// later pans send a request.
        /// </summary>
        private Boolean mIsMapDragging = false;
        /// <summary>
        /// Incremented by each DoRequst; a tag notification redraws only when it equals this value,
        /// so replies to superseded requests don't repaint markers.
        /// </summary>
        private int mRequestTag = 0;
        public List<ASHb> mList = new List<ASHb>();
        /// <summary>
        /// Latest houses from the manager, replaced wholesale by every N_GET_HOUSES_OK message
        /// whatever its tag.
        /// </summary>
        public List<ASHb> mTotalList = new List<ASHb>();
        /// <summary>
        /// Clusters in marker order: each cluster marker's title is its index here.
        /// </summary>
        public List<ASHbGroup> mGroups = new List<ASHbGroup>();
        /// <summary>
        /// Markers added by the last RefreshAnnotations; emptied together with the map in Clear.
        /// </summary>
        private List<Marker> mMarkers = new List<Marker>();

        /// <summary>
        /// Selects the saved condition loaded in OnCreate and whether OnMapReady uses the device
        /// location, so it must be set before OnCreate to affect the loaded condition.
        /// </summary>
        private String mQueryName = Consts.COND_BY_LOCATION;

        public ASMapFragment ()
        {
        }

        public ASMapFragment (String name)
        {
            mQueryName = name;
        }

        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);


            // The condition lives on the ASRequestManager singleton, so later requests and Group's
            // showStore check all read it.
            LoadDefaultCondition ("sale");

        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container,
                                           Bundle savedInstanceState)
        {
            View view = inflater.Inflate (Resource.Layout.as_fragment_map, container, false);

            mListView01 = (ListView)view.FindViewById (Resource.Id.listView01);
            mListView02 = (ListView)view.FindViewById (Resource.Id.listView02);

            mAdapter01 = new ASMapHouseAdapter (Activity, null);
            mListView01.Adapter = mAdapter01;
            mListView01.ItemClick += OnListItemClick;
            mListView01.ScrollStateChanged += ListViewScrollStateChanged;

            mListView02.Adapter = mAdapter01;
            mListView02.ItemClick += OnListItemClick;
            mListView02.ScrollStateChanged += ListViewScrollStateChanged; ;

            return view;

        }


        public override void OnResume ()
        {
            base.OnResume ();

            // Subscriptions exist only between OnResume and OnStop; replies sent outside that
            // window are not received here.
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager,List<ASHb>> (
                this, Consts.N_GET_HOUSES_OK, (sender, list) => {
                    mTotalList = list;
                }
            );


            // The tag arrives separately from the list; markers are rebuilt only for the current
            // request's tag, from whatever mTotalList holds at that moment.
            Xamarin.Forms.MessagingCenter.Subscribe<ASRequestManager,int> (
                this, Consts.N_GET_HOUSES_REQUEST_TAG, (sender, tag) => {
                    if (tag != mRequestTag)
                        return;

                    RefreshAnnotations ();
                }
            );


            SetUpMap ();
        }



        public override void OnStop ()
        {
            base.OnStop ();

            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager,List<ASHb>> (
                this, Consts.N_GET_HOUSES_OK);


            Xamarin.Forms.MessagingCenter.Unsubscribe<ASRequestManager,int> (
                this, Consts.N_GET_HOUSES_REQUEST_TAG);

            HideAllListViews ();
        }


        public void SetQueryName (String name)
        {
            mQueryName = name;
        }

        //
        // MapView
        //
        private void SetUpMap ()
        {
            try {
                // The first resume waits for the map, and OnMapReady then sends the request; later
                // resumes reuse the map and just request again.
                if (mMap == null) {
                    FragmentManager.FindFragmentById<MapFragment> (Resource.Id.map).GetMapAsync (this);
                } else {
                    DoRequst ();
                }

            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }


        }

        //from IOnMapReadyCallback
        public void OnMapReady (GoogleMap map)
        {

            try {
                System.Console.WriteLine ("OnMapReady");
                mMap = map;

                //普通地图
                mMap.MapType = GoogleMap.MapTypeNormal;

                mMap.InfoWindowClick += OnInfoWindowClick;
                mMap.CameraChange += OnCameraChanged;
                mMap.MarkerClick += OnMarkerClicked;
                mMap.MapClick += OnMapClick;

                // Only the location query centres on the device; other queries leave the camera
                // alone and keep the condition's stored position.
                Location currentLocation = mQueryName == Consts.COND_BY_LOCATION ? GetCurrentLocation () : null;
                if (currentLocation != null) {
                    LatLng latlon = new LatLng (
                                        currentLocation.Latitude,
                                        currentLocation.Longitude);

                    mMap.MoveCamera (CameraUpdateFactory.NewLatLngZoom (latlon, mZoomLevel));




                    //标记
                    MarkerOptions option = new MarkerOptions ()
                    .Anchor (0.5f, 1)
                    .SetPosition (latlon)
                    .SetTitle ("-1");

                    // The title "-1" marks the device position: OnMarkerClicked ignores negative
                    // indexes, and the next RefreshAnnotations clears this marker with the rest.
                    mMap.AddMarker (option);

                    // The shared condition keeps coordinates as strings; setting them here makes
                    // the request below search around the device.
                    ASRequestManager.Instance ().mCondition.latitude = currentLocation.Latitude.ToString ();
                    ASRequestManager.Instance ().mCondition.longitude = currentLocation.Longitude.ToString ();
                }

                DoRequst ();

            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }



        }

        public List<ASHbGroup> GetGroups ()
        {
            return mGroups;
        }

        public void DoRequst ()
        {
            try {
                // The tag is handed to the manager so its later tag notification can be matched
                // against mRequestTag.
                mRequestTag ++;
                ASRequestManager.Instance ().DoHbHouseRequest (mRequestTag);


            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }
        }

        private void LoadDefaultCondition (String type)
        {

            try {
                // On failure the manager keeps whatever condition it had before.
                ASRequestManager.Instance ().mCondition = ((MainApplication)Activity.Application).LoadCondition (mQueryName, type);

            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }
        }

        private Android.Locations.Location GetCurrentLocation ()
        {

            try {

                LocationManager lm = (LocationManager)Activity.GetSystemService (Android.Content.Context.LocationService);
                // Last known locations are tried in this order: the GPS provider, the best
                // provider for fine accuracy (enabled or not), and then the network provider. The
                // result can be null, and OnMapReady then requests around the condition's last
                // position.
                Android.Locations.Location location = lm.GetLastKnownLocation (LocationManager.GpsProvider);

                if (location != null)
                    return location;

                Criteria criteria = new Criteria ();
                criteria.Accuracy = Accuracy.Fine;
                string provider = lm.GetBestProvider (criteria, false);
                location = lm.GetLastKnownLocation (provider);

                if (location != null)
                    return location;

                criteria.Accuracy = Accuracy.Coarse;
                location = lm.GetLastKnownLocation (provider);

                if (location != null)
                    return location;
                //NetWork定位
                location = lm.GetLastKnownLocation (LocationManager.NetworkProvider);

                return location;
            } catch (Exception ex) {
                System.Console.WriteLine (ex);
                // Any exception yields null, which OnMapReady treats the same as having no cached
                // fix.
                return null;
            }
        }




        //
        //事件回调
        //
        private void OnInfoWindowClick (object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            try {
                Marker marker = e.Marker;

            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }
        }

        private void Clear ()
        {
            try {
                // GoogleMap.Clear removes every marker, including the device-position marker from
                // OnMapReady.
                mMap.Clear ();

                mMarkers.Clear ();
            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }
        }

        private void RefreshAnnotations ()
        {
            try {


                mGroups.Clear ();
                // Group reads the live map projection, so clusters follow the current zoom and
                // viewport.
                mGroups = Group ();

                Clear ();

                int index = 0;

                foreach (ASHbGroup group in mGroups) {

                    //自定义圆圈
                    Bitmap bmp = CreateBitmap (group);

                    LatLng latlon = new LatLng (group.position.Latitude, group.position.Longitude);

                    // The title carries the cluster's index in mGroups, which OnMarkerClicked
                    // parses back to find the cluster.
                    MarkerOptions option = new MarkerOptions ()
                .Anchor (0.5f, 1)
                .SetPosition (latlon)
                .SetTitle (index.ToString ())
                .SetIcon (BitmapDescriptorFactory.FromBitmap (bmp));

                    var marker = mMap.AddMarker (option);
                    mMarkers.Add (marker);

                    // The bitmap is recycled right after AddMarker has used it; a null from
                    // CreateBitmap needs no recycling.
                    if (bmp != null)
                        bmp.Recycle ();

                    index ++;

                }
            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }


        }

        private Bitmap CreateBitmap (ASHbGroup group)
        {
            try {


                LayoutInflater inflater = Activity.GetSystemService (Activity.LayoutInflaterService) as LayoutInflater;
                View customMarkerView = inflater.Inflate (Resource.Layout.map_marker, null);
                View marker1 = customMarkerView.FindViewById (Resource.Id.marker1);
                View marker2 = customMarkerView.FindViewById (Resource.Id.marker2);

                // Count picks the look: an empty group gives no bitmap, one item uses the
                // single-item view, and more use the counter view showing the item count.
                int count = group.groups.Count;
                if (count == 0)
                    return null;

                if (count == 1) {
                    marker1.Visibility = ViewStates.Visible;
                    marker2.Visibility = ViewStates.Gone;
                    var textView1 = (TextView)customMarkerView.FindViewById (Resource.Id.tv);
                    // A single-item group shows its house's price and area; a lone store group is
                    // not a house and keeps the text empty.
                    var house = group.groups.First () as ASHbHouse;
                    if (house != null)
                        textView1.Text = house.totalPrice + "|" + house.floorSpace;
                }

                if (count > 1) {
                    marker1.Visibility = ViewStates.Gone;
                    marker2.Visibility = ViewStates.Visible;
                    var textView2 = (TextView)customMarkerView.FindViewById (Resource.Id.tv1);
                    textView2.Text = count.ToString ();
                }

                customMarkerView.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.WrapContent,
                                                       ViewGroup.LayoutParams.WrapContent);

                // A zero measure spec means UNSPECIFIED with size 0, so the view measures to its
                // own wrap-content size before being laid out at the origin.
                int widthMeasureSpec = 0;
                int heightMeasureSpec = 0;

                customMarkerView.Measure (widthMeasureSpec, heightMeasureSpec);
                customMarkerView.Layout (0, 0, customMarkerView.MeasuredWidth, customMarkerView.MeasuredHeight);

                // The marker view is drawn into a 16-bit ARGB bitmap of exactly its measured size,
                // which becomes the marker icon.
                Bitmap bitmap = Bitmap.CreateBitmap (customMarkerView.MeasuredWidth,
                                  customMarkerView.MeasuredHeight, Bitmap.Config.Argb4444);
                Canvas canvas = new Canvas (bitmap);
                customMarkerView.Draw (canvas);

                return bitmap;

            } catch (Exception ex) {
                System.Console.WriteLine (ex);
                return null;
            }

        }

        //分组 by pin point
        public List<ASHbGroup> Group ()
        {
            List<ASHbGroup> newList = new List<ASHbGroup> ();

            // Stores only join the result when there are houses; an empty mTotalList returns no
            // groups at all.
            if (mTotalList.Count == 0)
                return newList;


            // With showStore on, each store becomes its own one-item cluster ahead of the house
            // clusters, so store markers take the lowest indexes.
            if (ASRequestManager.Instance ().mCondition.showStore) {
                List<ASHb> shopList = ASRequestManager.Instance ().GetShopList ();
                foreach (ASHbStore shop in shopList) {
                    ASHbGroup newGroup = new ASHbGroup ();
                    newGroup.type = Consts.GROUP_BY_HBSHOP;
                    newGroup.groups.Add (shop);
                    newGroup.calculateCenter ();

                    newList.Add (newGroup);
                }
            }





            // Greedy clustering on a copy: the first remaining pin seeds a cluster that takes
            // every remaining pin within 200 screen pixels of it, then those pins are removed.
            // Example: A at (100,100), B at (250,100) and C at (400,100) give {A,B} (150 px apart)
            // and then {C}, although C is also 150 px from B.
            List<ASHb> mutablePins = new List<ASHb> (mTotalList);



            while (mutablePins.Count > 0) {

                var firstPin = mutablePins [0];

                double lat = Convert.ToDouble (firstPin.latitude);
                double lon = Convert.ToDouble (firstPin.longitude);
                LatLng location = new LatLng (lat, lon);

                // Screen pixels come from the current projection, so the same houses merge into
                // fewer clusters at lower zoom.
                Point point = mMap.Projection.ToScreenLocation (location);


                var newGroup = new ASHbGroup ();

                // Only the seed pin's runtime class name sets the type; other classes leave the
                // group's default type, and members are not checked.
                string name = firstPin.GetType ().Name;
                if (name == "ASHbHouse") {
                    newGroup.type = Consts.GROUP_BY_SALE;
                } else if (name == "ASTransaction") {
                    newGroup.type = Consts.GROUP_BY_TRANSACTION;
                }


                foreach (ASHb pin in mutablePins) {

                    double lat1 = Convert.ToDouble (pin.latitude);
                    double lon1 = Convert.ToDouble (pin.longitude);
                    LatLng location1 = new LatLng (lat1, lon1);

                    Point point1 = mMap.Projection.ToScreenLocation (location1);

                    int dx = Math.Abs (point.X - point1.X);
                    int dy = Math.Abs (point.Y - point1.Y);

                    double distance = Math.Sqrt (dx * dx + dy * dy);

                    // The seed is at distance 0 from itself, so every cluster holds at least one
                    // pin and each pass shrinks the list.
                    if (distance <= 200) {
                        newGroup.groups.Add (pin);
                    }
                }

                if (newGroup.groups.Count > 0) {
                    newGroup.calculateCenter ();

                    newList.Add (newGroup);
                }


                // Except also collapses duplicate entries, using the items' equality.
                mutablePins = mutablePins.Except (newGroup.groups).ToList ();

            }

            return newList;
        }




        private void OnListItemClick (object sender, AdapterView.ItemClickEventArgs e)
        {
            try {
                int index = e.Position;
                // The adapter's list is the tapped cluster set by OnMarkerClicked, so the position
                // indexes into it.
                List<ASHb> list = mAdapter01.GetList ();

                ASHb house = list [index];

                ((MainApplication)Activity.Application).mHouseDetailSimilarArray = list;
                // The whole cluster goes to the application object so the detail screen can page
                // through it starting at CurrentIndex.
                var intent = new Intent (Activity, typeof(ASHouseDetailActivity));
                intent.PutExtra ("HouseID", house.uid);
                intent.PutExtra ("CurrentIndex", index);

                StartActivity (intent);

            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }
        }


        /// <summary>
        /// Raises the list view scroll state changed event.
        /// </summary>
        /// <description>Fixed the Outofmemory crash</description>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void ListViewScrollStateChanged (object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            // The forced collection runs once each time scrolling stops, not while it is in
            // progress.
            if (e.ScrollState == ScrollState.Idle) {
                System.GC.Collect ();
            }
        }

        private void OnCameraChanged (object sender, GoogleMap.CameraChangeEventArgs e)
        {
            try {

                System.Console.WriteLine ("OnCameraChanged = {0}", e.Position.Zoom);

                // Any camera move closes the item lists.
                HideAllListViews ();

                float zoom = e.Position.Zoom;

                // Zooms are compared by string form, so float differences that print alike count
                // as no change. A zoom change only re-clusters the current houses without a new
                // request.
                if (zoom.ToString () != mZoomLevel.ToString ()) {

                    mZoomLevel = zoom;

                    RefreshAnnotations ();

                } else {
                    // Same zoom means a pan: the new target becomes the search centre and a new
                    // request goes out. The first such change after startup or a marker tap only
                    // sets the flag, so for example the initial move to mZoomLevel doesn't add a
                    // request to OnMapReady's own.
                    if (mIsMapDragging) {

                        ASRequestManager.Instance ().mCondition.latitude = e.Position.Target.Latitude.ToString ();
                        ASRequestManager.Instance ().mCondition.longitude = e.Position.Target.Longitude.ToString ();

                        DoRequst ();

                    } else {
                        mIsMapDragging = true;
                    }


                }
            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }


        }







        private void OnMarkerClicked (object sender, GoogleMap.MarkerClickEventArgs e)
        {
            try {
                // Clearing the flag makes the next same-zoom camera change skip the request.
                mIsMapDragging = false;

                System.Console.WriteLine ("OnMarkerClicked = {0}", e.Marker.Title);

                // Titles are cluster indexes from RefreshAnnotations; the device marker's -1 opens
                // nothing.
                var index = Convert.ToInt32 (e.Marker.Title);
                if (index < 0)
                    return;

                ASHbGroup group = mGroups [index];

                int count = group.groups.Count ();

                if (count != 0) {

                    // One item shows listView01 and several show listView02; both are bound to
                    // mAdapter01.
                    if (count == 1) {
                        mListView01.Visibility = ViewStates.Visible;
                        mListView02.Visibility = ViewStates.Gone;
                    } else if (count > 1) {
                        mListView01.Visibility = ViewStates.Gone;
                        mListView02.Visibility = ViewStates.Visible;
                    }

                }

                // The adapter is refilled even for an empty cluster, with the lists' visibility
                // left unchanged in that case.
                mAdapter01.SetList (group.groups);
                mAdapter01.NotifyDataSetChanged ();

            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }

        }

        private void OnMapClick (object sender, GoogleMap.MapClickEventArgs e)
        {
            // Tapping empty map closes the item lists.
            HideAllListViews ();

        }

        private void HideAllListViews ()
        {
            try {
                mListView01.Visibility = ViewStates.Gone;
                mListView02.Visibility = ViewStates.Gone;
            } catch (Exception ex) {
                System.Console.WriteLine (ex);
            }

        }



    }
}
