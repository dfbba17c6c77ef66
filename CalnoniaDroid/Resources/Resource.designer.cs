#pragma warning disable 1591
// Resource ids of the app, in the form Xamarin.Android's build writes them; kept in step with
// the files under Resources/.

namespace Calnonia.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public partial class Animation
		{
			// aapt resource value: 0x7F040000
			public const int abc_popup_enter = 2130968576;
			// aapt resource value: 0x7F040001
			public const int abc_slide_out_bottom = 2130968577;
			// aapt resource value: 0x7F040002
			public const int animation = 2130968578;
			// aapt resource value: 0x7F040003
			public const int exit_fade = 2130968579;
			// aapt resource value: 0x7F040004
			public const int fadeout = 2130968580;
			// aapt resource value: 0x7F040005
			public const int no_animation = 2130968581;
			// aapt resource value: 0x7F040006
			public const int slidein_top = 2130968582;
			// aapt resource value: 0x7F040007
			public const int slideout_left = 2130968583;

			private Animation()
			{
			}
		}

		public partial class Array
		{
			// aapt resource value: 0x7F080000
			public const int activityarray = 2131230720;
			// aapt resource value: 0x7F080001
			public const int agearray = 2131230721;
			// aapt resource value: 0x7F080002
			public const int Alllanguagearray = 2131230722;
			// aapt resource value: 0x7F080003
			public const int audionotificationsarray = 2131230723;
			// aapt resource value: 0x7F080004
			public const int DrawerItems = 2131230724;
			// aapt resource value: 0x7F080005
			public const int gpsarray = 2131230725;
			// aapt resource value: 0x7F080006
			public const int MapDrawerItems = 2131230726;
			// aapt resource value: 0x7F080007
			public const int mapsarray = 2131230727;
			// aapt resource value: 0x7F080008
			public const int onoffarray = 2131230728;
			// aapt resource value: 0x7F080009
			public const int ownlanguagearray = 2131230729;
			// aapt resource value: 0x7F08000A
			public const int ratingarray = 2131230730;
			// aapt resource value: 0x7F08000B
			public const int unitsarray = 2131230731;

			private Array()
			{
			}
		}

		public partial class Drawable
		{
			// aapt resource value: 0x7F020000
			public const int cloudweather = 2130837504;
			// aapt resource value: 0x7F020001
			public const int drawer_shadow = 2130837505;
			// aapt resource value: 0x7F020002
			public const int drop_highlight = 2130837506;
			// aapt resource value: 0x7F020003
			public const int fogweather = 2130837507;
			// aapt resource value: 0x7F020004
			public const int gears_highlight = 2130837508;
			// aapt resource value: 0x7F020005
			public const int heart_highlight = 2130837509;
			// aapt resource value: 0x7F020006
			public const int home_highlight = 2130837510;
			// aapt resource value: 0x7F020007
			public const int hpnew = 2130837511;
			// aapt resource value: 0x7F020008
			public const int icon = 2130837512;
			// aapt resource value: 0x7F020009
			public const int lightcloudweather = 2130837513;
			// aapt resource value: 0x7F02000A
			public const int lightrainsunweather = 2130837514;
			// aapt resource value: 0x7F02000B
			public const int lightrainthundersunweather = 2130837515;
			// aapt resource value: 0x7F02000C
			public const int lightrainthunderweather = 2130837516;
			// aapt resource value: 0x7F02000D
			public const int lightrainweather = 2130837517;
			// aapt resource value: 0x7F02000E
			public const int location_highlight = 2130837518;
			// aapt resource value: 0x7F02000F
			public const int map_highlight = 2130837519;
			// aapt resource value: 0x7F020010
			public const int nightweather = 2130837520;
			// aapt resource value: 0x7F020011
			public const int partlycloudweather = 2130837521;
			// aapt resource value: 0x7F020012
			public const int pictures_highlight = 2130837522;
			// aapt resource value: 0x7F020013
			public const int rainthunderweather = 2130837523;
			// aapt resource value: 0x7F020014
			public const int rainweather = 2130837524;
			// aapt resource value: 0x7F020015
			public const int refresh_icon = 2130837525;
			// aapt resource value: 0x7F020016
			public const int routelist_file = 2130837526;
			// aapt resource value: 0x7F020017
			public const int search_highlight = 2130837527;
			// aapt resource value: 0x7F020018
			public const int sleetsunthunderweather = 2130837528;
			// aapt resource value: 0x7F020019
			public const int sleetsunweather = 2130837529;
			// aapt resource value: 0x7F02001A
			public const int sleetthunderweather = 2130837530;
			// aapt resource value: 0x7F02001B
			public const int sleetweather = 2130837531;
			// aapt resource value: 0x7F02001C
			public const int snowsunthunderweather = 2130837532;
			// aapt resource value: 0x7F02001D
			public const int snowsunweather = 2130837533;
			// aapt resource value: 0x7F02001E
			public const int snowthunderweather = 2130837534;
			// aapt resource value: 0x7F02001F
			public const int snowweather = 2130837535;
			// aapt resource value: 0x7F020020
			public const int star1 = 2130837536;
			// aapt resource value: 0x7F020021
			public const int star2 = 2130837537;
			// aapt resource value: 0x7F020022
			public const int star3 = 2130837538;
			// aapt resource value: 0x7F020023
			public const int sunny = 2130837539;
			// aapt resource value: 0x7F020024
			public const int warning_highlight = 2130837540;

			private Drawable()
			{
			}
		}

		public partial class Id
		{
			// aapt resource value: 0x7F060000
			public const int btnClose = 2131099648;
			// aapt resource value: 0x7F060001
			public const int btnOverlayImage = 2131099649;
			// aapt resource value: 0x7F060002
			public const int btnRate = 2131099650;
			// aapt resource value: 0x7F060003
			public const int btnReport = 2131099651;
			// aapt resource value: 0x7F060004
			public const int btnSaveSettings = 2131099652;
			// aapt resource value: 0x7F060005
			public const int btnSearch = 2131099653;
			// aapt resource value: 0x7F060006
			public const int chapter_list = 2131099654;
			// aapt resource value: 0x7F060007
			public const int drawer_layout = 2131099655;
			// aapt resource value: 0x7F060008
			public const int drawImage = 2131099656;
			// aapt resource value: 0x7F060009
			public const int drawText = 2131099657;
			// aapt resource value: 0x7F06000A
			public const int featureListView = 2131099658;
			// aapt resource value: 0x7F06000B
			public const int HomepageContent = 2131099659;
			// aapt resource value: 0x7F06000C
			public const int image2 = 2131099660;
			// aapt resource value: 0x7F06000D
			public const int infoContent = 2131099661;
			// aapt resource value: 0x7F06000E
			public const int itemcontent = 2131099662;
			// aapt resource value: 0x7F06000F
			public const int itemname = 2131099663;
			// aapt resource value: 0x7F060010
			public const int itemtext = 2131099664;
			// aapt resource value: 0x7F060011
			public const int ivIcon = 2131099665;
			// aapt resource value: 0x7F060012
			public const int left_drawer = 2131099666;
			// aapt resource value: 0x7F060013
			public const int map = 2131099667;
			// aapt resource value: 0x7F060014
			public const int map_overlay_buttom_outer = 2131099668;
			// aapt resource value: 0x7F060015
			public const int mapmapcontainer = 2131099669;
			// aapt resource value: 0x7F060016
			public const int menu_favourites = 2131099670;
			// aapt resource value: 0x7F060017
			public const int menu_home = 2131099671;
			// aapt resource value: 0x7F060018
			public const int menu_map = 2131099672;
			// aapt resource value: 0x7F060019
			public const int menu_search = 2131099673;
			// aapt resource value: 0x7F06001A
			public const int menu_settings = 2131099674;
			// aapt resource value: 0x7F06001B
			public const int menu_trails = 2131099675;
			// aapt resource value: 0x7F06001C
			public const int rateComments = 2131099676;
			// aapt resource value: 0x7F06001D
			public const int rateDuration = 2131099677;
			// aapt resource value: 0x7F06001E
			public const int rateEmail = 2131099678;
			// aapt resource value: 0x7F06001F
			public const int rateRatingSpinner = 2131099679;
			// aapt resource value: 0x7F060020
			public const int ratingImage = 2131099680;
			// aapt resource value: 0x7F060021
			public const int reportComments = 2131099681;
			// aapt resource value: 0x7F060022
			public const int reportEmail = 2131099682;
			// aapt resource value: 0x7F060023
			public const int reportKeepInformedSpinner = 2131099683;
			// aapt resource value: 0x7F060024
			public const int reportName = 2131099684;
			// aapt resource value: 0x7F060025
			public const int routeContent = 2131099685;
			// aapt resource value: 0x7F060026
			public const int routeImage = 2131099686;
			// aapt resource value: 0x7F060027
			public const int routeListView = 2131099687;
			// aapt resource value: 0x7F060028
			public const int RouteViewHolder = 2131099688;
			// aapt resource value: 0x7F060029
			public const int searchNearbySpinner = 2131099689;
			// aapt resource value: 0x7F06002A
			public const int searchText = 2131099690;
			// aapt resource value: 0x7F06002B
			public const int settingsAgeSpinner = 2131099691;
			// aapt resource value: 0x7F06002C
			public const int settingsAppLanguageSpinner = 2131099692;
			// aapt resource value: 0x7F06002D
			public const int settingsAudioNotificationsSpinner = 2131099693;
			// aapt resource value: 0x7F06002E
			public const int settingsLanguageSpinner = 2131099694;
			// aapt resource value: 0x7F06002F
			public const int settingsMapTypeSpinner = 2131099695;
			// aapt resource value: 0x7F060030
			public const int settingsTrackMeSpinner = 2131099696;
			// aapt resource value: 0x7F060031
			public const int settingsTrackSpinner = 2131099697;
			// aapt resource value: 0x7F060032
			public const int settingsUnitsSpinner = 2131099698;
			// aapt resource value: 0x7F060033
			public const int settingsUseLanguageSpinner = 2131099699;
			// aapt resource value: 0x7F060034
			public const int termsContent = 2131099700;
			// aapt resource value: 0x7F060035
			public const int tvDesc = 2131099701;
			// aapt resource value: 0x7F060036
			public const int tvName = 2131099702;
			// aapt resource value: 0x7F060037
			public const int tvOverlayDesc = 2131099703;
			// aapt resource value: 0x7F060038
			public const int txtEmail = 2131099704;
			// aapt resource value: 0x7F060039
			public const int txtName = 2131099705;
			// aapt resource value: 0x7F06003A
			public const int weathericon = 2131099706;
			// aapt resource value: 0x7F06003B
			public const int btnRegister = 2131099707;

			private Id()
			{
			}
		}

		public partial class Layout
		{
			// aapt resource value: 0x7F030000
			public const int CalnoniaGenericList = 2130903040;
			// aapt resource value: 0x7F030001
			public const int ChapterlistItem = 2130903041;
			// aapt resource value: 0x7F030002
			public const int Draw_Item = 2130903042;
			// aapt resource value: 0x7F030003
			public const int FeatureDetail = 2130903043;
			// aapt resource value: 0x7F030004
			public const int Features = 2130903044;
			// aapt resource value: 0x7F030005
			public const int Homepage = 2130903045;
			// aapt resource value: 0x7F030006
			public const int HomeScreen = 2130903046;
			// aapt resource value: 0x7F030007
			public const int InfoScreen = 2130903047;
			// aapt resource value: 0x7F030008
			public const int ListItem = 2130903048;
			// aapt resource value: 0x7F030009
			public const int mapLeaflet = 2130903049;
			// aapt resource value: 0x7F03000A
			public const int MapOverlay = 2130903050;
			// aapt resource value: 0x7F03000B
			public const int MapScreen = 2130903051;
			// aapt resource value: 0x7F03000C
			public const int MapTrailList = 2130903052;
			// aapt resource value: 0x7F03000D
			public const int RateTrail = 2130903053;
			// aapt resource value: 0x7F03000E
			public const int ReportScreen = 2130903054;
			// aapt resource value: 0x7F03000F
			public const int RoutelistItem = 2130903055;
			// aapt resource value: 0x7F030010
			public const int RouteScreen = 2130903056;
			// aapt resource value: 0x7F030011
			public const int SearchScreen = 2130903057;
			// aapt resource value: 0x7F030012
			public const int Settings = 2130903058;
			// aapt resource value: 0x7F030013
			public const int Terms = 2130903059;
			// aapt resource value: 0x7F030014
			public const int Splash = 2130903060;

			private Layout()
			{
			}
		}

		public partial class Menu
		{
			// aapt resource value: 0x7F0A0000
			public const int HomeMenu = 2131361792;

			private Menu()
			{
			}
		}

		public partial class String
		{
			// aapt resource value: 0x7F070000
			public const int ApplicationName = 2131165184;
			// aapt resource value: 0x7F070001
			public const int buttonlabelcancel = 2131165185;
			// aapt resource value: 0x7F070002
			public const int category_cycling = 2131165186;
			// aapt resource value: 0x7F070003
			public const int category_horseriding = 2131165187;
			// aapt resource value: 0x7F070004
			public const int category_running = 2131165188;
			// aapt resource value: 0x7F070005
			public const int category_walks = 2131165189;
			// aapt resource value: 0x7F070006
			public const int CheckingConnectivity = 2131165190;
			// aapt resource value: 0x7F070007
			public const int Comments = 2131165191;
			// aapt resource value: 0x7F070008
			public const int difficulty_1 = 2131165192;
			// aapt resource value: 0x7F070009
			public const int difficulty_2 = 2131165193;
			// aapt resource value: 0x7F07000A
			public const int difficulty_3 = 2131165194;
			// aapt resource value: 0x7F07000B
			public const int drawer_close = 2131165195;
			// aapt resource value: 0x7F07000C
			public const int drawer_open = 2131165196;
			// aapt resource value: 0x7F07000D
			public const int DurationHours = 2131165197;
			// aapt resource value: 0x7F07000E
			public const int Email = 2131165198;
			// aapt resource value: 0x7F07000F
			public const int facebook_post = 2131165199;
			// aapt resource value: 0x7F070010
			public const int FailedRegister = 2131165200;
			// aapt resource value: 0x7F070011
			public const int GenericWaypointText = 2131165201;
			// aapt resource value: 0x7F070012
			public const int JSDuration = 2131165202;
			// aapt resource value: 0x7F070013
			public const int JSMiles = 2131165203;
			// aapt resource value: 0x7F070014
			public const int JSMins = 2131165204;
			// aapt resource value: 0x7F070015
			public const int KeepInformed = 2131165205;
			// aapt resource value: 0x7F070016
			public const int LegendArrivalPoint = 2131165206;
			// aapt resource value: 0x7F070017
			public const int LegendCurrentPosition = 2131165207;
			// aapt resource value: 0x7F070018
			public const int LegendMapKey = 2131165208;
			// aapt resource value: 0x7F070019
			public const int LegendStartPoint = 2131165209;
			// aapt resource value: 0x7F07001A
			public const int LoadingMessage = 2131165210;
			// aapt resource value: 0x7F07001B
			public const int LoadingSettings = 2131165211;
			// aapt resource value: 0x7F07001C
			public const int LoadingTrails = 2131165212;
			// aapt resource value: 0x7F07001D
			public const int menu_favourites = 2131165213;
			// aapt resource value: 0x7F07001E
			public const int menu_home = 2131165214;
			// aapt resource value: 0x7F07001F
			public const int menu_map = 2131165215;
			// aapt resource value: 0x7F070020
			public const int menu_search = 2131165216;
			// aapt resource value: 0x7F070021
			public const int menu_settings = 2131165217;
			// aapt resource value: 0x7F070022
			public const int menu_trails = 2131165218;
			// aapt resource value: 0x7F070023
			public const int Name = 2131165219;
			// aapt resource value: 0x7F070024
			public const int Nearby = 2131165220;
			// aapt resource value: 0x7F070025
			public const int NeedsRegistration = 2131165221;
			// aapt resource value: 0x7F070026
			public const int No = 2131165222;
			// aapt resource value: 0x7F070027
			public const int NoTrailsFound = 2131165223;
			// aapt resource value: 0x7F070028
			public const int Rate = 2131165224;
			// aapt resource value: 0x7F070029
			public const int RatingSent = 2131165225;
			// aapt resource value: 0x7F07002A
			public const int Registering = 2131165226;
			// aapt resource value: 0x7F07002B
			public const int Report = 2131165227;
			// aapt resource value: 0x7F07002C
			public const int ReportFailed = 2131165228;
			// aapt resource value: 0x7F07002D
			public const int ReportSent = 2131165229;
			// aapt resource value: 0x7F07002E
			public const int RouteAddedToFavourites = 2131165230;
			// aapt resource value: 0x7F07002F
			public const int RouteGrid_Info_Difficulty = 2131165231;
			// aapt resource value: 0x7F070030
			public const int RouteGrid_Info_Duration = 2131165232;
			// aapt resource value: 0x7F070031
			public const int RouteGrid_Info_Size = 2131165233;
			// aapt resource value: 0x7F070032
			public const int RouteHomeScreenOnBackPressedMessage = 2131165234;
			// aapt resource value: 0x7F070033
			public const int RoutePlayAudio = 2131165235;
			// aapt resource value: 0x7F070034
			public const int RouteRemovedFromFavourites = 2131165236;
			// aapt resource value: 0x7F070035
			public const int RouteSlideToStartMessage = 2131165237;
			// aapt resource value: 0x7F070036
			public const int RouteStopAudio = 2131165238;
			// aapt resource value: 0x7F070037
			public const int Save = 2131165239;
			// aapt resource value: 0x7F070038
			public const int Search = 2131165240;
			// aapt resource value: 0x7F070039
			public const int SettingsSaved = 2131165241;
			// aapt resource value: 0x7F07003A
			public const int SettingsSaveIssue = 2131165242;
			// aapt resource value: 0x7F07003B
			public const int spinnerLoadClosestTrail = 2131165243;
			// aapt resource value: 0x7F07003C
			public const int SplashFinish = 2131165244;
			// aapt resource value: 0x7F07003D
			public const int SuccessRegister = 2131165245;
			// aapt resource value: 0x7F07003E
			public const int term_iAgreeBtn = 2131165246;
			// aapt resource value: 0x7F07003F
			public const int TestingConnectivity = 2131165247;
			// aapt resource value: 0x7F070040
			public const int titleTerms = 2131165248;
			// aapt resource value: 0x7F070041
			public const int TrailDownload = 2131165249;
			// aapt resource value: 0x7F070042
			public const int TrailDownloadFailed = 2131165250;
			// aapt resource value: 0x7F070043
			public const int TrailList = 2131165251;
			// aapt resource value: 0x7F070044
			public const int TrailRating = 2131165252;
			// aapt resource value: 0x7F070045
			public const int TrailType = 2131165253;
			// aapt resource value: 0x7F070046
			public const int TrailTypeInward = 2131165254;
			// aapt resource value: 0x7F070047
			public const int TrailTypeOutward = 2131165255;
			// aapt resource value: 0x7F070048
			public const int twitter_post = 2131165256;
			// aapt resource value: 0x7F070049
			public const int WaypointLabel = 2131165257;
			// aapt resource value: 0x7F07004A
			public const int Yes = 2131165258;
			// aapt resource value: 0x7F07004B
			public const int Register = 2131165259;

			private String()
			{
			}
		}

		public partial class Style
		{
			// aapt resource value: 0x7F090000
			public const int Theme_Splash = 2131296256;
			// aapt resource value: 0x7F090001
			public const int ThemeHoloLightDialogNoActionBar = 2131296257;

			private Style()
			{
			}
		}

		public partial class Transition
		{
			// aapt resource value: 0x7F050000
			public const int animation_rightout = 2131034112;

			private Transition()
			{
			}
		}
	}
}
#pragma warning restore 1591
