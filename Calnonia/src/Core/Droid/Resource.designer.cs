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
		
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f030000
			public static int Loc_Mrkr_Amenities = 0x7f030000;
			
			// aapt resource value: 0x7f030001
			public static int Loc_Mrkr_Arch = 0x7f030001;
			
			// aapt resource value: 0x7f030002
			public static int Loc_Mrkr_Bar = 0x7f030002;
			
			// aapt resource value: 0x7f030003
			public static int Loc_Mrkr_Bistro = 0x7f030003;
			
			// aapt resource value: 0x7f030004
			public static int Loc_Mrkr_Building = 0x7f030004;
			
			// aapt resource value: 0x7f030005
			public static int Loc_Mrkr_Bus_Stop = 0x7f030005;
			
			// aapt resource value: 0x7f030006
			public static int Loc_Mrkr_Cairn = 0x7f030006;
			
			// aapt resource value: 0x7f030007
			public static int Loc_Mrkr_Cliff = 0x7f030007;
			
			// aapt resource value: 0x7f030008
			public static int Loc_Mrkr_Cross = 0x7f030008;
			
			// aapt resource value: 0x7f030009
			public static int Loc_Mrkr_Equestrian_Track = 0x7f030009;
			
			// aapt resource value: 0x7f03000a
			public static int Loc_Mrkr_Fishing = 0x7f03000a;
			
			// aapt resource value: 0x7f03000b
			public static int Loc_Mrkr_Lake = 0x7f03000b;
			
			// aapt resource value: 0x7f03000c
			public static int Loc_Mrkr_Lighthouse = 0x7f03000c;
			
			// aapt resource value: 0x7f03000d
			public static int Loc_Mrkr_Menhir = 0x7f03000d;
			
			// aapt resource value: 0x7f03000e
			public static int Loc_Mrkr_Monument = 0x7f03000e;
			
			// aapt resource value: 0x7f03000f
			public static int Loc_Mrkr_Museum_Building = 0x7f03000f;
			
			// aapt resource value: 0x7f030010
			public static int Loc_Mrkr_Pin = 0x7f030010;
			
			// aapt resource value: 0x7f030011
			public static int Loc_Mrkr_Rail_Station = 0x7f030011;
			
			// aapt resource value: 0x7f030012
			public static int Loc_Mrkr_Shipwreck = 0x7f030012;
			
			// aapt resource value: 0x7f030013
			public static int Loc_Mrkr_Site = 0x7f030013;
			
			// aapt resource value: 0x7f030014
			public static int Loc_Mrkr_Summit = 0x7f030014;
			
			// aapt resource value: 0x7f030015
			public static int Loc_Mrkr_Tree = 0x7f030015;
			
			// aapt resource value: 0x7f030016
			public static int Loc_Mrkr_Waymarker = 0x7f030016;
			
			// aapt resource value: 0x7f030017
			public static int Loc_Mrkr_Wind_Farm = 0x7f030017;
			
			// aapt resource value: 0x7f030018
			public static int Route_Badge_Historic = 0x7f030018;
			
			// aapt resource value: 0x7f030019
			public static int Route_Badge_Musical = 0x7f030019;
			
			// aapt resource value: 0x7f03001a
			public static int Route_Badge_Route = 0x7f03001a;
			
			// aapt resource value: 0x7f03001b
			public static int Route_Badge_Urban = 0x7f03001b;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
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
