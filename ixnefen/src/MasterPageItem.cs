using System;

namespace ixnefen
{
    /// <summary>
    /// One side menu entry; TargetType is the page it opens.
    /// </summary>
    public class MasterPageItem
    {
        public string Category { get; set; }
        public string ImageFileSource { get; set; }
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
