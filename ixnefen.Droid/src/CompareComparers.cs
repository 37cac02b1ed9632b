/*
 * Comparers for sorting ASHbHouse listings, each turning one string field into a number through
 * the shared Number helper. Each ascending comparer compares x to y, and its Decending twin swaps
 * the arguments so the largest value comes first. CompareDiscount and CompareUpdateTime exist only
 * in the largest-first form.
 */
using System.Collections.Generic;

namespace ixnefen.Droid
{
    /// <summary>
    /// The sort orders of the compare list. Values such as "1288萬元", "35.2坪" or "12年" compare
    /// by their number; a value that is not a number counts as 0.
    /// </summary>
    public abstract class CompareHouseBy : IComparer<ASHbHouse>
    {
        public abstract int Compare(ASHbHouse x, ASHbHouse y);

        protected static double Number(string value)
        {
            double number;
            // Strips every space and every 萬元, 坪 and 年 from the string, so "35.2 坪" becomes "35.2"
            // and parses to 35.2; null becomes "".
            string text = (value ?? "").Replace(" ", "").Replace("萬元", "").Replace("坪", "").Replace("年", "");
            // Text that still does not parse, such as "", gives 0.0, so those houses sort as
            // lowest: first in ascending order, last in descending order.
            return double.TryParse(text, out number) ? number : 0.0;
        }
    }

    public class ComparePriceDecending : CompareHouseBy
    {
        /// <summary>
        /// y is compared to x here, so for prices 1288 and 950 the 1288 house sorts first.
        /// </summary>
        public override int Compare(ASHbHouse x, ASHbHouse y) { return Number(y.totalPrice).CompareTo(Number(x.totalPrice)); }
    }

    public class ComparePrice : CompareHouseBy
    {
        public override int Compare(ASHbHouse x, ASHbHouse y) { return Number(x.totalPrice).CompareTo(Number(y.totalPrice)); }
    }

    public class CompareFloorSpaceDecending : CompareHouseBy
    {
        public override int Compare(ASHbHouse x, ASHbHouse y) { return Number(y.floorSpace).CompareTo(Number(x.floorSpace)); }
    }

    public class CompareFloorSpace : CompareHouseBy
    {
        public override int Compare(ASHbHouse x, ASHbHouse y) { return Number(x.floorSpace).CompareTo(Number(y.floorSpace)); }
    }

    public class CompareHouseAgeDecending : CompareHouseBy
    {
        public override int Compare(ASHbHouse x, ASHbHouse y) { return Number(y.houseAge).CompareTo(Number(x.houseAge)); }
    }

    public class CompareHouseAge : CompareHouseBy
    {
        public override int Compare(ASHbHouse x, ASHbHouse y) { return Number(x.houseAge).CompareTo(Number(y.houseAge)); }
    }

    /// <summary>Largest price drop first.</summary>
    public class CompareDiscount : CompareHouseBy
    {
        public override int Compare(ASHbHouse x, ASHbHouse y) { return Number(y.discount).CompareTo(Number(x.discount)); }
    }

    /// <summary>Newest listing first.</summary>
    public class CompareUpdateTime : CompareHouseBy
    {
        /// <summary>
        /// Compares the integers from UpdateTime2Int y against x, so the larger value sorts first.
        /// </summary>
        public override int Compare(ASHbHouse x, ASHbHouse y) { return y.UpdateTime2Int().CompareTo(x.UpdateTime2Int()); }
    }
}
