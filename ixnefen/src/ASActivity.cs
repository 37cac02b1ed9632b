/*
 * Holds one activity record as string properties, and the constructor sets every one of them to an
 * empty string, so no property starts out null.
 */
namespace ixnefen
{
    public class ASActivity
    {
        public string activityId { get; set; }
        public string activityId2 { get; set; }
        public string name { get; set; }
        public string date { get; set; }
        public string time { get; set; }
        public string address { get; set; }
        public string introduction { get; set; }
        public string registration_website { get; set; }
        public string thumb_url { get; set; }
        public string pic_url { get; set; }
        public string youtube_url { get; set; }

        /// <summary>
        /// Because every field starts as an empty string, callers can compare or concatenate values
        /// without a null check before any data is assigned.
        /// </summary>
        public ASActivity()
        {
            activityId = "";
            activityId2 = "";
            name = "";
            date = "";
            time = "";
            address = "";
            introduction = "";
            registration_website = "";
            thumb_url = "";
            pic_url = "";
            youtube_url = "";
        }
    }

}
