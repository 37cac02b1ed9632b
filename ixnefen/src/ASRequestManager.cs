/*
 * Handles the app's server traffic through one shared object. Each public Do… method builds a
 * request body, which is an XML query in a form field, a JSON body or a multipart form. It starts
 * a private async helper without awaiting it. The helper posts the request, parses the reply and
 * publishes the outcome through Xamarin.Forms MessagingCenter under a Consts message name, with a
 * failure message for most errors. Search criteria come from the public mCondition object, so
 * callers fill it in before building a query or starting a house request. Parsed listings, shops,
 * regions and living areas live in instance collections that each reply clears and refills, and
 * subscribers receive those same collection objects. Badge counters and helpers for editing a
 * stored XML house list and sorting listings round out the class.
 */
namespace ixnefen
{
    using System;
    using System.Collections.Generic;
    using System.Json;
    using System.Linq;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Xamarin.Forms;

    /// <summary>
    /// No method takes a lock around the instance collections, so replies from overlapping requests
    /// all write into the same mHouseList, mShopList, mRegions and mLivingAreaList.
    /// </summary>
    public class ASRequestManager
    {
        /// <summary>
        /// Guards only the first creation of the shared instance in Instance().
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Marked volatile so a thread that reads it outside the lock sees either null or a fully
        /// constructed object, never a half-built one.
        /// </summary>
        private static volatile ASRequestManager _instance;
        /// <summary>
        /// Search criteria read at call time by BuildXmlString, DoTransactedRequest and the HTML
        /// request, and read again by parseHouse and OrderBy when a reply is handled. A change made
        /// between sending a request and receiving its reply therefore affects how that reply is
        /// filtered and sorted.
        /// </summary>
        public ASCondition mCondition = new ASCondition();
        /// <summary>
        /// Holds the listings or transactions from the latest reply. This same instance is sent
        /// with N_GET_HOUSES_OK, so a subscriber that keeps the reference sees every later Clear
        /// and refill.
        /// </summary>
        private List<ASHb> mHouseList = new List<ASHb>();
        /// <summary>
        /// Shops, filled either by parseHouse from shop nodes inside a house reply or by the store
        /// request. Each of those paths clears the list before refilling it.
        /// </summary>
        private List<ASHb> mShopList = new List<ASHb>();
        /// <summary>
        /// Maps a region name to its street names and is rebuilt on every regions reply. A region
        /// sent with no streets maps to a zero-length array, not null.
        /// </summary>
        private Dictionary<string, string[]> mRegions = new Dictionary<string, string[]>();
        /// <summary>
        /// Living areas from the latest GetLivingArea reply, flattened across all living_areas
        /// groups.
        /// </summary>
        private List<ASLivingArea> mLivingAreaList = new List<ASLivingArea>();
        /// <summary>
        /// Sent as deviceToken with appointment requests. It stays empty until SetDeviceToken is
        /// called.
        /// </summary>
        private string mDeviceToken = "";
        /// <summary>
        /// Unread count for the search channel. Whenever it changes, slot 8 of mMenuBadges is
        /// recomputed as its sum with mMenuSuggestBadge.
        /// </summary>
        private int mMenuSearchBadge = 0;
        private int mMenuSuggestBadge = 0;
        /// <summary>
        /// Eleven badge slots indexed by menu position. Slot 8 is written only as the search plus
        /// suggest total.
        /// </summary>
        private int[] mMenuBadges = new int[11];

        /// <summary>
        /// Private, so Instance() is the only way to obtain the object.
        /// </summary>
        private ASRequestManager()
        {
        }

