#pragma warning disable 1591

namespace ixnefen.Droid {
	
	
	/// <summary>
	/// Class containing all of the compiled resource entries for the application.
	/// </summary>
	public partial class Resource {

		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
