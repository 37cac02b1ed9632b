/*
 * Defines a list cell with two bindable string values, Category and ImageFileSource, each
 * defaulting to an empty string. The CLR properties only forward to GetValue and SetValue, so
 * bindings and direct assignments share one stored value.
 */
using Xamarin.Forms;

namespace ixnefen
{
    public class MenuCell : ViewCell
    {
        public static readonly BindableProperty CategoryProperty = BindableProperty.Create("Category", typeof(string), typeof(MenuCell), "");
        public static readonly BindableProperty ImageFileSourceProperty = BindableProperty.Create("ImageFileSource", typeof(string), typeof(MenuCell), "");

        public string Category
        {
            get { return (string)this.GetValue(CategoryProperty); }
            set { SetValue(CategoryProperty, value); }
        }

        public string ImageFileSource
        {
            get { return (string)this.GetValue(ImageFileSourceProperty); }
            set { SetValue(ImageFileSourceProperty, value); }
        }

    }
}
