namespace ixnefen
{
    /// <summary>
    /// Push search settings (新售物件推播). The ranges use the same open-bound words as ASCondition.
    /// </summary>
    public class ASSettings
    {
        public string county { get; set; }
        public string region { get; set; }
        public string priceStart { get; set; }
        public string priceEnd { get; set; }
        public string areaStart { get; set; }
        public string areaEnd { get; set; }
        public string dateInterval { get; set; }

        public ASSettings()
        {
            county = "台北市";
            region = "大安區";
            priceStart = "0";
            priceEnd = "不拘";
            areaStart = "0";
            areaEnd = "不拘";
            dateInterval = "1";
        }
    }
}
