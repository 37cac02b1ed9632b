namespace ixnefen
{
    /// <summary>
    /// One row of MainViewXaml's house list.
    /// </summary>
    public class VeggieViewModel
    {
        public string Name { get; set; }
        public string TotalPrice { get; set; }
        public string FloorSpace { get; set; }
        public string Layout { get; set; }
        public string Address { get; set; }
        public string Image { get; set; }
    }
}
