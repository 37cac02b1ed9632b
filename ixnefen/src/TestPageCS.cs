/*
 * Builds a Xamarin.Forms page in code: the constructor sets the title and shows a stack layout
 * holding one centered label.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace ixnefen
{
	/// <summary>
	/// 測試頁面，這是用 c sharp 寫的
	/// </summary>
	public class TestPageCS : ContentPage
	{
		public TestPageCS()
		{
			base.Title = "test page";

			StackLayout sLayout = new StackLayout();

			IList<View> children = sLayout.Children;

			Label helloLabel = new Label { Text = "Hello ContentPage" };
			helloLabel.HorizontalOptions = LayoutOptions.Center;
			helloLabel.VerticalOptions = LayoutOptions.CenterAndExpand;

			children.Add(helloLabel);

			// Content is set last, once the stack already holds its label.
			Content = sLayout; // 顯示此頁內容。
		}
	}
}
