/*
 * Holds the string fields of one notification; the constructor starts each at "" so a field left
 * unset reads as empty rather than null.
 */
namespace ixnefen
{
    /// <summary>
    /// One pushed notification, as read from a notifyObject element.
    /// </summary>
    public class ASNotification
    {
        public string notifyID { get; set; }
        public string objectID { get; set; }
        public string type { get; set; }
        public string date { get; set; }
        public string title { get; set; }
        public string thumbnail { get; set; }
        public string content { get; set; }

        public ASNotification()
        {
            notifyID = "";
            objectID = "";
            type = "";
            date = "";
            title = "";
            thumbnail = "";
            content = "";
        }
    }
}
