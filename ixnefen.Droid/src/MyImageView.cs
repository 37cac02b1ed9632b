/*
 * Downloads an image with one HttpClient shared by every instance, decodes it and shows it,
 * dropping a result that arrives after a newer URL was requested.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// An ImageView that loads a remote picture.
    /// </summary>
    public class MyImageView : ImageView
    {
        private static readonly HttpClient mClient = new HttpClient();
        private string mUrl = "";

        public MyImageView(Context context) : base(context)
        {
        }

        public async void SetImage(string url)
        {
            mUrl = url;
            try
            {
                byte[] data = await mClient.GetByteArrayAsync(url);
                Bitmap bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                // If SetImage was called again during this download, mUrl holds the newer URL and
                // this stale bitmap is not shown.
                if (mUrl == url)
                {
                    SetImageBitmap(bitmap);
                }
            }
            catch (Exception e)
            {
                // Download and decode failures are only logged.
                Console.WriteLine(e);
            }
        }
    }
}
