using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace ixnefen.Droid
{
    /// <summary>
    /// An ImageView that loads a remote picture. Pictures are kept by URL, so a row drawn again
    /// does not fetch its picture again.
    /// </summary>
    public class MyImageView : ImageView
    {
        private static readonly Dictionary<string, Bitmap> mCache = new Dictionary<string, Bitmap>();
        private static readonly HttpClient mClient = new HttpClient();
        private string mUrl = "";

        public MyImageView(Context context) : base(context)
        {
        }

        public async void SetImage(string url)
        {
            mUrl = url;
            if (mCache.ContainsKey(url))
            {
                SetImageBitmap(mCache[url]);
                return;
            }
            try
            {
                byte[] data = await mClient.GetByteArrayAsync(url);
                Bitmap bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                mCache[url] = bitmap;
                if (mUrl == url)
                {
                    SetImageBitmap(bitmap);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
