using System.Collections.Generic;
using Android.App;
using Android.Content.PM;

namespace ixnefen.Droid
{
    /// <summary>
    /// 瀏覽紀錄: the houses viewed, newest first; a row opens the house detail.
    /// </summary>
    [Activity(Label = "ASHistoryActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ASHistoryActivity : ASFavorListActivity
    {
        protected override List<ASHb> LoadList()
        {
            return ((MainApplication)Application).LoadHistories(this);
        }
    }
}
