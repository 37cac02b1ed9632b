/*
 * Provides one shared ASDirector, created lazily on the first Instance() call; the null check is
 * repeated inside the lock so racing threads still build only one object.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using System.Net.Http;

namespace ixnefen
{
    public class ASDirector
    {
        private static volatile ASDirector _instance;
        private static readonly object _lockObj = new object();

        private ASDirector() { }

        public static ASDirector Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                        _instance = new ASDirector();
                }
            }
            return _instance;
        }
    }
}
