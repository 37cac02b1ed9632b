/*
 * Reads one recorded sale from an XML element into fields inherited from ASHb plus four of its
 * own, and turns its transaction month into a sortable integer. parse copies each child element
 * that is present and leaves any missing one at its earlier value, so on a fresh instance it stays
 * "". YearMonth2Int reads updateTime, which parse fills from transactionDate.
 */
using System;
using System.Xml.Linq;

namespace ixnefen
{
    /// <summary>
    /// One recorded sale (實價登錄成交), read from a transacted object. Its transaction month is kept
    /// in updateTime as "Y/M".
    /// </summary>
    public class ASTransaction : ASHb
    {
        public string buildingType { get; set; }
        public string price { get; set; }
        public string floorSpace { get; set; }
        public string age { get; set; }

        public ASTransaction()
        {
            buildingType = "";
            price = "";
            floorSpace = "";
            age = "";
            // updateTime is inherited from ASHb; starting it at "" makes YearMonth2Int return 0
            // until parse sets a date.
            updateTime = "";
        }

        public void parse(XElement node)
        {
            // A null node leaves every field as it was.
            if (node == null)
                return;

            XElement elem = node.Element("id");
            if (elem != null)
                uid = elem.Value;

            elem = node.Element("name");
            if (elem != null)
                name = elem.Value;

            elem = node.Element("address");
            if (elem != null)
                address = elem.Value;

            elem = node.Element("latitude");
            if (elem != null)
                latitude = elem.Value;

            elem = node.Element("longitude");
            if (elem != null)
                longitude = elem.Value;

            elem = node.Element("buildingType");
            if (elem != null)
                buildingType = elem.Value;

            elem = node.Element("price");
            if (elem != null)
                price = elem.Value;

            elem = node.Element("floorSpace");
            if (elem != null)
                floorSpace = elem.Value;

            elem = node.Element("age");
            if (elem != null)
                age = elem.Value;

            // The date goes into the inherited updateTime, which is the value YearMonth2Int reads.
            elem = node.Element("transactionDate");
            if (elem != null)
                updateTime = elem.Value;
        }

        /// <summary>
        /// Packs the "Y/M" transaction month into Y*100 + M, for example "113/5" gives 11305. An
        /// empty month returns 0, and a non-numeric part makes int.Parse throw.
        /// </summary>
        public int YearMonth2Int()
        {
            if (updateTime == "")
                return 0;

            string[] arr = updateTime.Split(new string[] { "/" }, StringSplitOptions.None);
            int result = int.Parse(arr[0]) * 100;
            // A value without a slash, such as "113", gives 11300. Parts after the second, such as
            // the 20 in "113/5/20", are ignored, so that value gives 11305.
            if (arr.Length > 1)
                result += int.Parse(arr[1]);
            return result;
        }
    }
}
