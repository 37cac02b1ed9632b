using System.Collections.Generic;
using Android.App;

namespace ixnefen.Droid
{
    /// <summary>
    /// The houses of a tapped map marker, in the same rows as the house list.
    /// </summary>
    public class ASMapHouseAdapter : ASHouseListAdapter
    {
        public ASMapHouseAdapter(Activity context, List<ASHb> list) : base(context, list)
        {
        }
    }
}
