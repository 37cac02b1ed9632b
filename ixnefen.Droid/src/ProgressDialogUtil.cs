using Android.App;
using Android.Content;

namespace ixnefen.Droid
{
    /// <summary>
    /// One progress dialog at a time, shown while a search is in flight.
    /// </summary>
    public static class ProgressDialogUtil
    {
        private static AlertDialog mProgressDialog;

        public static void ShowProgressDialog(Context context, string message)
        {
            Dismiss();
            mProgressDialog = new AlertDialog.Builder(context).Create();
            mProgressDialog.SetMessage(message);
            mProgressDialog.SetCancelable(false);
            mProgressDialog.Show();
        }

        public static void Dismiss()
        {
            if (mProgressDialog != null)
            {
                mProgressDialog.Dismiss();
                mProgressDialog = null;
            }
        }
    }
}
