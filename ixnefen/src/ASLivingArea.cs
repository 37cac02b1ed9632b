namespace ixnefen
{
    /// <summary>
    /// One living area (生活圈) of a region: its number, sent back as the livingArea condition, and
    /// its name.
    /// </summary>
    public class ASLivingArea
    {
        public string num { get; set; }
        public string name { get; set; }

        public ASLivingArea()
        {
            num = "";
            name = "";
        }
    }
}