        /// <summary>
        /// Uses double-checked locking. The outer null test skips the lock once the instance
        /// exists. The inner test stops a second thread that passed the outer test at the same
        /// moment from creating another instance after the first one releases the lock.
        /// </summary>
        public static ASRequestManager Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new ASRequestManager();
                    }
                }
            }
            return _instance;
        }

        public void SetDeviceToken(string deviceToken)
        {
            mDeviceToken = deviceToken;
        }

        /// <summary>
        /// Writes at positions 11 and above are ignored silently rather than throwing.
        /// </summary>
        public void SetMenuBadge(int position, int badge)
        {
            if (position < mMenuBadges.Length)
            {
                mMenuBadges[position] = badge;
            }
        }

        /// <summary>
        /// Returns 0 for positions past the end of the array, so callers cannot tell an unset slot
        /// from an out-of-range one.
        /// </summary>
        public int GetMenuBadge(int position)
        {
            if (position < mMenuBadges.Length)
            {
                return mMenuBadges[position];
            }
            return 0;
        }

        /// <summary>
        /// Returns the stored array itself, because arrays are reference types. Writing into the
        /// result changes the badges directly, without the range check in SetMenuBadge.
        /// </summary>
        public int[] GetMenuBagdes()
        {
            return mMenuBadges;
        }

        /// <summary>
        /// Stores the search count and recomputes slot 8 from both counters. For example, search 3
        /// with suggest 2 puts 5 in slot 8, and a later SetMenuSearchBadge(0) leaves 2 there.
        /// </summary>
        public void SetMenuSearchBadge(int badge)
        {
            mMenuSearchBadge = badge;
            SetMenuBadge(8, mMenuSearchBadge + mMenuSuggestBadge);
	    }

        public int GetMenuSearchBadge()
        {
            return mMenuSearchBadge;
        }

        /// <summary>
        /// Mirrors SetMenuSearchBadge for the suggest counter and keeps slot 8 equal to the sum of
        /// both.
        /// </summary>
        public void SetMenuSuggestBadge(int badge)
        {
            mMenuSuggestBadge = badge;
            SetMenuBadge(8, mMenuSearchBadge + mMenuSuggestBadge);
	    }

        public int GetMenuSuggestBadge()
        {
            return mMenuSuggestBadge;
        }

        /// <summary>
        /// Returns the live list, not a snapshot, so its contents change with the next reply.
        /// </summary>
        public List<ASHb> GetHouseList()
        {
            return mHouseList;
        }

        public List<ASHb> GetShopList()
        {
            return mShopList;
        }

        /// <summary>
        /// Never returns null. An unknown region, or a region stored with a null value, yields a
        /// one-element array holding an empty string. A region whose reply listed no streets yields
        /// a zero-length array.
        /// </summary>
        public string[] GetStreetsBy(string region)
        {
            if (mRegions.Keys.Contains(region))
            {
                string[] streets = mRegions[region];
                if (streets == null)
                    streets = new string[] { "" };
                return streets;
            }
            else
            {
                return new string[] { "" };
            }
        }
        #region 記錄

        /// <summary>
        /// Parses the stored XML and inserts the house's element as the first child of the root, so
        /// the newest entry comes first. XElement.ToString returns only the root element with no
        /// XML declaration, and malformed input throws XmlException to the caller.
        /// </summary>
        public String AddToXmlString(string xmlstring, ASHbHouse house)
        {
            XElement rootElement = XDocument.Parse(xmlstring).Root;
            rootElement.AddFirst(house.ToElement());
            return rootElement.ToString();
        }

        /// <summary>
        /// Keeps the first limit object elements and drops the rest. The output root is always
        /// renamed objects, and any root children that are not object elements are left out.
        /// </summary>
        public String CheckAndLimitFromXmlString(string xmlstring, int limit)
        {
            // Elements returns a lazy query over the parsed root. Every Count() and ElementAt()
            // call walks the current children again, so removing a node shifts the positions of
            // the nodes after it.
            IEnumerable<XElement> nodes = XDocument.Parse(xmlstring).Root.Elements("object");
            if (nodes.Count() > limit)
            {
                // Walks from the last index down so that each removal leaves the lower indexes
                // unchanged. With 5 objects and a limit of 3, i takes the values 4 and then 3,
                // removing two nodes and leaving indexes 0 to 2.
                for (int i = nodes.Count() - 1; i >= limit; i--)
                {
                    nodes.ElementAt(i).Remove();
                }
            }
            // The surviving nodes still belong to the parsed document, and LINQ to XML adds copies
            // of elements that already have a parent. The new root therefore gets its own copies.
            XElement rootElement = new XElement("objects");
            rootElement.Add(nodes);
            return rootElement.ToString();
        }

        /// <summary>
        /// Removes only the first object whose id child equals house.uid; later duplicates stay.
        /// When nothing matches, the content is returned unchanged under an objects root. Every
        /// object visited before the match needs an id child, or reading Value throws
        /// NullReferenceException.
        /// </summary>
        public string RemoveFromXmlString(string xmlstring, ASHbHouse house)
        {
            IEnumerable<XElement> nodes = XDocument.Parse(xmlstring).Root.Elements("object");
            foreach (XElement node in nodes)
            {
                if (node.Element("id").Value == house.uid)
                {
                    node.Remove();
                    // Stops at once after Remove, so the foreach does not keep enumerating the
                    // lazy Elements sequence after the tree under it has changed.
                    break;
                }
            }
            XElement rootElement = new XElement("objects");
            rootElement.Add(nodes);
            return rootElement.ToString();
        }

        /// <summary>
        /// Swaps the first object whose id equals house.uid for a fresh element from
        /// house.ToElement(). The same id rule and single-match behaviour as RemoveFromXmlString
        /// apply, and a missing match returns the content unchanged.
        /// </summary>
        public string ReplaceFromXmlString(string xmlstring, ASHbHouse house)
        {
            IEnumerable<XElement> nodes = XDocument.Parse(xmlstring).Root.Elements("object");
            foreach (XElement node in nodes)
            {
                if (node.Element("id").Value == house.uid)
                {
                    // ReplaceWith detaches the old node and puts the new one in its place under
                    // the parsed root. The objects root built afterwards therefore picks up the
                    // replacement in the same position.
                    node.ReplaceWith(house.ToElement());
                    break;
                }
            }
            XElement rootElement = new XElement("objects");
            rootElement.Add(nodes);
            return rootElement.ToString();
        }

        /// <summary>
        /// Builds a new list of ASHbHouse objects from stored XML, leaving mHouseList untouched. No
        /// paging nodes are passed and every paging value is 0, so each entry carries no page
        /// information from a server reply.
        /// </summary>
        public List<ASHb> ParseHouse(string xmlstring)
        {
            List<ASHb> houseList = new List<ASHb>();
            IEnumerable<XElement> nodes = XDocument.Parse(xmlstring).Root.Elements("object");
            foreach (XElement node in nodes)
            {
                ASHbHouse house = new ASHbHouse();
                house.parse(node, null, null, null, 0, 0, 0);
                houseList.Add(house);
            }
            return houseList;
        }
    #endregion
    /// <summary>
    /// Fills mHouseList and mShopList from reply nodes, choosing what each node becomes from
    /// mCondition.transactionType at the time the reply is handled. With isClearHouseList true the
    /// list is replaced. With false, the reply is merged into the list according to the page
    /// numbers, which is how the sale and rent halves of a combined request join together.
    /// Transaction types other than sale, rent and price add nothing.
    /// </summary>
    private void parseHouse(IEnumerable<XElement> nodes, XElement totalPageNode = null, XElement pageNode = null, XElement totalCountNode = null, bool isClearHouseList = true)
        {
            try
            {
                int oldTotalPage = 0;
                int oldPage = 0;
                int oldTotalCount = 0;
                int newPage = 0;

                // Replace mode is used for single requests, where the old contents have no bearing
                // on the new reply.
                if (isClearHouseList)
                {
                    mHouseList.Clear();
                }
                else
                {
                    // Merge mode takes the previous paging state from the first stored entry. That
                    // entry must be an ASHbHouse, because the cast assumes the list holds
                    // listings. An empty list leaves all old values at 0.
                    if (mHouseList.Count > 0)
                    {
                        ASHbHouse firstHouse = (ASHbHouse)mHouseList[0];
                        oldTotalPage = firstHouse.totalPage;
                        oldPage = firstHouse.page;
                        oldTotalCount = firstHouse.totalCount;
                    }
                    if (pageNode != null)
                    {
                        try
                        {
                            // A page value that does not parse as an int is logged, and newPage
                            // stays 0. Every page comparison below needs both pages above 0, so
                            // the unparsed page disables them.
                            newPage = int.Parse(pageNode.Value);
                        }
                        catch(System.Exception exception)
				    {
						        Console.WriteLine(exception);
					  }
                    }
                    // A reply for a later page replaces what is stored rather than appending to
                    // it. For example, with oldPage 1 and newPage 2 the list is cleared, and the
                    // loop then adds every house from the new reply.
                    if (oldPage > 0 && newPage > 0 && newPage > oldPage)
                    {
                        mHouseList.Clear();
                    }
                }

                // Shops are rebuilt from each reply, even in merge mode, so only the latest
                // reply's shops remain.
                mShopList.Clear();
                string transactionType = mCondition.transactionType;
                bool showStore = mCondition.showStore;
                foreach (XElement node in nodes)
                {
                    if (transactionType == "sale" || transactionType == "rent")
                    {
                        // A node carrying an HBShop child is a shop. Any other node is a listing.
                        if (node.Element("HBShop") == null)
                        {
                            ASHbHouse house = new ASHbHouse();
                            if (isClearHouseList)
                            {
                                house.parse(node, totalPageNode, pageNode, totalCountNode, 0, 0, 0);
                                mHouseList.Add(house);
                            }
                            else
                            {
                                // Merge mode passes the old paging totals into the house's parse,
                                // together with the new paging nodes.
                                house.parse(node, totalPageNode, pageNode, totalCountNode, oldTotalPage, oldPage, oldTotalCount);
                                // A reply for an earlier page than the one stored adds no houses.
                                // It copies the new totalPage and totalCount onto the last stored
                                // house, then break leaves the whole node loop, so the rest of the
                                // reply's nodes (shops included) are skipped. For example, oldPage
                                // 2 and newPage 1 only update the last entry's totals. Equal pages
                                // fall through to a plain append.
                                if (oldPage > 0 && newPage > 0 && newPage < oldPage)
                                {
                                    // With nothing stored there is no house to update, so the
                                    // reply is dropped.
                                    if (mHouseList.Count <= 0)
                                    {
                                        break;
                                    }
                                    ASHbHouse tmpHouse = (ASHbHouse)mHouseList[mHouseList.Count - 1];
                                    tmpHouse.totalPage = house.totalPage;
                                    tmpHouse.totalCount = house.totalCount;
                                    // Assigning the entry back keeps the update in the list even
                                    // if ASHbHouse is a value type. For a class the assignment
                                    // changes nothing.
                                    mHouseList[mHouseList.Count - 1] = tmpHouse;
                                    break;
                                }
                                else
                                {
                                    mHouseList.Add(house);
                                }
                            }
                        }
                        else
                        {
                            // Shops are kept only when the criteria ask for them. Otherwise shop
                            // nodes are skipped but still cleared from mShopList.
                            if (showStore)
                            {
                                ASHbStore shop = new ASHbStore();
                                shop.parse(node);
                                mShopList.Add(shop);
                            }
                        }
                    }
                    else if (transactionType == "price")
                    {
                        // Shop nodes in a price reply are ignored, so only transactions are added.
                        if (node.Element("HBShop") == null)
                        {
                            ASTransaction transaction = new ASTransaction();
                            transaction.parse(node);
                            string transactionAddress = transaction.address;
                            string region = mCondition.region;
                            string street = mCondition.street;
                            // Location searches accept every transaction. Region searches require
                            // the transaction address to contain both the chosen region and the
                            // chosen street as substrings, so an empty street matches any address
                            // that contains the region. Other condition names add nothing.
                            if (mCondition.name == Consts.COND_BY_LOCATION || ((mCondition.name == Consts.COND_BY_REGION) && transactionAddress.Contains(region) && transactionAddress.Contains(street)))
                            {
                                string transactionBuildingType = transaction.buildingType;
                                List<ASCheckboxData> typeDataArray = mCondition.typeDataArray;
                                // Counts checked type boxes only until the first one that matches,
                                // because of the break. A non-zero count is still enough to tell
                                // the filter was active.
                                int typeCount = 0;
                                if (typeDataArray != null)
                                {
                                    foreach (ASCheckboxData cb in typeDataArray)
                                    {
                                        if (cb.isOn == true)
                                        {
                                            ++typeCount;
                                            string typeName = cb.title;
                                            // Two checkbox titles are matched against differently
                                            // worded building types from the server. Every other
                                            // title must equal the building type exactly. Each
                                            // transaction is added at most once, because every
                                            // match breaks out of the loop.
                                            if (typeName.Equals("無電梯公寓") && transactionBuildingType.Equals("公寓"))
                                            {
                                                mHouseList.Add(transaction);
                                                break;
                                            }
                                            else if (typeName.Equals("電梯大樓") && transactionBuildingType.Equals("大廈"))
                                            {
                                                mHouseList.Add(transaction);
                                                break;
                                            }
                                            else if (typeName.Equals(transactionBuildingType))
                                            {
                                                mHouseList.Add(transaction);
                                                break;
                                            }
                                        }
                                    }
                                }
                                // With no type box checked, or a null type list, the type filter
                                // is off and every transaction that passed the address check is
                                // added. When boxes are checked but none match, the transaction is
                                // dropped.
                                if (typeCount == 0)
                                {
                                    mHouseList.Add(transaction);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the XML query for a house or transaction search by string concatenation from
        /// mCondition. The order of elements is name, then location or region conditions, then
        /// transactionType, type, limit and page, then filters specific to the transaction type.
        /// fromSaleRentType, when not empty, overrides the transactionType that is sent and
        /// switches the limit to the fixed combined-search value.
        /// </summary>
        public string BuildXmlString(bool isSingleRegionQuery, string fromSaleRentType="")
        {
            // The tag attribute is a fixed value. Only the keyword is escaped below; other
            // condition values go in as they are, so they must not contain markup characters.
            string strQueryString = "<query tag=\"23434567\"><name>"+ mCondition.name + "</name>";
            strQueryString += "<conditions>";
            // Location searches send latitude, longitude and a fixed distance, and no county or
            // region.
            if (mCondition.name == Consts.COND_BY_LOCATION)
            {
                strQueryString += "<condition name=\"latitude\">" + mCondition.latitude + "</condition>" + "<condition name=\"longitude\">" + mCondition.longitude + "</condition>";
                strQueryString += "<condition name=\"distance\">2500</condition>";
            }
            else if (mCondition.name == Consts.COND_BY_REGION)
            {
                // Region searches always send the county. How regions are sent depends on the
                // transaction type and on isSingleRegionQuery.
                strQueryString += "<condition name=\"county\">" + mCondition.county + "</condition>";
                string transactionType = mCondition.transactionType;
                if(transactionType == "sale" || transactionType == "rent")
                {
                    // A multi-region sale or rent search sends one region condition for each
                    // checked region box. For example, two checked boxes produce two region
                    // elements, and none checked produces none.
                    if (!isSingleRegionQuery)
                    {
                        List<ASCheckboxData> regionDataArray = mCondition.regionDataArray;
                        if (regionDataArray != null)
                        {
                            foreach (ASCheckboxData cb in regionDataArray)
                            {
                                if (cb.isOn == true)
                                {
                                    strQueryString += "<condition name=\"region\">";
                                    strQueryString += cb.title;
                                    strQueryString += "</condition>";
                                }
                            }
                        }
                    }
                    else
                    {
                        // A single-region query sends only mCondition.region, even when several
                        // region boxes are checked.
                        strQueryString += "<condition name=\"region\">" + mCondition.region + "</condition>";
                    }
                }
                else
                {
                    // Any transaction type other than sale or rent sends mCondition.region, and
                    // price searches also send the street here.
                    strQueryString += "<condition name=\"region\">" + mCondition.region + "</condition>";
                    if (transactionType == "price")
                    {
                        strQueryString += "<condition name=\"street\">" + mCondition.street + "</condition>";
                    }
                }
            }

            // An empty override sends the transaction type from the criteria. The combined search
            // passes sale or rent here to query each half separately.
            if (fromSaleRentType == "")
            {
                strQueryString += "<condition name=\"transactionType\">";
                strQueryString += mCondition.transactionType;
                strQueryString += "</condition>";
            }
            else
            {
                strQueryString += "<condition name=\"transactionType\">";
                strQueryString += fromSaleRentType;
                strQueryString += "</condition>";
            }
            // Type conditions follow mCondition.transactionType, not the override. A combined
            // search therefore sends the same checked types with both its sale and its rent legs.
            if (mCondition.transactionType == "sale" || mCondition.transactionType == "rent")
            {
                List<ASCheckboxData> typeDataArray = mCondition.typeDataArray;
                if (typeDataArray != null)
                {
                    foreach (ASCheckboxData cb in typeDataArray)
                    {
                        if (cb.isOn == true)
                        {
                            strQueryString += "<condition name=\"type\">";
                            strQueryString += cb.title;
                            strQueryString += "</condition>";
                        }
                    }
                }
            }
            // Without an override, region searches use a fixed limit and location searches use
            // mCondition.limit. With an override the fixed combined-search limit is used instead.
            if (fromSaleRentType == "")
            {
                if(mCondition.name == Consts.COND_BY_REGION)
                {
                    strQueryString += "<condition name=\"limit\">500</condition>";
                }
                else
                {
                    strQueryString += "<condition name=\"limit\">";
                    strQueryString += mCondition.limit.ToString();
                    strQueryString += "</condition>";
                }
            }
            else
            {
                strQueryString += "<condition name=\"limit\">250</condition>";
            }
            strQueryString += "<condition name=\"page\">";
            strQueryString += mCondition.page.ToString();
            strQueryString += "</condition>";
            // Sale and rent filters send price, rent and area bounds as they are, without checking
            // whether the values are defaults. Later filters are added only when set.
            if (mCondition.transactionType == "sale" || mCondition.transactionType == "rent")
            {
                strQueryString += "<condition name=\"priceStart\">";
                strQueryString += mCondition.priceStart;
                strQueryString += "</condition>";
                strQueryString += "<condition name=\"priceEnd\">";
                strQueryString += mCondition.priceEnd;
                strQueryString += "</condition>";

                strQueryString += "<condition name=\"rentStart\">";
                strQueryString += mCondition.rentStart;
                strQueryString += "</condition>";
                strQueryString += "<condition name=\"rentEnd\">";
                strQueryString += mCondition.rentEnd;
                strQueryString += "</condition>";

                strQueryString += "<condition name=\"areaCountType\">";
                strQueryString += mCondition.areaCountType;
                strQueryString += "</condition>";

                strQueryString += "<condition name=\"areaStart\">";
                strQueryString += mCondition.areaStart;
                strQueryString += "</condition>";
                strQueryString += "<condition name=\"areaEnd\">";
                strQueryString += mCondition.areaEnd;
                strQueryString += "</condition>";

                // Each checked function box becomes its own function condition. A null list sends
                // none.
                List<ASCheckboxData> functionDataArray = mCondition.functionDataArray;
                if (functionDataArray != null)
                {
                    foreach (ASCheckboxData cb in functionDataArray)
                    {
                        if (cb.isOn == true)
                        {
                            strQueryString += "<condition name=\"function\">";
                            strQueryString += cb.title;
                            strQueryString += "</condition>";
                        }
                    }
                }
                // The room range is sent only when the start differs from "1" and the end differs
                // from "不拘". A range that keeps either default sends neither bound.
                if (mCondition.roomNumberStart != "1" && mCondition.roomNumberEnd != "不拘")
                {
                    strQueryString += "<condition name=\"roomNumberStart\">";
                    strQueryString += mCondition.roomNumberStart;
                    strQueryString += "</condition>";
                    strQueryString += "<condition name=\"roomNumberEnd\">";
                    strQueryString += mCondition.roomNumberEnd;
                    strQueryString += "</condition>";
                }
                // The house-age range follows the same rule, with "0" as the default start and
                // "不拘" as the default end.
                if (mCondition.houseAgeStart != "0" && mCondition.houseAgeEnd != "不拘")
                {
                    strQueryString += "<condition name=\"houseAgeStart\">";
                    strQueryString += mCondition.houseAgeStart;
                    strQueryString += "</condition>";
                    strQueryString += "<condition name=\"houseAgeEnd\">";
                    strQueryString += mCondition.houseAgeEnd;
                    strQueryString += "</condition>";
                }
                // The living area goes out by its num value, and an empty num leaves the condition
                // out.
                if(mCondition.livingArea.num != "")
                {
                    strQueryString += "<condition name=\"livingArea\">";
                    strQueryString += mCondition.livingArea.num;
                    strQueryString += "</condition>";
                }
                if (mCondition.keyword != "")
                {
                    strQueryString += "<condition name=\"keyword\">";
                    // SecurityElement.Escape replaces the five XML special characters with
                    // entities, so a keyword containing them still yields well-formed XML.
                    strQueryString += System.Security.SecurityElement.Escape(mCondition.keyword);
                    strQueryString += "</condition>";
                }
                // Parking space and VR are sent as empty condition elements whose presence alone
                // sets the filter.
                if (mCondition.parkingSpace == true)
                {
                    strQueryString += "<condition name=\"parkingSpace\"></condition>";
                }
                if (mCondition.vr == true)
                {
                    strQueryString += "<condition name=\"vr\"></condition>";
                }
            }
            else if (mCondition.transactionType == "price")
            {
                // Price searches send the address parts that are filled in. addr_x is left out
                // when it equals "無路段" rather than when it is empty.
                if (mCondition.street != "")
                {
                    strQueryString += "<condition name=\"street\">";
                    strQueryString += mCondition.street;
                    strQueryString += "</condition>";
                }
                if (mCondition.addr_x != "無路段")
                {
                    strQueryString += "<condition name=\"addr_x\">";
                    strQueryString += mCondition.addr_x;
                    strQueryString += "</condition>";
                }
                if (mCondition.addr_a != "")
                {
                    strQueryString += "<condition name=\"addr_a\">";
                    strQueryString += mCondition.addr_a;
                    strQueryString += "</condition>";
                }

                if (mCondition.addr_b != "")
                {
                    strQueryString += "<condition name=\"addr_b\">";
                    strQueryString += mCondition.addr_b;
                    strQueryString += "</condition>";
                }

                if (mCondition.addr_c != "")
                {
                    strQueryString += "<condition name=\"addr_c\">";
                    strQueryString += mCondition.addr_c;
                    strQueryString += "</condition>";
                }

                // The transaction date range is sent only when the end is not "不拘". The start is
                // then sent whatever its value.
                if (mCondition.transactionDateEnd != "不拘")
                {
                    strQueryString += "<condition name=\"transactionDateStart\">";
                    strQueryString += mCondition.transactionDateStart;
                    strQueryString += "</condition>";
                    strQueryString += "<condition name=\"transactionDateEnd\">";
                    strQueryString += mCondition.transactionDateEnd;
                    strQueryString += "</condition>";
                }
            }
            strQueryString += "</conditions></query>";
            return strQueryString;
        }

        /// <summary>
        /// Runs on reply text before parsing. It removes the control characters XML 1.0 forbids,
        /// apart from tab, line feed and carriage return, plus one further listed code point, so
        /// that XDocument.Parse does not reject the reply.
        /// </summary>
        private string ReplaceHexadecimalSymbols(string txt)
        {
            string pattern = "[\x00-\x08\x0B\x0C\x0E-\x1F\x26]";
            return Regex.Replace(txt, pattern, "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Combined search: queries sale first, and the reply handler then chains a rent query and
        /// merges both into mHouseList. The list is cleared here because the sale leg runs in merge
        /// mode, and merge mode never clears when the list holds no earlier page, so old results
        /// would otherwise stay in front.
        /// </summary>
        public void DoHbHouseRequestAll(int tag=-1, bool isSingleRegionQuery = false, bool isGetDateGroup = false)
        {
            try
            {
                mHouseList.Clear();
                string requestXML = BuildXmlString(isSingleRegionQuery, "sale");
                // The task is not awaited, so this catch sees only exceptions thrown while
                // building the query. Network and parse errors inside the async helper are
                // reported by the helper itself.
                GetResponseString(requestXML, tag, isGetDateGroup, "sale", isSingleRegionQuery);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
            }
        }
        /// <summary>
        /// Single search using the transaction type in mCondition. The list is emptied at once, so
        /// anyone holding it sees it empty until the reply arrives, and parseHouse then replaces
        /// its contents.
        /// </summary>
        public void DoHbHouseRequest(int tag = -1, bool isSingleRegionQuery = false, bool isGetDateGroup = false)
        {
            try
            {
                mHouseList.Clear();
                string requestXML = BuildXmlString(isSingleRegionQuery);
                GetResponseString(requestXML, tag, isGetDateGroup);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
            }
        }

        /// <summary>
        /// Requests specific listings by id, one id condition for each array entry. An empty array
        /// sends an empty conditions element. The reply replaces mHouseList, because
        /// GetResponseString runs in replace mode when no sale or rent leg is given.
        /// </summary>
        public void DoHbHouseRequest(string[] ids, bool isGetDateGroup = false)
        {
            try
            {
                // The query tag combines the query name with the current local time to the second.
                string formatDateTime = string.Format("{0:yyyyMMddHHmmss}", System.DateTime.Now);
                string requestXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
                requestXML += "<query tag=\"GetObjectsById" + formatDateTime + "\">";
                requestXML += "<name>GetObjectsById</name>";
                requestXML += "<conditions>";
                foreach (string id in ids)
                {
                    requestXML += "<condition name=\"id\">" + id + "</condition>";
                }
                requestXML += "</conditions></query>";
                GetResponseString(requestXML,0, isGetDateGroup);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
        }

        /// <summary>
        /// Posts the XML query as form field param1 to HOST_01, parses the objects in the reply and
        /// then either groups them by date, chains the rent leg, or publishes the list. The request
        /// tag is sent last on every successful reply, including each leg of a combined search. Any
        /// failure sends N_GET_HOUSES_FAILED. The returned task always completes with null.
        /// </summary>
        private async Task<string> GetResponseString(string requestXML, int tag=0, bool isGetDateGroup=false, string fromSaleRentType = "", bool isSingleRegionQuery = false)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                new KeyValuePair<string, string>("param1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                        string strXml = response.Content.ReadAsStringAsync().Result;
                        // Every ampersand is removed before parsing, which also strips any entity
                        // references in the reply, and then the remaining disallowed characters
                        // go.
                        strXml = strXml.Replace("&", "");
                        strXml = ReplaceHexadecimalSymbols(strXml);
                        XElement rootElement = XDocument.Parse(strXml).Root;
                        // Paging nodes may be absent, and parseHouse handles nulls. The objects
                        // element must be present, or Element returns null and the chained call
                        // throws into the failure path.
                        XElement totalPageNode = rootElement.Element("totalPage");
                        XElement pageNode = rootElement.Element("page");
                        XElement totalCountNode = rootElement.Element("totalCount");
                        IEnumerable<XElement> nodes = rootElement.Element("objects").Elements("object");
                        // The sale and rent legs of a combined search run in merge mode. Every
                        // other request replaces the list.
                        if (fromSaleRentType == "")
                        {
                            parseHouse(nodes, totalPageNode, pageNode, totalCountNode, true);
                        }
                        else
                        {
                            parseHouse(nodes, totalPageNode, pageNode, totalCountNode, false);
                        }
                        // Date grouping sorts the listings newest first by update time and puts
                        // consecutive listings with the same formatted update date into one
                        // ASHbDate. Only the first group starts expanded. For example, dates D1,
                        // D1, D2 give [D1 with two listings, expanded] and [D2 with one]. An empty
                        // list sends an empty group list.
                        if (isGetDateGroup)
                        {
                            List<ASHbDate> houseDateList = new List<ASHbDate>();
                            if (mHouseList != null)
                            {
                                int index = 0;
                                string lastDateString = "";
                                ASHbDate houseDate = null;
                                List<ASHb> sortedHouseList = OrderBy(Consts.SORT_BY_HOUSE_TIME_DESC, mHouseList);
                                int count = sortedHouseList.Count;
                                foreach (ASHb house in sortedHouseList)
                                {
                                    string dateString = house.UpdateTimeFormat();
                                    // A change of date closes the previous group, if there is one,
                                    // and opens a new one for this listing.
                                    if (lastDateString == "" || lastDateString != dateString)
                                    {
                                        if (lastDateString != "" && lastDateString != dateString)
                                        {
                                            houseDateList.Add(houseDate);
                                        }
                                        lastDateString = dateString;
                                        houseDate = new ASHbDate();
                                        houseDate.update_date = lastDateString;
                                        // When the second group is created the first has already
                                        // been added, so the count is 1 and only the first group
                                        // is marked expanded.
                                        if (houseDateList.Count == 0)
                                        {
                                            houseDate.isExpand = true;
                                        }
                                    }
                                    if (houseDate != null)
                                    {
                                        houseDate.groups.Add(house);
                                        // The final listing adds the group that is still open,
                                        // since no later date change will close it.
                                        if (count == (index + 1))
                                        {
                                            houseDateList.Add(houseDate);
                                        }
                                    }
                                    ++index;
                                }
                            }
                            MessagingCenter.Send(this, Consts.N_GET_HOUSES_BY_DATE_OK, houseDateList);
                        }
                        else
                        {
                            // Without date grouping, a finished sale leg starts the rent leg with
                            // the same tag, and only the rent leg publishes N_GET_HOUSES_OK. In
                            // date-grouping mode the rent leg is never requested. The chained call
                            // is not awaited and reports its own failures.
                            if (fromSaleRentType == "sale")
                            {
                                GetResponseString(BuildXmlString(isSingleRegionQuery, "rent"), tag, isGetDateGroup, "rent");
                            }
                            else
                            {
                                MessagingCenter.Send(this, Consts.N_GET_HOUSES_OK, mHouseList);
                            }
                        }
                        MessagingCenter.Send(this, Consts.N_GET_HOUSES_REQUEST_TAG, tag);
                    }
                    else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
            }

            return null;
        }

        /// <summary>
        /// Requests transacted objects near mCondition's coordinates, within a fixed distance,
        /// filtered by checked types and by the date range when its end is not "不拘". The reply is
        /// parsed in replace mode, and what each node becomes still depends on
        /// mCondition.transactionType.
        /// </summary>
        public void DoTransactedRequest(int tag = -1)
        {
            try
            {
                string requestXML = "<query tag=\"23434567\">";
                requestXML += "<name>GetTransactedObjects</name><conditions>";
                requestXML += "<condition name=\"latitude\">" + mCondition.latitude + "</condition>" + "<condition name=\"longitude\">" + mCondition.longitude + "</condition>";
                requestXML += "<condition name=\"distance\">2500</condition>";
                List<ASCheckboxData> typeDataArray = mCondition.typeDataArray;
                if (typeDataArray != null)
                {
                    foreach (ASCheckboxData cb in typeDataArray)
                    {
                        if (cb.isOn == true)
                        {
                            requestXML += "<condition name=\"type\">";
                            requestXML += cb.title;
                            requestXML += "</condition>";
                        }
                    }
                }
                if (mCondition.transactionDateEnd != "不拘")
                {
                    requestXML += "<condition name=\"transactionDateStart\">";
                    requestXML += mCondition.transactionDateStart;
                    requestXML += "</condition>";
                    requestXML += "<condition name=\"transactionDateEnd\">";
                    requestXML += mCondition.transactionDateEnd;
                    requestXML += "</condition>";
                }
                // The transaction type is sent as a fixed 0 here, not the value from the criteria.
                requestXML += "<condition name=\"transactionType\">0</condition>";
                requestXML += "</conditions></query>";
                GetTransactResponseString(requestXML, tag);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
            }
        }

        private async Task<string> GetTransactResponseString(string requestXML, int tag)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                new KeyValuePair<string, string>("param1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                        string strXml = response.Content.ReadAsStringAsync().Result;
                        strXml = strXml.Replace("&", "");
                        strXml = ReplaceHexadecimalSymbols(strXml);
                        // Reads transactedObject nodes under transactedObjects instead of the
                        // object nodes used by the search reply. No paging nodes are passed.
                        IEnumerable<XElement> nodes = XDocument.Parse(strXml).Root.Element("transactedObjects").Elements("transactedObject");
                        parseHouse(nodes,null, null, null, true);
                        MessagingCenter.Send(this, Consts.N_GET_HOUSES_OK, mHouseList);
                        MessagingCenter.Send(this, Consts.N_GET_HOUSES_REQUEST_TAG, tag);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }

            return null;
        }

        /// <summary>
        /// Requests stores near the given coordinates. The activity condition is added only when
        /// activity_id is neither null nor empty. The coordinates are written with
        /// double.ToString(), which uses the current culture.
        /// </summary>
        public void DoGetHbStoreRequest(double latitude, double longitude, string activity_id)
        {
            try
            {
                string requestXML = "<query tag=\"23434567\"><name>GetStoresByLocation</name><conditions>";
                requestXML += "<condition name=\"latitude\">"+latitude.ToString()+"</condition>" + "<condition name=\"longitude\">" + longitude.ToString() + "</condition>";
                if(activity_id != null && !activity_id.Equals(""))
                {
                    requestXML += "<condition name=\"activity\">";
                    requestXML += activity_id;
                    requestXML += "</condition>";
                }
                requestXML += "</conditions></query>";
                GetHBStoreResponseString(requestXML);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
            }
        }
        private async Task<string> GetHBStoreResponseString(string requestXML)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                        new KeyValuePair<string, string>("param1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                    string strXml = response.Content.ReadAsStringAsync().Result;
                    strXml = strXml.Replace("&", "");
                    strXml = ReplaceHexadecimalSymbols(strXml);
                    // A store reply replaces mShopList completely, and the filled list is sent
                    // with N_GET_HB_STORE.
                    IEnumerable<XElement> nodes = XDocument.Parse(strXml).Root.Element("stores").Elements("store");
                    mShopList.Clear();
                    foreach (XElement item in nodes)
                    {
                        ASHbStore shop = new ASHbStore();
                        shop.parse(item);
                        mShopList.Add(shop);
                    }
                    MessagingCenter.Send(this, Consts.N_GET_HB_STORE, mShopList);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
            }

            return null;
        }

        /// <summary>
        /// Requests the living areas for one county and region. The reply handler replaces
        /// mLivingAreaList and publishes it.
        /// </summary>
        public void DoGetLivingAreaRequest(string county, string region)
        {
            try
            {
                string requestXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><query tag=\"23434567\"><name>GetLivingArea</name><conditions>";
                requestXML += "<condition name=\"county\">" + county + "</condition>" + "<condition name=\"region\">" + region + "</condition>";
                requestXML += "</conditions></query>";
                GetLivingAreaResponseString(requestXML);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
            }
        }
        private async Task<string> GetLivingAreaResponseString(string requestXML)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                new KeyValuePair<string, string>("param1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                    string strXml = response.Content.ReadAsStringAsync().Result;
                    strXml = strXml.Replace("&", "");
                    strXml = ReplaceHexadecimalSymbols(strXml);
                    // Every living_areas element under the root is read, and all their living_area
                    // children go into one flat list. Each entry needs num and name children, or
                    // reading Value throws into the failure path.
                    IEnumerable<XElement> cityNode = XDocument.Parse(strXml).Root.Elements("living_areas");
                    mLivingAreaList.Clear();
                    foreach (XElement city in cityNode)
                    {
                        foreach (XElement node in city.Elements("living_area"))
                        {
                            ASLivingArea data = new ASLivingArea();
                            data.num = node.Element("num").Value;
                            data.name = node.Element("name").Value;
                            mLivingAreaList.Add(data);
                        }
                    }
                    MessagingCenter.Send(this, Consts.N_GET_LIVING_AREA, mLivingAreaList);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }
            return null;
        }

        /// <summary>
        /// Exceptions thrown while building the query are dropped without any message. Reply errors
        /// are still reported by GetRegionsResponseString.
        /// </summary>
        public void DoGetRegionsRequest(string county)
        {
            try
            {
                string requestXML = "<query tag=\"23434567\"><name>GetRegions</name><conditions>";
                requestXML += "<condition name=\"county\">" + county + "</condition>";
                requestXML += "</conditions></query>";
                GetRegionsResponseString(requestXML);
            }
            catch (Exception)
            {
	        }
        }

        /// <summary>
        /// Rebuilds mRegions from the county's regions and their streets, then sends N_GET_REGIONS
        /// without a payload. Subscribers read the result through GetStreetsBy.
        /// </summary>
        private async Task<string> GetRegionsResponseString(string requestXML)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                new KeyValuePair<string, string>("param1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                    string strXml = response.Content.ReadAsStringAsync().Result;
                    strXml = strXml.Replace("&", "");
                    strXml = ReplaceHexadecimalSymbols(strXml);
                    IEnumerable<XElement> nodes = XDocument.Parse(strXml).Root.Element("county").Element("regions").Elements("region");
                    mRegions.Clear();
                    foreach (XElement node in nodes)
                    {
                        string regionKey = node.Element("name").Value;
                        IEnumerable<XElement> streetNodes = node.Element("streets").Elements("street");
                        // The street array is sized from a first pass over the lazy query and
                        // filled in a second pass, in the same document order.
                        string[] streets = new string[streetNodes.ToList().Count];
                        int streetIndex = 0;
                        foreach (XElement sNode in streetNodes)
                        {
                            streets[streetIndex] = sNode.Element("name").Value;
                            ++streetIndex;
                        }
                        // A region name repeated in the reply makes Dictionary.Add throw. That
                        // ends in the failure message, with the regions added before it left in
                        // mRegions.
                        mRegions.Add(regionKey, streets);
                    }
                    MessagingCenter.Send(this, Consts.N_GET_REGIONS);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }
            return null;
        }

        /// <summary>
        /// Starts an appointment request and reports the server's reply text under N_APPOINTMENT.
        /// </summary>
        public void DoAppointmentRequest(string name, string sex, string phone, string deviceID, string uid)
        {
            try
            {
                GetAppointmentResponseString(name, sex, phone, deviceID, uid, Consts.N_APPOINTMENT);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Posts form fields to HOST_01 plus "/appoint/". They are the account fields, the caller's
        /// name and sex, the phone number in both reply fields, the stored device token, the device
        /// ID and the uid as objno. The reply body is sent to subscribers whatever the HTTP status.
        /// Exceptions are swallowed with no message, so subscribers then hear nothing.
        /// </summary>
        private async Task<string> GetAppointmentResponseString(string name, string sex, string phone, string deviceID, string uid, string messageName)
        {
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("Id", "YOUR_ACCOUNT_ID"),
                    new KeyValuePair<string, string>("Pass", "YOUR_ACCOUNT_PASSWORD"),
                    new KeyValuePair<string, string>("Name", name),
                    new KeyValuePair<string, string>("Sex", sex),
                    new KeyValuePair<string, string>("reply_tel", phone),
                    new KeyValuePair<string, string>("reply_mobile", phone),
                    new KeyValuePair<string, string>("deviceToken", mDeviceToken),
                    new KeyValuePair<string, string>("deviceID", deviceID),
                    new KeyValuePair<string, string>("objno", uid)
                });

                var result = "";
                var client = new HttpClient();
                var response = await client.PostAsync (Consts.HOST_01 + "/appoint/", content);
                result = response.Content.ReadAsStringAsync().Result;

                MessagingCenter.Send(this, messageName, result);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Requests the notification list for a device. The query name doubles as the start of the
        /// tag, the device ID goes in its own element outside conditions, and a fixed day condition
        /// goes inside conditions.
        /// </summary>
        public void DoMsgListRequest(string queryName, string deviceID)
        {
            try
            {
                string formatDateTime = string.Format("{0:yyyyMMddHHmmss}", System.DateTime.Now);
                string requestXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                             "<query tag=\"" + queryName + formatDateTime + "\">" +
                             "<deviceID>" + deviceID + "</deviceID>" +
                             "<name>" + queryName + "</name>" +
                                    "<conditions>" +
                                        "<condition name=\"day\">365</condition>" +
                                    "</conditions>" +
                             "</query>";
                GetMsgListResponseString(requestXML);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }
        }
        /// <summary>
        /// Posts under form field parameter1, unlike the search requests, which use param1. The
        /// reply's notifyObject nodes become ASNotification objects.
        /// </summary>
        private async Task<string> GetMsgListResponseString(string requestXML)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                    new KeyValuePair<string, string>("parameter1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                    string strXml = response.Content.ReadAsStringAsync().Result;
                    strXml = strXml.Replace("&", "");
                    strXml = ReplaceHexadecimalSymbols(strXml);
                    IEnumerable<XElement> nodes = XDocument.Parse(strXml).Root.Element("notifyObjects").Elements("notifyObject");
                    List<ASNotification> notificationList = new List<ASNotification>();
                    foreach (XElement node in nodes)
                    {
                        ASNotification notification = new ASNotification();
                        // notifyID, objectID, type, date and title are required in each node; a
                        // missing one throws and the failure message replaces the whole list.
                        notification.notifyID = node.Element("notifyID").Value;
                        notification.objectID = node.Element("objectID").Value;
                        notification.type = node.Element("type").Value;
                        notification.date = node.Element("date").Value;
                        notification.title = node.Element("title").Value;
                        // The thumbnail is optional, and without it the notification keeps its
                        // default thumbnail value.
                        XElement thumbnailNode = node.Element("thumbnail");
                        if (thumbnailNode != null)
                        {
                            notification.thumbnail = thumbnailNode.Value;
                        }
                        notificationList.Add(notification);
                    }
                    MessagingCenter.Send(this, Consts.N_GET_NOTIFY_OBJECT, notificationList);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }

            return null;
        }

        /// <summary>
        /// Requests one notification by id. Exceptions while building the query are dropped
        /// silently.
        /// </summary>
        public void DoMsgDetailRequest(string queryName, string notifyID)
        {
            try
            {
                string formatDateTime = string.Format("{0:yyyyMMddHHmmss}", System.DateTime.Now);
                string requestXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                             "<query tag=\"" + queryName + formatDateTime + "\">" +
                             "<name>" + queryName + "</name>" +
                                    "<conditions>" +
                                        "<condition name=\"id\">" + notifyID + "</condition>" +
                                    "</conditions>" +
                             "</query>";
                GetMsgDetailResponseString(requestXML);
            }
            catch (Exception)
            {
	        }
        }
        private async Task<string> GetMsgDetailResponseString(string requestXML)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                    new KeyValuePair<string, string>("parameter1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                    string strXml = response.Content.ReadAsStringAsync().Result;
                    strXml = strXml.Replace("&", "");
                    strXml = ReplaceHexadecimalSymbols(strXml);
                    IEnumerable<XElement> nodes = XDocument.Parse(strXml).Root.Element("notifyObjects").Elements("notifyObject");
                    ASNotification notification = new ASNotification();
                    // Only the first notifyObject is read, and its text element becomes content.
                    // An empty reply still sends a freshly constructed ASNotification under
                    // N_GET_NOTIFY_DETAIL.
                    if (nodes.Count() > 0)
                    {
                        XElement node = nodes.ElementAt(0);
                        notification.notifyID = node.Element("notifyID").Value;
                        notification.objectID = node.Element("objectID").Value;
                        notification.type = node.Element("type").Value;
                        notification.date = node.Element("date").Value;
                        notification.title = node.Element("title").Value;
                        notification.content = node.Element("text").Value;
                    }
                    MessagingCenter.Send(this, Consts.N_GET_NOTIFY_DETAIL, notification);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }

            return null;
        }

        /// <summary>
        /// Requests a single listing by id. The reply is published as one ASHbHouse and does not
        /// touch mHouseList.
        /// </summary>
        public void DoGetHouseDetailRequest(string houseID)
        {
            try
            {
                string formatDateTime = string.Format("{0:yyyyMMddHHmmss}", System.DateTime.Now);
                string requestXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                             "<query tag=\"GetObjectsById" + formatDateTime + "\">" +
                             "<name>GetObjectsById</name>" +
                                    "<conditions>" +
                                        "<condition name=\"id\">" + houseID + "</condition>" +
                                    "</conditions>" +
                             "</query>";
                GetHouseDetailResponseString(requestXML, Consts.N_GET_OBJECTS_BY_ID);
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }
        }
        private async Task<string> GetHouseDetailResponseString(string requestXML, string name)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                    new KeyValuePair<string, string>("parameter1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                    string strXml = response.Content.ReadAsStringAsync().Result;
                    strXml = strXml.Replace("&", "");
                    strXml = ReplaceHexadecimalSymbols(strXml);
                    IEnumerable<XElement> nodes = XDocument.Parse(strXml).Root.Element("objects").Elements("object");
                    ASHbHouse house = new ASHbHouse();
                    // Only the first object is parsed. An empty reply still sends an unparsed
                    // ASHbHouse, so subscribers get an object whether or not the id was found.
                    if (nodes.Count() > 0)
                    {
                        XElement node = nodes.ElementAt(0);
                        house.parse(node, null, null, null, 0, 0, 0);
                    }
                    MessagingCenter.Send(this, Consts.N_GET_OBJECTS_BY_ID, house);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }

            return null;
        }

        /// <summary>
        /// Requests the VR link for a listing. Errors while building the query are dropped
        /// silently.
        /// </summary>
        public void DoGetVrLinkRequest(string houseID)
        {
            try
            {
                string formatDateTime = string.Format("{0:yyyyMMddHHmmss}", System.DateTime.Now);
                string requestXML = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                             "<query tag=\"GetVRLinkByObject" + formatDateTime + "\">" +
                             "<name>GetVRLinkByObject</name>" +
                                    "<conditions>" +
                                        "<condition name=\"id\">" + houseID + "</condition>" +
                                    "</conditions>" +
                             "</query>";
                GetVrLinkResponseString(requestXML);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Sends a dictionary that may hold uid (the root id) and url (the first vrlink's url).
        /// Either key may be missing. A non-success status or any exception sends nothing at all.
        /// </summary>
        private async Task<string> GetVrLinkResponseString(string requestXML)
        {
            try
            {
                var httpClient = new HttpClient();

                var values = new[]
                {
                    new KeyValuePair<string, string>("parameter1", requestXML)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await httpClient.PostAsync(Consts.HOST_01, content);
                if (response.IsSuccessStatusCode)
                {
                    string strXml = response.Content.ReadAsStringAsync().Result;
                    strXml = strXml.Replace("&", "");
                    strXml = ReplaceHexadecimalSymbols(strXml);
                    Dictionary<string, string> paramDict = new Dictionary<string, string>();
                    // The reply text is parsed again for each lookup. A missing id element only
                    // leaves out the uid key.
                    var idEL = XDocument.Parse(strXml).Root.Element("id");
                    if(idEL != null)
                    {
                        paramDict.Add("uid", idEL.Value);
                    }
                    // The vrlinks element must be present, or the chained Elements call throws
                    // and, given the empty catch, nothing is sent.
                    IEnumerable<XElement> nodes = XDocument.Parse(strXml).Root.Element("vrlinks").Elements("vrlink");
                    if (nodes.Count() > 0)
                    {
                        XElement node = nodes.ElementAt(0);
                        node = node.Element("url");
                        if (node != null)
                        {
                            paramDict.Add("url", node.Value);
                        }
                    }
                    MessagingCenter.Send(this, Consts.N_GET_VR_LINK_OK, paramDict);                    
                }
            }
            catch (Exception)
            {
	        }
            return null;
        }

        public void DoGetActivitiesRequest()
        {
            try
            {
                GetActivitiesResponseString();
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Fetches activities with a GET to BASE_URL_STRING plus "getActivities/". The reply must
        /// be a JSON array of objects; any other shape throws in the foreach cast and sends
        /// N_GET_ACTIVIES_FAILED. Keys missing from an object leave the matching ASActivity fields
        /// at their defaults.
        /// </summary>
        private async Task<string> GetActivitiesResponseString()
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.BASE_URL_STRING + "getActivities/";
                var response = await httpClient.GetAsync(httpUrl); 
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    List<ASActivity> activities = new List<ASActivity>();
                    foreach (JsonObject node in json)
                    {
                        ASActivity activity = new ASActivity();
                        if (node.ContainsKey("activityId"))
                        {
                            // activityId takes the JSON text of the value, so a numeric id works
                            // but a string id keeps its quotes. The other fields use string casts,
                            // which expect JSON strings.
                            activity.activityId = node["activityId"].ToString();
                        }
                        if (node.ContainsKey("activityId2"))
                        {
                            activity.activityId2 = (string)node["activityId2"];
                        }
                        if (node.ContainsKey("name"))
                        {
                            activity.name = (string)node["name"];
                        }
                        if (node.ContainsKey("date"))
                        {
                            activity.date = (string)node["date"];
                        }
                        if (node.ContainsKey("time"))
                        {
                            activity.time = (string)node["time"];
                        }
                        if (node.ContainsKey("address"))
                        {
                            activity.address = (string)node["address"];
                        }
                        if (node.ContainsKey("intro"))
                        {
                            activity.introduction = (string)node["intro"];
                        }
                        if (node.ContainsKey("registration"))
                        {
                            activity.registration_website = (string)node["registration"];
                        }
                        if (node.ContainsKey("youtube"))
                        {
                            activity.youtube_url = (string)node["youtube"];
                        }
                        if (node.ContainsKey("thumb_url"))
                        {
                            // Image paths are returned relative and are prefixed with
                            // BASE_URL_STRING_2 to form full URLs.
                            activity.thumb_url = Consts.BASE_URL_STRING_2 + (string)node["thumb_url"];
                        }
                        if (node.ContainsKey("pic_url"))
                        {
                            activity.pic_url = Consts.BASE_URL_STRING_2 + (string)node["pic_url"];
                        }
                        activities.Add(activity);
                    }
                    MessagingCenter.Send(this, Consts.N_GET_ACTIVIES_OK, activities);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_ACTIVIES_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_ACTIVIES_FAILED);
	        }

            return null;
        }

        /// <summary>
        /// Fetches the saved search settings for a user. When isFromCheck is true and settings is
        /// given, an empty saved result also uploads those settings. CheckIsGetSettingsRequest is
        /// the entry point for that combined case.
        /// </summary>
        public void DoGetSettingsRequest(string playId, string ostype, bool isFromCheck = false, ASSettings settings = null)
        {
            try
            {
                GetSettingsResponseString(playId, ostype, isFromCheck, settings);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Posts a JSON body with the user id, app name and OS type to getSearchSettings/. Success
        /// requires the JSON text of status to be 1, so a numeric 1 matches but the string "1" does
        /// not. The whole parsed reply is sent with the OK message.
        /// </summary>
        private async Task<string> GetSettingsResponseString(string playId, string ostype, bool isFromCheck, ASSettings settings)
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.BASE_URL_STRING + "getSearchSettings/";
                var requestDataStr = new JsonObject{
                    {"uid", playId},
                    {"appname", "ixnefen"},
                    {"ostype", ostype},
                }.ToString();
                StringContent httpContent = new StringContent(requestDataStr, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(httpUrl, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if(json["status"].ToString() == "1")
                    {
                        MessagingCenter.Send(this, Consts.N_GET_SEARCH_SETTINGS_OK, json);

                        // After the OK message, an empty output on the server side means nothing
                        // is saved yet. The local settings and the county and region from
                        // mCondition are then uploaded as two separate requests that are not
                        // awaited.
                        if(isFromCheck && settings != null)
                        {
                            if (json["output"].Count == 0)
                            {
                                DoSetSettingsRequest(playId, ostype, settings);
                                DoSetUserQueryRequest(playId, ostype, mCondition.county, mCondition.region);
                            }
                        }
                    }
                    else
                    {
                        MessagingCenter.Send(this, Consts.N_GET_SEARCH_SETTINGS_FAILED);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_SEARCH_SETTINGS_FAILED);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, Consts.N_GET_SEARCH_SETTINGS_FAILED);
            }

            return null;
        }

        /// <summary>
        /// Fetches the settings and uploads the given ones if the server has none saved.
        /// </summary>
        public void CheckIsGetSettingsRequest(string playId, string ostype, ASSettings settings)
        {
            DoGetSettingsRequest(playId, ostype, true, settings);
        }

        public void DoSetSettingsRequest(string playId, string ostype,ASSettings settings)
        {
            try
            {
                SetSettingsResponseString(playId, ostype, settings);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Posts the user's search settings as JSON to setSearchSettings/. Price and area bounds go
        /// out as min and max pairs and dateInterval as push_interval, and the status rule matches
        /// GetSettingsResponseString. A null settings argument throws inside the try and sends the
        /// failure message.
        /// </summary>
        private async Task<string> SetSettingsResponseString(string playId, string ostype, ASSettings settings)
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.BASE_URL_STRING + "setSearchSettings/";
                var requestDataStr = new JsonObject{
                    {"uid", playId},
                    {"appname", "ixnefen"},
                    {"ostype", ostype},
                    {"county", settings.county},
                    {"region", settings.region},
                    {"min_price", settings.priceStart},
                    {"max_price", settings.priceEnd},
                    {"min_pin", settings.areaStart},
                    {"max_pin", settings.areaEnd},
                    {"push_interval", settings.dateInterval},
                }.ToString();
                StringContent httpContent = new StringContent(requestDataStr, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(httpUrl, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if (json["status"].ToString() == "1")
                    {
                        MessagingCenter.Send(this, Consts.N_SET_SEARCH_SETTINGS_OK);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Consts.N_SET_SEARCH_SETTINGS_FAILED);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_SET_SEARCH_SETTINGS_FAILED);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, Consts.N_SET_SEARCH_SETTINGS_FAILED);
            }

            return null;
        }

        public void DoSetUserQueryRequest(string playId, string ostype, string county, string region)
        {
            try
            {
                SetUserQueryResponseString(playId, ostype, county, region);
            }
            catch (Exception)
            {
	         }
        }
        /// <summary>
        /// Posts the user's query county and region to setUserQueryArea/. The user id is sent under
        /// deviceuid here, not uid as in the other JSON requests.
        /// </summary>
        private async Task<string> SetUserQueryResponseString(string playId, string ostype, string county, string region)
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.BASE_URL_STRING + "setUserQueryArea/";
                var requestDataStr = new JsonObject{
                    {"deviceuid", playId},
                    {"appname", "ixnefen"},
                    {"ostype", ostype},
                    {"county", county},
                    {"region", region},
                }.ToString();
                StringContent httpContent = new StringContent(requestDataStr, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(httpUrl, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if (json["status"].ToString() == "1")
                    {
                        MessagingCenter.Send(this, Consts.N_SET_USER_QUERY_OK);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Consts.N_SET_USER_QUERY_FAILED);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_SET_USER_QUERY_FAILED);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, Consts.N_SET_USER_QUERY_FAILED);
            }

            return null;
        }

        public void DoSetNotificationSubscribedRequest(string playId, string ostype, bool search, bool suggest)
        {
            try
            {
                SetNotificationSubscribedResponseString(playId, ostype, search, suggest);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Posts both subscription switches to setSubscribeStatus/, each encoded as the string "1"
        /// or "0" rather than a JSON boolean.
        /// </summary>
        private async Task<string> SetNotificationSubscribedResponseString(string playId, string ostype, bool search, bool suggest)
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.BASE_URL_STRING + "setSubscribeStatus/";
                string subscribed_search = search ? "1" : "0";
                string subscribed_suggest = suggest ? "1" : "0";
                var requestDataStr = new JsonObject{
                    {"uid", playId},
                    {"appname", "ixnefen"},
                    {"ostype", ostype},
                    {"subscribed_search", subscribed_search},
                    {"subscribed_suggest", subscribed_suggest},
                }.ToString();
                StringContent httpContent = new StringContent(requestDataStr, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(httpUrl, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if (json["status"].ToString() == "1")
                    {
                        MessagingCenter.Send(this, Consts.N_SET_NOTIFICATION_SUBSCRIBED_OK);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Consts.N_SET_NOTIFICATION_SUBSCRIBED_ERR);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_SET_NOTIFICATION_SUBSCRIBED_ERR);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, Consts.N_SET_NOTIFICATION_SUBSCRIBED_ERR);
            }
            return null;
        }

        public void DoGetNotificationSubscribedRequest(string playId, string ostype)
        {
            try
            {
                GetNotificationSubscribedResponseString(playId, ostype);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Reads the subscription status from getSubscribeStatus/ and, on success, updates both
        /// unread counters from output. It publishes the parsed reply and then a menu refresh
        /// message.
        /// </summary>
        private async Task<string> GetNotificationSubscribedResponseString(string playId, string ostype)
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.BASE_URL_STRING + "getSubscribeStatus/";
                var requestDataStr = new JsonObject{
                    {"uid", playId},
                    {"appname", "ixnefen"},
                    {"ostype", ostype},
                }.ToString();
                StringContent httpContent = new StringContent(requestDataStr, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(httpUrl, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if (json["status"].ToString() == "1")
                    {
                        JsonValue output = json["output"];

                        // A counter whose key is absent keeps its previous value, but slot 8 is
                        // recomputed from both counters in either case.
                        if(output.ContainsKey("unread_obj_count_search"))
                        {
                            mMenuSearchBadge = (int)output["unread_obj_count_search"];
                        }
                        if (output.ContainsKey("unread_obj_count_suggest"))
                        {
                            mMenuSuggestBadge = (int)output["unread_obj_count_suggest"];
                        }
                        SetMenuBadge(8, mMenuSearchBadge + mMenuSuggestBadge);

                        MessagingCenter.Send(this, Consts.N_GET_NOTIFICATION_SUBSCRIBED_OK, json);
                        MessagingCenter.Send(this, Consts.N_MENU_NOTIFY_DATA_SET_CHANGED);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Consts.N_GET_NOTIFICATION_SUBSCRIBED_ERR);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_NOTIFICATION_SUBSCRIBED_ERR);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, Consts.N_GET_NOTIFICATION_SUBSCRIBED_ERR);
            }

            return null;
        }

        public void DoCleanSubscribeUnreadRequest(string playId, string ostype, string target)
        {
            try
            {
                CleanSubscribeUnreadResponseString(playId, ostype, target);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Asks the server to clear unread items for target. On success a target of search or
        /// suggest zeroes that counter, and slot 8 is recomputed through the setter. Any other
        /// target changes no counter but still sends both OK messages.
        /// </summary>
        private async Task<string> CleanSubscribeUnreadResponseString(string playId, string ostype, string target)
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.BASE_URL_STRING + "cleanUnread/";
                var requestDataStr = new JsonObject{
                    {"uid", playId},
                    {"appname", "ixnefen"},
                    {"ostype", ostype},
                    {"target", target},
                }.ToString();
                StringContent httpContent = new StringContent(requestDataStr, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(httpUrl, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if (json["status"].ToString() == "1")
                    {
                        if (target == "search")
                        {
                            SetMenuSearchBadge(0);
                        }
                        if (target == "suggest")
                        {
                            SetMenuSuggestBadge(0);
                        }
                        MessagingCenter.Send(this, Consts.N_CLEAN_SUBSCRIBE_UNREAD_OK);
                        MessagingCenter.Send(this, Consts.N_MENU_NOTIFY_DATA_SET_CHANGED);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Consts.N_CLEAN_SUBSCRIBE_UNREAD_ERR);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_CLEAN_SUBSCRIBE_UNREAD_ERR);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, Consts.N_CLEAN_SUBSCRIBE_UNREAD_ERR);
            }

            return null;
        }

        /// <summary>
        /// Sends an analytics log entry. The parameter string is built synchronously here, so a
        /// null field in data throws inside this try and the entry is dropped silently.
        /// </summary>
        public void ReportBigData(BigData data, string pvdata, string iv="")
        {
            try
            {
                string param = CreateBigDataParamString(data);
                GetBigDataResponseString(data.logType, data.action, param, pvdata, iv);
            }
            catch (Exception)
            {
	        }
        }

        /// <summary>
        /// Flattens the event fields of data into one &amp; separated string whose layout depends
        /// on the action. Page views and unlisted actions produce an empty string. Values are not
        /// URL-encoded here; the whole string is later sent as one form field, Param, which is
        /// encoded as a unit.
        /// </summary>
        private string CreateBigDataParamString(BigData data)
        {
            string str = "";
            string logtype = data.logType;
            string action = data.action;

            if (logtype == "pageview")
            {
            }
            else if (logtype == "event")
            {
                if (action == Consts.kBdAction_Search)
                {
                    // Each search field is added only when non-empty. Type is the only one written
                    // without a leading &, and all later fields carry one.
                    if (data.type.Length > 0)
                    {
                        str += "Type=" + data.type;
                    }
                    if (data.city.Length > 0)
                    {
                        str += "&City=" + data.city;
                    }
                    if (data.zip.Length > 0)
                    {
                        str += "&Zip=" + data.zip;
                    }
                    if (data.kw.Length > 0)
                    {
                        str += "&kw=" + data.kw;
                    }
                    if (data.price.Length > 0)
                    {
                        str += "&Price=" + data.price;
                    }
                    if (data.pin.Length > 0)
                    {
                        str += "&pin=" + data.pin;
                    }
                    if (data.sprice.Length > 0)
                    {
                        str += "&SPrice=" + data.sprice;
                    }
                    if (data.age.Length > 0)
                    {
                        str += "&Age=" + data.age;
                    }
                    if (data.room.Length > 0)
                    {
                        str += "&Room=" + data.room;
                    }
                    if (data.rs.Length > 0)
                    {
                        str += "&RS=" + data.rs;
                    }
                    if (data.face.Length > 0)
                    {
                        str += "&Face=" + data.face;
                    }
                    if (data.layer.Length > 0)
                    {
                        str += "&Layer=" + data.layer;
                    }
                    if (data.life.Length > 0)
                    {
                        str += "&Life=" + data.life;
                    }

                    // An empty or "不拘" use value sends the default code O. Otherwise the name is
                    // looked up by index in the parallel arrays; for example, the name at index 2
                    // yields the code at index 2, C. A name not in the list adds no objUse.
                    if (data.objuse=="" || data.objuse == "不拘")
                    {
                        str += "&objUse=O";
                    }
                    else
                    {
                        var objUseNames = new string[] { "住宅", "辦公", "店面", "農舍", "廠房", "住商", "車位", "土地", "其他" };
                        var objUseCodes = new string[] { "O", "B", "C","D", "K", "A", "H","I", "J"};
                        for (int i=0; i< objUseNames.Length; i++)
                        {
                            if(data.objuse == objUseNames[i])
                            {
                                str = str + "&objUse=" + objUseCodes[i];
                                break;
                            }
                        }
                    }

                    // The object type uses the same index lookup with its own arrays, but has no
                    // default: an unknown or empty type adds nothing.
                    var objTypeNames = new string[] { "無電梯公寓", "電梯大樓", "透天", "別墅", "土地", "其他" };
                    var objTypeCodes = new string[] { "C", "B", "G","E", "I", "O" };
                    for (int i = 0; i < objTypeNames.Length; i++)
                    {
                        if (data.objtype == objTypeNames[i])
                        {
                            str = str + "&objType=" + objTypeCodes[i];
                            break;
                        }
                    }
                }
                else if (action == Consts.kBdAction_Bargain
                    || action == Consts.kBdAction_Bookseeing
                    || action == Consts.kBdAction_Contactm)
                {
                    // Contact-type actions send objid, managerid, name, email and phone, each only
                    // when non-empty. Only objid is written without a leading &.
                    if (data.objid.Length > 0)
                    {
                        str = str + "objid=" + data.objid;
                    }
                    if (data.managerid.Length > 0)
                    {
                        str += "&managerid=" + data.managerid;
                    }
                    if (data.name.Length > 0)
                    {
                        str += "&name=" + data.name;
                    }
                    if (data.email.Length > 0)
                    {
                        str += "&email=" + data.email;
                    }
                    if (data.phone.Length > 0)
                    {
                        str += "&phone=" + data.phone;
                    }
                }
                else if (action == Consts.kBdAction_AddFavorite
                    || action == Consts.kBdAction_Reducenotify
                    || action == Consts.kBdAction_Caseview)
                {
                    // These actions carry just the object id.
                    if (data.objid.Length > 0)
                    {
                        str = str + "objid=" + data.objid;
                    }
                }
                else if (action == Consts.kBdAction_Login)
                {
                    if (data.memberid.Length > 0)
                    {
                        str = str + "memberid=" + data.memberid;
                    }
                }
                else if (action == Consts.kBdAction_Callagent)
                {
                    // A call-agent event sends the object id and the phone number.
                    if (data.objid.Length > 0)
                    {
                        str = str + "objid=" + data.objid;
                    }
                    if (data.phone.Length > 0)
                    {
                        str += "&phone=" + data.phone;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Posts the log entry as a form to BIG_DATA_LOG_URL. The reply is read but not used, and
        /// every error, timeout included, is swallowed.
        /// </summary>
        private async Task<string> GetBigDataResponseString(string logtype, string action, string param, string pvdata, string iv)
        {
            try
            {
                var httpUrl = Consts.BIG_DATA_LOG_URL;
                var httpClient = new HttpClient();
                
                    // A five-second timeout limits how long a slow log server can hold the
                    // request.
                    httpClient.Timeout = TimeSpan.FromSeconds(5);
                    var values = new[]
                    {
                        new KeyValuePair<string, string>("LogType", logtype),
                        new KeyValuePair<string, string>("Pvdata", pvdata),
                        new KeyValuePair<string, string>("iv", iv)
                    };
                    // Page views send LogType, Pvdata and iv. Events replace that set with one
                    // that also holds Action and Param.
                    if (logtype == "event")
                    {
                        values = new []
                        {
                            new KeyValuePair<string, string>("LogType", logtype),
                            new KeyValuePair<string, string>("Action", action),
                            new KeyValuePair<string, string>("Param", param),
                            new KeyValuePair<string, string>("Pvdata", pvdata),
                            new KeyValuePair<string, string>("iv", iv)
                        };
                    }

                    var content = new FormUrlEncodedContent(values);
                    var response = await httpClient.PostAsync(httpUrl, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string result = response.Content.ReadAsStringAsync().Result;
                    }
            }
            catch (Exception)
            {
            }
			return null;
        }

        /// <summary>
        /// Fetches suggested listings for the given criteria, then loads their details through
        /// DoHbHouseRequest. Errors while starting are dropped silently.
        /// </summary>
        public void DoGetSuggestObjsRequest(ASCondition condition, bool isGetDateGroup = false)
        {
            try
            {
                GetSuggestObjsResponseString(condition, isGetDateGroup);
            }
            catch (Exception)
            {
	        }
        }

        /// <summary>
        /// Posts with no body to SUGGEST_OBJS_URL, with the criteria in the query string. On
        /// success it sends N_GET_SUGGEST_OBJS_OK with an empty string and then requests the listed
        /// ids, whose details arrive later through the normal house messages. A missing or non-ok
        /// Result sends the failure message instead.
        /// </summary>
        private async Task<string> GetSuggestObjsResponseString(ASCondition condition, bool isGetDateGroup = false)
        {
            try { 
                var httpClient = new HttpClient();
                UriBuilder builder = new UriBuilder(Consts.SUGGEST_OBJS_URL);
                builder.Query = createQueryString(condition);
                
                var response = await httpClient.PostAsync(builder.ToString(), null);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if(!json.ContainsKey("Result"))
                    {
                        MessagingCenter.Send(this, Consts.N_GET_SUGGEST_OBJS_FAILED);
                        return null;
                    }
                    // Removing the quotes from the JSON text, then comparing case-insensitively,
                    // accepts OK, ok or Ok as a string value.
                    string result = json["Result"].ToString().Replace("\"", string.Empty);
                    if(!"ok".Equals(result.ToLower()))
                    {
                        MessagingCenter.Send(this, Consts.N_GET_SUGGEST_OBJS_FAILED);
                        return null;
                    }
                    List<string> ids = new List<string>(); 
                    // Each data entry needs an objId. Stripping the quotes lets both numeric and
                    // string ids become plain text. A missing data array throws before the OK
                    // message, so only the failure message is sent.
                    foreach(JsonValue data in json["data"])
                    {
                        string id = data["objId"].ToString().Replace("\"", string.Empty);
                        ids.Add(id);
                    }

                    MessagingCenter.Send(this, Consts.N_GET_SUGGEST_OBJS_OK, "");

                    // Replaces mHouseList with the suggested listings. An empty id list still
                    // sends a request, with empty conditions.
                    DoHbHouseRequest(ids.ToArray(), isGetDateGroup);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_SUGGEST_OBJS_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_SUGGEST_OBJS_FAILED);
	        }
            return null;
        }

        /// <summary>
        /// Builds the query string for the suggestion service from the given criteria, not from
        /// mCondition. Ranges are written as start_end, an open end becomes a large fixed upper
        /// bound, and ranges left at their defaults are left out. Types other than sale, rent and
        /// price get no City part, so their string can begin with &amp;.
        /// </summary>
        private string createQueryString(ASCondition condition)
        {
            string queryString = string.Empty;
            string transactionType = condition.transactionType;
            List<ASCheckboxData> typeDataArray, functionDataArray;
            
            // Sale and rent send City and then one Zip for each checked region box.
            if (transactionType == "sale" || transactionType == "rent")
            {
                queryString += string.Format("City={0}", condition.county);
                List<ASCheckboxData> regionDataArray = condition.regionDataArray;
                if (regionDataArray != null)
                {
                    foreach (ASCheckboxData region in regionDataArray)
                    {
                        if (region.isOn == true)
                        {
                            queryString += string.Format("&Zip={0}", region.title);
                        }
                    }
                }
            }
            else if (transactionType == "price")
            {
                // Price searches send the single selected region as Zip.
                queryString += string.Format("City={0}&Zip={1}", condition.county, condition.region);
            }
            // When the end is "不拘", a start other than "0" becomes an open range, and a start of
            // "0" sends no price at all. For example, start 500 with end "不拘" gives
            // &Price=500_999999, while start 0 with end 1000 gives &Price=0_1000.
            if (condition.priceEnd != "不拘")
            {
                queryString += string.Format("&Price={0}_{1}", condition.priceStart, condition.priceEnd);
            }
            else if(condition.priceStart != "0")
            {
                queryString += string.Format("&Price={0}_999999", condition.priceStart);
            }

            if (condition.areaEnd != "不拘")
            {
                queryString += string.Format("&Area={0}_{1}", condition.areaStart, condition.areaEnd);
            }
            else if (condition.areaStart != "0")
            {
                queryString += string.Format("&Area={0}_99999", condition.areaStart);
            }

            if (condition.houseAgeEnd != "不拘")
            {
                queryString += string.Format("&HouseAge={0}_{1}", condition.houseAgeStart, condition.houseAgeEnd);
            }
            else if (condition.houseAgeStart != "0")
            {
                queryString += string.Format("&HouseAge={0}_999", condition.houseAgeStart);
            }

            // Room ranges treat "1" as the default start instead of "0".
            if (condition.roomNumberEnd != "不拘")
            {
                queryString += string.Format("&Room={0}_{1}", condition.roomNumberStart, condition.roomNumberEnd);
            }
            else if (condition.roomNumberStart != "1")
            {
                queryString += string.Format("&Room={0}_999", condition.roomNumberStart);
            }

            functionDataArray = condition.functionDataArray;
            // A null or empty function list sends the default use O. A non-empty list with nothing
            // checked sends no Use at all.
            if (functionDataArray == null || functionDataArray.Count == 0)
            {
                queryString += "&Use=O"; 
            }
            else
            {
                // Loops over the known names, not over the checkboxes, so the Use codes appear in
                // the array order whatever order the boxes are in. Each name is added at most
                // once, and checked titles not in the array are ignored.
                var queryTypes = new string[] { "住宅", "辦公", "店面", "農舍", "廠房", "住商", "車位", "土地", "其他" };
                var queryTypesValue = new string[] { "O", "B", "C", "D", "K", "A", "H", "I", "J" };
                for (int i = 0; i < queryTypes.Length; i++)
                {
                    foreach (ASCheckboxData cb in functionDataArray)
                    {
                        if(cb.isOn == true && cb.title == queryTypes[i])
                        {
                            queryString += string.Format("&Use={0}", queryTypesValue[i]);
                            break;
                        }
                    }
                }
            }
            
            // Types use the same name-to-code lookup, with no default when nothing matches.
            typeDataArray = condition.typeDataArray;
            if (typeDataArray != null)
            {
                var queryTypes = new string[] { "無電梯公寓", "電梯大樓", "透天", "別墅", "土地", "其他" };
                var queryTypesValue = new string[] { "C", "B", "G", "E", "I", "O" };
                for (int i=0; i<queryTypes.Length; i++)
                {
                    foreach (ASCheckboxData cb in typeDataArray)
                    {
                        if (cb.isOn == true && cb.title == queryTypes[i])
                        {
                            queryString += string.Format("&Type={0}", queryTypesValue[i]);
                            break;
                        }
                    }
                }
            }
            return queryString;
        }
        
        /// <summary>
        /// Returns a newly sorted list for the known sort keys, and returns the input list itself
        /// for the default or an unknown key. Sorting is stable, so equal keys keep their input
        /// order. Each key casts every entry to ASHbHouse or ASTransaction. If the list holds the
        /// other type, the cast throws inside ToList, the catch swallows it, and the input comes
        /// back unsorted.
        /// </summary>
        public List<ASHb> OrderBy(string order, List<ASHb> houseList)
        {
            string transactionType = mCondition.transactionType;
            try
            {
                if (order == Consts.SORT_BY_DEFAULT)
                {
                    return houseList;
                }
                else if (order == Consts.SORT_BY_HOUSE_PRICE_ASC)
                {
                    // Price sorts use the rental price when the criteria's type is rent and the
                    // total price otherwise. That type is read from mCondition, not from the
                    // entries.
                    if (transactionType == "rent")
                    {
                        return (houseList.OrderBy(arg => String2Double(((ASHbHouse)arg).rentalPrice))).ToList();
                    }
                    else
                    {
                        return (houseList.OrderBy(arg => String2Double(((ASHbHouse)arg).totalPrice))).ToList();
                    }
                }
                else if (order == Consts.SORT_BY_HOUSE_PRICE_DESC)
                {
                    if (transactionType == "rent")
                    {
                        return (houseList.OrderByDescending(arg => String2Double(((ASHbHouse)arg).rentalPrice))).ToList();
                    }
                    else
                    {
                        return (houseList.OrderByDescending(arg => String2Double(((ASHbHouse)arg).totalPrice))).ToList();
                    }
                }
                else if (order == Consts.SORT_BY_HOUSE_SPACE_ASC)
                {
                    return (houseList.OrderBy(arg => String2Double(((ASHbHouse)arg).floorSpace))).ToList();
                }
                else if (order == Consts.SORT_BY_HOUSE_SPACE_DESC)
                {
                    return (houseList.OrderByDescending(arg => String2Double(((ASHbHouse)arg).floorSpace))).ToList();
                }
                else if (order == Consts.SORT_BY_HOUSE_AGE_ASC)
                {
                    return (houseList.OrderBy(arg => String2Double(((ASHbHouse)arg).houseAge))).ToList();
                }
                else if (order == Consts.SORT_BY_HOUSE_AGE_DESC)
                {
                    return (houseList.OrderByDescending(arg => String2Double(((ASHbHouse)arg).houseAge))).ToList();
                }
                else if (order == Consts.SORT_BY_HOUSE_DISCOUNT_ASC)
                {
                    return (houseList.OrderBy(arg => String2Double(((ASHbHouse)arg).discount))).ToList();
                }
                else if (order == Consts.SORT_BY_HOUSE_DISCOUNT_DESC)
                {
                    return (houseList.OrderByDescending(arg => String2Double(((ASHbHouse)arg).discount))).ToList();
                }
                else if (order == Consts.SORT_BY_HOUSE_TIME_ASC)
                {
                    // Time sorts call the base type's UpdateTime2Int and need no cast, so they
                    // work for any ASHb.
                    return (houseList.OrderBy(arg => arg.UpdateTime2Int())).ToList();
                }
                else if (order == Consts.SORT_BY_HOUSE_TIME_DESC)
                {
                    return (houseList.OrderByDescending(arg => arg.UpdateTime2Int())).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_PRICE_ASC)
                {
                    return (houseList.OrderBy(arg => String2Double(((ASTransaction)arg).price))).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_PRICE_DESC)
                {
                    return (houseList.OrderByDescending(arg => String2Double(((ASTransaction)arg).price))).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_SPACE_ASC)
                {
                    return (houseList.OrderBy(arg => String2Double(((ASTransaction)arg).floorSpace))).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_SPACE_DESC)
                {
                    return (houseList.OrderByDescending(arg => String2Double(((ASTransaction)arg).floorSpace))).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_AGE_ASC)
                {
                    return (houseList.OrderBy(arg => String2Double(((ASTransaction)arg).age))).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_AGE_DESC)
                {
                    return (houseList.OrderByDescending(arg => String2Double(((ASTransaction)arg).age))).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_TIME_ASC)
                {
                    return (houseList.OrderBy(arg => ((ASTransaction)arg).YearMonth2Int())).ToList();
                }
                else if (order == Consts.SORT_BY_TRANS_TIME_DESC)
                {
                    return (houseList.OrderByDescending(arg => ((ASTransaction)arg).YearMonth2Int())).ToList();
                }
            }
            catch (Exception)
            {
	        }
            return houseList;
        }

        /// <summary>
        /// Converts a display value to a number for sorting. Null, empty and unparsable text all
        /// give 0.0, so such entries sort together with real zeros.
        /// </summary>
        private double String2Double(string str)
        {
            if(str == null || str == "")
            {
                return 0.0;
            }

            // Removes spaces and the unit suffixes before parsing. For example, "35.5坪" becomes
            // "35.5" and parses as 35.5 under the current culture.
            string numStr = str.Replace(" ","").Replace("萬元","").Replace("坪","").Replace("年","");
            double numValue;
            if(!double.TryParse(numStr, out numValue))
            {
                return 0.0;
            }
            return Double.Parse(numStr);
        }

        /// <summary>
        /// Requests the server-rendered HTML for the given listing ids, joined with commas,
        /// together with the current criteria. A null list throws while joining and sends the
        /// failure message.
        /// </summary>
        public void DoHTMLStringRequest(List<string> uids)
        {
            try
            {
                GetHTMLStringAsync(string.Join(",", uids.ToArray()));
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }
        }

        /// <summary>
        /// Posts a multipart form, fields q0 to q22, to WEB_URL_HOUSE_LIST and publishes the
        /// returned HTML under N_GET_HTML_STRING. A non-success status sends nothing, and
        /// exceptions send N_GET_HOUSES_FAILED.
        /// </summary>
        private async Task<string> GetHTMLStringAsync(string uidsJoinString)
        {
            try
            {
                // Unlike the other helpers, this client and the form content are disposed by using
                // blocks once the reply has been read.
                using (var client = new System.Net.Http.HttpClient())
                {
                    client.DefaultRequestHeaders.Add("client-platform", "app");

                    using (var content = new System.Net.Http.MultipartFormDataContent())
                    {
                        // Criteria fields take their encoded values from mCondition's GetWebParam…
                        // methods. The other positions are fixed strings, either empty or a
                        // literal "1" or "2".
                        content.Add(new System.Net.Http.StringContent("2"), "q0");
                        content.Add(new System.Net.Http.StringContent("1"), "q1");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithCounty()), "q2");
                        content.Add(new System.Net.Http.StringContent(""), "q3");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithPrice()), "q4");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithArea()), "q5");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithFunction()), "q6");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithType()), "q7");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithHouseAge()), "q8");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithRoomNumber()), "q9");
                        content.Add(new System.Net.Http.StringContent(""), "q10");
                        content.Add(new System.Net.Http.StringContent(""), "q11");
                        content.Add(new System.Net.Http.StringContent(""), "q12");
                        content.Add(new System.Net.Http.StringContent(""), "q13");
                        content.Add(new System.Net.Http.StringContent(mCondition.GetWebParamWithParkingSpace()), "q14");
                        content.Add(new System.Net.Http.StringContent(""), "q15");
                        content.Add(new System.Net.Http.StringContent(""), "q16");
                        content.Add(new System.Net.Http.StringContent(mCondition.keyword), "q17");
                        content.Add(new System.Net.Http.StringContent(""), "q18");
                        content.Add(new System.Net.Http.StringContent("1"), "q19");
                        content.Add(new System.Net.Http.StringContent(""), "q20");
                        content.Add(new System.Net.Http.StringContent("1"), "q21");
                        // The comma-joined ids go in the last field, q22.
                        content.Add(new System.Net.Http.StringContent(uidsJoinString), "q22");

                        var response = await client.PostAsync(Consts.WEB_URL_HOUSE_LIST, content);
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            var htmlString = await response.Content.ReadAsStringAsync();

                            MessagingCenter.Send(this, Consts.N_GET_HTML_STRING, htmlString);
                        }
                    }
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_HOUSES_FAILED);
	        }
            return null;
        }

        public void DoGetIxneFenVersionFromAppStore()
        {
            try
            {
                DoGetIxneFenVersionResponseStringFromAppStore();
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Reads the store's current version from APP_STORE_LOOKUP_URL, taking version from the
        /// first element of results. A missing results array or version throws and sends the
        /// failure message, and an empty version string also counts as failure.
        /// </summary>
        private async Task<string> DoGetIxneFenVersionResponseStringFromAppStore()
        {
            try
            {
                var httpClient = new HttpClient();
                var httpUrl = Consts.APP_STORE_LOOKUP_URL;
                var response = await httpClient.GetAsync(httpUrl); 
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    JsonValue version = json["results"][0]["version"];
                    if((string)version == "")
                    {
                        MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_FAILED);
                        return null;
                    }
                    MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_OK, (string)version);
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_FAILED);
	        }
            return null;
        }

        public void DoGetIxneFenVersionFromGooglePlayStore(string app_id)
        {
            try
            {
                DoGetIxneFenVersionResponseStringFromGooglePlayStore(app_id);
            }
            catch (Exception)
            {
	        }
        }
        /// <summary>
        /// Posts the app id as JSON to getAppVer/ and, when the JSON text of status is 1, sends
        /// store_ver as a string. A store_ver that is not a JSON string makes the cast throw, which
        /// sends the failure message.
        /// </summary>
        private async Task<string> DoGetIxneFenVersionResponseStringFromGooglePlayStore(string app_id)
        {
            try
            {
                var httpUrl = Consts.BASE_URL_STRING + "getAppVer/";
                var requestDataStr = new JsonObject{
                    {"app_id", app_id}
                }.ToString();
                StringContent httpContent = new StringContent(requestDataStr, Encoding.UTF8, "application/json");
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(httpUrl, httpContent);
                if (response.IsSuccessStatusCode)
                {
                    string strJson = response.Content.ReadAsStringAsync().Result;
                    var json = JsonValue.Parse(strJson);
                    if (json["status"].ToString() == "1")
                    {
                        MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_OK, (string)json["store_ver"]);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED);
                }
            }
            catch (Exception)
            {
                    MessagingCenter.Send(this, Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED);
	        }

            return null;
        }
    }
}
