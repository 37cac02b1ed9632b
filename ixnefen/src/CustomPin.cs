using Xamarin.Forms.Maps;

namespace ixnefen
{
    /// <summary>
    /// A map pin with the listing kind and a link for its callout.
    /// </summary>
    public class CustomPin
    {
        public Pin Pin { get; set; }
        public string Id { get; set; }
        public string Url { get; set; }
    }
}
