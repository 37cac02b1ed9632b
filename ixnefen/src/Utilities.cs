namespace ixnefen
{
    public class Utilities
    {
        /// <summary>
        /// The units an area range can be given in (單位); the first is the default.
        /// </summary>
        public static string[] GetAreaCountTypeArray()
        {
            return new string[] { "坪", "平方公尺" };
        }
    }
}
