/*
 * Shows the detail page for one route item inside a WebView. OnCreate reads the item id and type
 * from the intent. populateFeatureDetail loads the item, its quiz question and its audio, stores
 * each as JSON and loads the matching bundled HTML page. When the web client reports the page
 * finished, PageReady hands the stored JSON to the page's populate function once, and the page
 * calls back through the MTApp bridge to play or stop audio. Any failure while populating sends
 * the user to HomeScreen.
 */
using Android.App;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.OS;
using System;
using System.Linq;
using Android.Webkit;
using Android.Content.PM;
using Calnonia.DL;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.Droid.UI.Controls;
using Calnonia.Core;

namespace Calnonia.Droid.UI.Screens
{
	[Activity (Label = "Seldebex.FeatureDetail", ScreenOrientation=ScreenOrientation.Portrait )]
	public class FeatureDetail : CalnoniaViewController
	{
		private CalnoniaWebClient _webClient;
		private JStoCS jsCallback;
		private WebView routeContent;
		private bool pageLoaded;
		private string type = string.Empty;
		private string featureJSON = string.Empty;
		private string questionJSON = string.Empty;
		private string audioJSON = string.Empty;
		private string imagePath = string.Empty;

		public FeatureDetail ()
		{
		}
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.FeatureDetail);
			this.SetupDrawers(bundle, 2);
			_webClient = new CalnoniaWebClient();
			jsCallback = new JStoCS(this);
			this.pageLoaded = false;
			
