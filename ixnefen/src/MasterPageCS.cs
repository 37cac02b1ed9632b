/*
 * Builds the side menu page: eight fixed entries, each with a category, an image file name, a
 * title, an icon and a target page type, are shown in a ListView whose rows are MenuCell
 * instances. Each cell is bound to the Category and ImageFileSource of its entry. The ListView is
 * exposed through a read-only property, and this page attaches no selection handler of its own. It
 * is laid out alone in a StackLayout, pushed down by the status bar height.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace ixnefen
{
    public class MasterPageCS : ContentPage
    {
        /// <summary>
        /// Assigned once in the constructor, so the ListView property returns the same instance for
        /// the page's whole life.
        /// </summary>
        ListView listView;
        public ListView ListView { get { return listView; } }

        public MasterPageCS()
        {
            // The order of the Add calls is the order in which the rows appear.
            var masterPageItems = new List<MasterPageItem>();

            // Only this first entry targets MapPage; the other seven all point at TestPageCS.
            masterPageItems.Add(new MasterPageItem
            {
                Category = "安居不動產",
                ImageFileSource = "button01_off.png",
                Title = "安居不動產",
                IconSource = "todo.png",
                TargetType = typeof(MapPage)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Category = "特價專區",
                ImageFileSource = "button02_off.png",
                Title = "特價專區",
                IconSource = "todo.png",
                TargetType = typeof(TestPageCS)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Category = "我的最愛",
                ImageFileSource = "button03_off.png",
                Title = "我的最愛",
                IconSource = "todo.png",
                TargetType = typeof(TestPageCS)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Category = "即時訊息",
                ImageFileSource = "button04_off.png",
                Title = "即時訊息",
                IconSource = "todo.png",
                TargetType = typeof(TestPageCS)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Category = "看屋小工具",
                ImageFileSource = "button05_off.png",
                Title = "看屋小工具",
                IconSource = "todo.png",
                TargetType = typeof(TestPageCS)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Category = "成交行情",
                ImageFileSource = "button06_off.png",
                Title = "成交行情",
                IconSource = "todo.png",
                TargetType = typeof(TestPageCS)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Category = "新售物件推播",
                ImageFileSource = "button07_off.png",
                Title = "新售物件推播",
                IconSource = "todo.png",
                TargetType = typeof(TestPageCS)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Category = "房貸試算",
                ImageFileSource = "button08_off.png",
                Title = "房貸試算",
                IconSource = "todo.png",
                TargetType = typeof(TestPageCS)
            });

            // The template reads only Category and ImageFileSource, so Title, IconSource and
            // TargetType stay on the item for code that handles selection.
            listView = new ListView
            {
                ItemsSource = masterPageItems,
                ItemTemplate = new DataTemplate(() =>
                {
                    // The factory runs once for each cell the ListView creates, so every row gets
                    // its own MenuCell and bindings.
                    var cell = new MenuCell();
                    cell.SetValue(TextCell.TextColorProperty, Color.White);
                    // Binding paths are plain strings matched to MasterPageItem property names at
                    // runtime, so a renamed property leaves the cell at its empty default without
                    // a compile error.
                    cell.SetBinding(MenuCell.CategoryProperty, "Category");
                    cell.SetBinding(MenuCell.ImageFileSourceProperty, "ImageFileSource");
               
                    return cell;
                }),

                VerticalOptions = LayoutOptions.FillAndExpand,

                SeparatorVisibility = SeparatorVisibility.None,//設定物件分隔線
                BackgroundColor = Color.FromHex("#1e1e1e"),
            };

            Title = "Menu";
            // The top padding equals App.statusbar_height so that the first row starts below the
            // status bar.
            Padding = new Thickness(0,App.statusbar_height,0,0);
            // Uses the same colour as the list background so the padded strip and any space below
            // the rows match.
            BackgroundColor = Color.FromHex("#1e1e1e");
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    listView
                }
            };
        }


    }
}
