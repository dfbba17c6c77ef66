using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Calnonia.BL;
using System.Text.RegularExpressions;
using System.IO;
using Xamarin;

namespace Calnonia.Droid.Adapters
{
    /// <summary>
    /// Chapter list screen ListView Adapter
    /// </summary>
    public class ChapterListAdapter : BaseAdapter<Calnonia.BL.Chapter>
    {
        /// <summary>
        /// Activity attribute
        /// </summary>
        protected Activity context;

        /// <summary>
        /// List of chapters
        /// </summary>
        protected IList<Calnonia.BL.Chapter> chapters = new List<Calnonia.BL.Chapter>();

        public ChapterListAdapter(
            Android.App.Activity context,
            IList<Calnonia.BL.Chapter> chapters)
            : base()
        {

            this.context = context;
            this.chapters = chapters;
        }

        public override Chapter this[int position]
        {
            get { return chapters[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return chapters.Count; }
        }

        /// <summary>
        /// Method to populate the views
        /// </summary>
        /// <param name="position"></param>
        /// <param name="convertView"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            //get the record from the db to populate
            var item = chapters[position];

            //layout for view
            View view = convertView ?? this.context.LayoutInflater.Inflate(Resource.Layout.ChapterlistItem, parent, false);
            // Assumes the row layout's root is a LinearLayout; any other root makes layout null
            // and the lookups below throw.
            LinearLayout layout = view as LinearLayout;

            //widgets to be populated
            TextView header = layout.FindViewById<TextView>(Resource.Id.itemname);
            ImageView chapterImage = layout.FindViewById<ImageView>(Resource.Id.routeImage);
            TextView content = layout.FindViewById<TextView>(Resource.Id.itemcontent); 

            //heading
            header.SetText(item.name_secondlang(App.SecondLanguageCode), TextView.BufferType.Normal);

            //description
            string description = item.content_secondlang(App.SecondLanguageCode);

            //remove html tags from description string
            description = Regex.Replace(description, "<.*?>", " ");

            //shorten description
            if (description.Length > 100)
            {
                description = description.Substring(0, 100) + "...";
            }

            //chapter content
            content.SetText(description, TextView.BufferType.Normal);

             //setup the features image via the asset folder on local drive
            try
            {
                // The same asset image is opened, decoded and scaled to 100x100 for every row.
                Stream featureImage = context.Assets.Open("www/images/chapter.png");
                Bitmap featurebmImg;
                featurebmImg = BitmapFactory.DecodeStream(featureImage);
                featureImage.Close();
                featurebmImg = Bitmap.CreateScaledBitmap(featurebmImg, 100, 100, true);
               
                chapterImage.SetImageBitmap(featurebmImg);
            }
            catch (System.Exception exc)
            {
                // A failed image load only leaves the image empty; the row is still returned.
                App.Write("Cannot Load bitmap"+exc.Message);
            }            

            content.Dispose();
            chapterImage.Dispose();
            header.Dispose();           

            return layout;
        }
    }
}
