#pragma warning disable 1591

namespace Calnonia.Core.Droid {
	
	
	/// <summary>Automatically generated from manifest information. Changes to this file may cause incorrect behavior and will be lost if the code is regenerated.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		
		public partial class String {
			// aapt resource value: 0x7f020000
			public static int library_name;
			
			static String() {
				library_name=0x7f020000;
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
