using Xamarin.Forms.Maps;

namespace ixnefen.Controls
{
    /// <summary>
    /// The app's map control; a platform renderer draws its pins.
    /// </summary>
    public class CustomMap : Map
    {
    }
}
