namespace ixnefen
{
    /// <summary>
    /// One analytics record (大數據): a page view or an event, with the fields each event action
    /// sends. Every field starts empty.
    /// </summary>
    public class BigData
    {
        public string logType = "";
        public string action = "";
        public string prev_page = "";
        public string now_page = "";
        public string type = "";
        public string city = "";
        public string zip = "";
        public string kw = "";
        public string price = "";
        public string pin = "";
        public string sprice = "";
        public string age = "";
        public string room = "";
        public string rs = "";
        public string face = "";
        public string layer = "";
        public string life = "";
        public string objuse = "";
        public string objtype = "";
        public string objid = "";
        public string managerid = "";
        public string name = "";
        public string email = "";
        public string phone = "";
        public string memberid = "";

        public BigData(string logType, string action)
        {
            this.logType = logType;
            this.action = action;
        }
    }
}
