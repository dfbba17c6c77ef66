/*
 * Supplies the rows of a route list. Each row is built from one Routes item and shows its name, a
 * summary of category, distance, duration, difficulty and download size, a scaled route picture, a
 * download-state icon, a star rating and a weather icon. The list reads items through the indexer
 * and Count, and calls GetView for each visible row, passing in a recycled row when it has one.
 * Any exception while filling a row is logged through App.Write, and the row held in the view
 * field is still returned.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Calnonia.BL;
using System;
using Xamarin;
using Calnonia.Droid.UI.Screens;

namespace Calnonia.Droid.Adapters
{
    public class RouteListAdapter : BaseAdapter<Routes>
    {
        /// <summary>
        /// Supplies the LayoutInflater used when no recycled row is passed in.
        /// </summary>
        protected Activity context;
        protected IList<Routes> routes = new List<Routes>();
        /// <summary>
        /// Holds the row built by the latest GetView call; it is shared by all calls and is what
        /// GetView returns.
        /// </summary>
        protected View view = null;

        public RouteListAdapter(Activity context, IList<Routes> routes)
            : base()
        {
            this.context = context;
            this.routes = routes;
        }

        public override Routes this[int position]
        {
            get { return routes[position]; }
        }

        /// <summary>
        /// The position doubles as the id, so an id names a slot in the list rather than a
        /// particular route.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return routes.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try{

            var item = routes[position];

            // A recycled row is reused as it is; otherwise RoutelistItem is inflated, with the
            // parent only supplying layout parameters. Either way the result is cast to
            // RelativeLayout, and a row of any other type yields null, so the lookups below throw
            // into the outer catch.
            view = (convertView ?? this.context.LayoutInflater.Inflate(Resource.Layout.RoutelistItem, parent, false)) as RelativeLayout;
            TextView heading = view.FindViewById<TextView>(Resource.Id.itemtext);
            TextView name = view.FindViewById<TextView>(Resource.Id.itemname);
            ImageView weathericon = view.FindViewById<ImageView>(Resource.Id.weathericon);
            ImageView image2 = view.FindViewById<ImageView>(Resource.Id.image2);
            ImageView routeImage = view.FindViewById<ImageView>(Resource.Id.routeImage);
            ImageView ratingImage = view.FindViewById<ImageView>(Resource.Id.ratingImage);

            //determine whether to use AM or PM weather
            string weather = string.Empty;
            int hour = DateTime.Now.Hour;

            // From 12:00 onward the afternoon forecast is used, and hours 0 to 11 use the morning
            // one; the value is trimmed so it can match the switch labels below exactly.
            if(hour > 11)
            {
                 weather = item.weatherpm.Trim();
            }
            else
            {
                 weather = item.weatheram.Trim();
            }

                name.SetText(item.name, TextView.BufferType.Normal);

            try
            {

                // Builds three lines from localized labels: translated category, distance and
                // duration; then translated difficulty; then size. For length 5000 the figures are
                // "5" km and 5 / 1.6 = 3.125, shown as "3.13"; "#.##" drops a leading zero, so 500
                // gives ".5". A duration of 1.5 is shown as 90. A filesize of 1572864 is 1.5 after
                // two divisions by 1024 and shows as "1.5".
                string description = string.Format(
                        "{0}\n{1}km \\ {2}m \\ {3} " + Application.Context.Resources.GetString(Resource.String.RouteGrid_Info_Duration) + "\n"
                        + Application.Context.Resources.GetString(Resource.String.RouteGrid_Info_Difficulty) + ":{4}\n"
                        + Application.Context.Resources.GetString(Resource.String.RouteGrid_Info_Size) + ": {5}MB",
                    BaseScreen.GetTranslation("category_" + item.category),
                    (item.length/1000d).ToString("#.##"),
                    (item.length/1000d/1.6).ToString("#.##"),
                    (item.duration*60f),
                    BaseScreen.GetTranslation("difficulty_" + item.difficulty.ToString()),
                    (item.filesize/1024f/1024f).ToString("0.##"));

                // Any failure while building the summary is swallowed, leaving the heading with
                // whatever text the row already had.
                heading.SetText(description, TextView.BufferType.Normal);
            }catch{}

            Bitmap routeBitmap;
            routeBitmap = BitmapFactory.DecodeFile(item.ImagePath(false, false));
            // The route image is scaled to 250x250; one that cannot be decoded leaves the row
            // without an image.
            if (routeBitmap != null)
            {
                routeBitmap = Bitmap.CreateScaledBitmap(routeBitmap, 250, 250, true);
            }

            routeImage.SetImageBitmap(routeBitmap);

            // The file icon is set first and replaced by the refresh icon only for routes not yet
            // downloaded, so a recycled row never keeps the icon of another route.
            image2.SetImageResource(Resource.Drawable.routelist_file);

            if (!item.downloaded)
            {
                image2.SetImageResource(Resource.Drawable.refresh_icon);
            }

            //set the rating
            switch (item.user_rating)
            {
                // Ratings 1 to 3 map to star images; any other value, including 0, shows the
                // refresh icon.
                case 1:
                    ratingImage.SetImageResource(Resource.Drawable.star1);
                    break;
                case 2:
                    ratingImage.SetImageResource(Resource.Drawable.star2);
                    break;
                case 3:
                    ratingImage.SetImageResource(Resource.Drawable.star3);
                    break;
                default:
                    ratingImage.SetImageResource(Resource.Drawable.refresh_icon);
                    break;
            }

            // LIGHTRAINSUN and DRIZZLESUN share one icon. An empty, unknown or differently cased
            // code falls through to the night icon.
            switch (weather)
            {
                case "SUN":
                    weathericon.SetImageResource(Resource.Drawable.sunny);
                    break;
                case "LIGHTCLOUD":
                    weathericon.SetImageResource(Resource.Drawable.lightcloudweather);
                    break;
                case "PARTLYCLOUD":
                    weathericon.SetImageResource(Resource.Drawable.partlycloudweather);
                    break;
                case "CLOUD":
                    weathericon.SetImageResource(Resource.Drawable.cloudweather);
                    break;
                case "LIGHTRAINSUN":
                    weathericon.SetImageResource(Resource.Drawable.lightrainsunweather);
                    break;
                case "DRIZZLESUN":
                    weathericon.SetImageResource(Resource.Drawable.lightrainsunweather);
                    break;
                case "LIGHTRAINTHUNDERSUN":
                    weathericon.SetImageResource(Resource.Drawable.lightrainthundersunweather);
                    break;
                case "SLEETSUN":
                    weathericon.SetImageResource(Resource.Drawable.sleetsunweather);
                    break;
                case "SNOWSUN":
                    weathericon.SetImageResource(Resource.Drawable.snowsunweather);
                    break;
                case "LIGHTRAIN":
                    weathericon.SetImageResource(Resource.Drawable.lightrainweather);
                    break;
                case "RAIN":
                    weathericon.SetImageResource(Resource.Drawable.rainweather);
                    break;
                case "RAINTHUNDER":
                    weathericon.SetImageResource(Resource.Drawable.rainthunderweather);
                    break;
                case "SLEET":
                    weathericon.SetImageResource(Resource.Drawable.sleetweather);
                    break;
                case "SNOW":
                    weathericon.SetImageResource(Resource.Drawable.snowweather);
                    break;
                case "SNOWTHUNDER":
                    weathericon.SetImageResource(Resource.Drawable.snowthunderweather);
                    break;
                case "FOG":
                    weathericon.SetImageResource(Resource.Drawable.fogweather);
                    break;
                case "SLEETSUNTHUNDER":
                    weathericon.SetImageResource(Resource.Drawable.sleetsunthunderweather);
                    break;
                case "SNOWSUNTHUNDER":
                    weathericon.SetImageResource(Resource.Drawable.snowsunthunderweather);
                    break;
                case "LIGHTRAINTHUNDER":
                    weathericon.SetImageResource(Resource.Drawable.lightrainthunderweather);
                    break;
                case "SLEETTHUNDER":
                    weathericon.SetImageResource(Resource.Drawable.sleetthunderweather);
                    break;
                default:
                    weathericon.SetImageResource(Resource.Drawable.nightweather);
                    break;
            }

            // Releases the managed wrappers of the widgets; the widgets themselves stay inside the
            // row that is returned.
            ratingImage.Dispose();
            routeImage.Dispose();
            weathericon.Dispose();
            heading.Dispose();
            name.Dispose();
            image2.Dispose();
            }
            catch(Exception exc){
                App.Write(exc.Message);
            }

            return view;
        }
    }
}
