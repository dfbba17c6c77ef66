/*
 * Shared base for screens that adds a static lookup of string resources by key name through
 * CalnoniaApp.AppContext; its lifecycle overrides only call the base.
 */
using Android.App;
using Android.OS;
using Android.Content;


namespace Calnonia.Droid.UI.Screens
{	
	[Activity(Label = "CalnoniaScreenBase")]
    public class BaseScreen : CalnoniaViewController
    {
		/// <summary>
		/// For an unknown key, GetIdentifier returns 0 and GetString(0) throws, so the result is an
		/// empty string. The same holds when AppContext is null.
		/// </summary>
		public static string GetTranslation(string key) { 
			try { 
				string tempPackage = CalnoniaApp.AppContext.PackageName; 
				int trResID = CalnoniaApp.AppContext.Resources.GetIdentifier(key, "string", tempPackage); 
				return  CalnoniaApp.AppContext.Resources.GetString(trResID); 
				
			} 
			catch {
				return string.Empty;
			}
		} 
		
		
		#region Lifecycle
		
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        
        #endregion
  
       
    }
}
