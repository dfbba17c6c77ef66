/*
 * Lists the features of the selected route and opens a detail screen for the one tapped. OnCreate
 * loads the features of App.SelectedRoute into FeatureList, binds them through FeatureListAdapter,
 * and hooks ItemClick to FeatureSelected, which reads the tapped item back from that same adapter.
 * If setup throws, the error is reported and logged and HomeScreen is started instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Android.Content.PM;
using Calnonia.Droid.Adapters;
using Android.Locations;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Graphics;
using Xamarin;
using Calnonia.Core;

namespace Calnonia.Droid.UI.Screens
{
    [Activity(Label = "Calnonia.FeaturesScreen", ScreenOrientation= ScreenOrientation.Portrait)]
    public class FeaturesScreen : CalnoniaViewController
    {

        private ListView                featureListView;
        private FeatureListAdapter       featuresAdapter;
        public IList<FeatureProperties> FeatureList;

        public FeaturesScreen()
            : base()
        {
        }

        /// <summary>
        /// On create
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            try
            {
                Settings settings = SettingsManager.GetSettings();
                App.Write(settings.LastRefresh.ToString());

                SetContentView(Resource.Layout.Features);

                //setup the navigation drawers
                SetupDrawers(bundle, (int)ClientConstants.ActionBarNavigationMode.ViewFeatures);
                featureListView = FindViewById<ListView>(Resource.Id.featureListView);

                if (featureListView != null)
                {
                    featureListView.ItemClick += this.FeatureSelected;
                }

                // With no features the adapter is never created, so the list stays empty and no
                // click can reach FeatureSelected.
                FeatureList = FeaturesManager.GetFeatures(App.SelectedRoute.id).ToList();

                if (FeatureList.Count > 0)
                {
                    PopulateData();
                }

            }
            catch (System.Exception ex)
            {
                Insights.Report(ex);
                App.Write("A Problem Occured with features" + ex.Message);
                // The failure path goes to HomeScreen with the same exit animation used when
                // opening a detail.
                StartActivity(typeof(HomeScreen));
                this.OverridePendingTransition(0, Resource.Transition.animation_rightout);

            }
        }

        /// <summary>
        /// Populate data
        /// </summary>
        private void PopulateData()
        {
            featuresAdapter = new FeatureListAdapter(this, FeatureList);
            featureListView.Adapter = featuresAdapter;
        }

        /// <summary>
        /// Features selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FeatureSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            FeatureProperties selectedItem = featuresAdapter[e.Position];

            Intent myIntent = new Intent(this, typeof(FeatureDetail));
            // ClearTop closes any activities above an existing FeatureDetail instead of stacking a
            // new one on top of them.
            myIntent.AddFlags(ActivityFlags.ClearTop);
            // The id is passed as a string, paired with the type "feature".
            myIntent.PutExtra("id", selectedItem.id.ToString());
            myIntent.PutExtra("type", "feature");
            this.StartActivity(myIntent);
            // Zero means no enter animation; only the exit animation is played.
            this.OverridePendingTransition(0, Resource.Transition.animation_rightout);
        }

        /// <summary>
        /// Block the back button
        /// </summary>
        public override void OnBackPressed()
        {   
        }
    }
}