			// The type strings handled below are feature or mapfeature, chapter or mapchapter,
			// waypoint, and promo or mappromo; any other type leaves the page blank.
			string id = this.Intent.GetStringExtra("id") ?? "0";
			this.type = this.Intent.GetStringExtra("type") ?? "feature";
			this.populateFeatureDetail(id);
		}
		
		void populateFeatureDetail(string fid)
		{
			try
			{
				// With no route selected there is no resource folder to read, so the screen goes
				// home instead.
				if(App.SelectedRoute == null)
				{
					StartActivity(typeof(HomeScreen));
					base.OverridePendingTransition(0, Resource.Animation.slideout_left);
					return;
				}
				
				// A non-numeric id throws here and is handled by the outer catch, which goes to
				// HomeScreen.
				int id = int.Parse(fid);
				QuizQuestion question = null;
				string audio = string.Empty;
				this.imagePath = "file://" + System.IO.Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder) + "/";
				
				//Get Handle to objects
				routeContent = this.FindViewById<WebView>(Resource.Id.routeContent);
				
				//Setup WebView
				routeContent.Settings.JavaScriptEnabled = true;
				routeContent.ClearView();
				// Subscribed before any LoadUrl, so PageReady sees the first finished load.
				_webClient.PageLoaded +=	new CalnoniaWebClient.PageLoadedEventHandler(PageReady);
				routeContent.SetWebChromeClient (new WebChromeClient ());
				routeContent.SetWebViewClient(this._webClient);
				// Page script reaches jsCallback as MTApp, for example
				// MTApp.fireEvent('playFeatureAudio', '12').
				routeContent.AddJavascriptInterface(jsCallback, "MTApp");	
				//Callback to handle our js events
				this.jsCallback.OnEventReceived += new JStoCS.JSEventHandler(jsEventReceived);
				
				if(type == "feature" || type == "mapfeature")
				{
					FeatureProperties feature = FeaturesManager.GetFeature(id);

					if(feature.photo2.Trim().Length>0)
					{			
					
					}

					// Second-language text replaces the primary fields, so the page reads one
					// field whatever the language.
					feature.description = feature.feature_desc_secondlang(App.SecondLanguageCode);
					
					feature.name = feature.feature_name_secondlang(App.SecondLanguageCode);
					
					if(feature.question != null)
					{
						int questionID = int.Parse(feature.question);
						question = QuizQuestionManager.GetQuizQuestion(questionID);
					}
					
					// An audio failure is logged and reported here, so the page still loads
					// without audio.
					try
					{
						Audio audioFeature = AudioManager.GetAudioForFeature(feature.id);
						if(audioFeature != null)
						{
							// The page gets audio as the string "true" when the item has audio,
							// and it is left empty otherwise; the chapter branch does the same.
							audio = "true";
							CalnoniaApp.playAudio(feature.id, "feature", false);
						}
					}
					catch(Exception ex)
					{
						App.Write(ex.Message);
						App.Write(ex.StackTrace);
						Xamarin.Insights.Report(ex);
					}
					
					this.featureJSON = JSONSource.ToJSON(feature);
					this.questionJSON = JSONSource.ToJSON(question);
					this.audioJSON = JSONSource.ToJSON(audio);
					routeContent.LoadUrl("file:///android_asset/www/FeatureDetail.html");
				}
				
				if(type == "chapter" || type == "mapchapter")
				{
					Chapter chapter = ChapterManager.GetChapter(id);
					
					chapter.content = chapter.content_secondlang(App.SecondLanguageCode);
					chapter.name = chapter.name_secondlang(App.SecondLanguageCode);
					
					if(chapter.question != null)
					{
						int questionID = int.Parse(chapter.question);
						question = QuizQuestionManager.GetQuizQuestion(questionID);
					}
					
					// Unlike the feature branch, a failure here reaches the outer catch and sends
					// the user home.
					Audio chapterAudio = AudioManager.GetAudioForChapter(chapter.id);
					if(chapterAudio != null)
					{
						audio = "true";
						CalnoniaApp.playAudio(chapter.id, "chapter", false);
					}
					
					this.featureJSON = JSONSource.ToJSON(chapter);
					this.questionJSON = JSONSource.ToJSON(question);
					this.audioJSON = JSONSource.ToJSON(audio);
					routeContent.LoadUrl("file:///android_asset/www/ChapterDetail.html");
				}
				
				if(type == "waypoint")
				{
					// Searches the selected route's waypoints by id; with no match currentWaypoint
					// is null and nothing is loaded.
					WPFeature currentWaypoint = App.SelectedRoute.Waypoints.features.Where(
						delegate(WPFeature feature)
							{
								return feature.id == id;
							}
						).FirstOrDefault();
					
					Chapter wpChapter = null;
					
					if(currentWaypoint != null)				
					{
						// Unless two waypoint images are configured, inward_photo is blanked
						// before serialising.
						if(ClientConstants.NoOfWaypointImages == 2)
						{
						
						}
						else
						{
							currentWaypoint.properties.inward_photo = string.Empty;
						}
						
						//Set Detail
						currentWaypoint.properties.content = currentWaypoint.properties.content_secondlang(App.SecondLanguageCode);
						currentWaypoint.properties.title = currentWaypoint.properties.title_secondlang(App.SecondLanguageCode);
						
						if(App.SelectedRoute.has_chapters)
						{
							//Get Quiz Question
							wpChapter = ChapterManager.GetChapter(currentWaypoint.properties.chapter_id);
							
							// A blank waypoint text falls back to the chapter's content field as
							// stored.
							if(currentWaypoint.properties.content.Trim() == string.Empty && wpChapter != null)
							{
								currentWaypoint.properties.content = wpChapter.content;
							}
							
							if(wpChapter != null && wpChapter.question != null)
							{
								int questionID = int.Parse(wpChapter.question);
								question = QuizQuestionManager.GetQuizQuestion(questionID);
							}
							
							//Get Audio
							try
							{
								// For waypoints, audio holds the path of a copy of the chapter's
								// file, or is empty if the copy fails. A null wpChapter or audio
								// record throws inside this try and also leaves audio empty.
								Audio chapterAudio = AudioManager.GetAudioForChapter(wpChapter.id);
								if(chapterAudio.filename != null)
								{
									audio = moveAudioFile(System.IO.Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder, "audio/" + chapterAudio.filename));
								}
							}
							catch(Exception ex)
							{
								Xamarin.Insights.Report(ex);
								App.Write(ex.Message);
							}
						}
						
						//Handle empty titles in waypoint json
						if(currentWaypoint.properties.title == string.Empty)
						{
							// Only an exact empty string gets this default; a null title stays
							// null.
							currentWaypoint.properties.title = "Waypoint";
						}
						
						this.featureJSON = JSONSource.ToJSON(currentWaypoint);
						this.questionJSON = JSONSource.ToJSON(question);
						this.audioJSON = JSONSource.ToJSON(audio);
						routeContent.LoadUrl("file:///android_asset/www/WaypointDetail.html");
					}
					
				}
				
				if(type == "promo" || type == "mappromo")
				{
					PromoProperties p= PromoManager.GetPromo(id);
					this.featureJSON = JSONSource.ToJSON(p);
					// Promos carry no question, and audio stays empty.
					this.questionJSON = JSONSource.ToJSON(null);
					this.audioJSON = JSONSource.ToJSON(audio);
					routeContent.LoadUrl("file:///android_asset/www/PromoDetail.html");
				}
			}
			catch(Exception ex)
			{
				// Errors in any branch end here: they are reported and logged, and the user is
				// sent to HomeScreen.
				Xamarin.Insights.Report(ex);
				App.Write("A Problem occured populating feature detail page" + ex.Message);
				StartActivity(typeof(HomeScreen));
				base.OverridePendingTransition(0, Resource.Animation.slideout_left);
			}
		}

		/// <summary>
		/// Copies the file at path into the app's private storage as audio.mp3, in 1024-byte
		/// chunks, and returns the full path of the copy. A missing source or any exception gives
		/// an empty string.
		/// </summary>
		string moveAudioFile(string path)
		{
			//copy audio file to Data Folder, and play from there
			string newPath = string.Empty;
			try
			{
				if (System.IO.File.Exists(path))
				{
					var file_from = System.IO.File.OpenRead(path);
					// One fixed name, so each call overwrites the previous copy.
					var file_to = OpenFileOutput("audio.mp3", FileCreationMode.Private);
					byte[] bytes = new byte[1024];
					int length = bytes.Length;
					int num;
					// Read returns 0 at end of file, which ends the loop; each write uses num, so
					// a short last chunk isn't padded.
					while ((num = file_from.Read(bytes, 0, length)) > 0)
					{
						file_to.Write(bytes, 0, num);
					}
					file_to.Flush();
					file_to.Close();
					file_from.Close();
					newPath = GetFileStreamPath("audio.mp3").ToString();
				}
			}
			catch
			{
				newPath = string.Empty; 
			}
			return newPath;
		}
		
		void PageReady()
		{
			// OnPageFinished can fire more than once for this WebView; the flag limits populate to
			// the first time.
			if(!pageLoaded)
			{
				// The arguments in order are the item JSON, the question JSON, the audio JSON, the
				// image base URL in single quotes, and the language strings as JSON.
				routeContent.LoadUrl("javascript:populate(" + this.featureJSON + "," + this.questionJSON + "," + this.audioJSON + ",'" + imagePath + "'," + LanguageStrings.jsonOut() + ");");
				pageLoaded = true;
			}
		}
		
		void jsEventReceived(object sender, JSEventReceivedArgs e)
		{
			// Names come from the page script and any unknown name is ignored; Id must parse as an
			// integer or Convert throws.
			switch(e.EventName)
			{
				case "playFeatureAudio":
					CalnoniaApp.playAudio(Convert.ToInt32(e.Id), "feature", true);
					break;	
				case "stopFeatureAudio":
					CalnoniaApp.stopAudio();
					break;
				case "playChapterAudio":
					CalnoniaApp.playAudio(Convert.ToInt32(e.Id), "chapter", true);
					break;
				case "stopChapterAudio":
					CalnoniaApp.stopAudio();
					break;
			}
		}
	}
}
