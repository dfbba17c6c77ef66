/*
 * A custom View with no behaviour of its own: each of the three constructors, matching those
 * Android uses for code and layout inflation, calls the empty Initialize.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Calnonia.Droid
{
	public class TableCell : View
	{
		public TableCell(Context context) : base(context)
		{
			Initialize();
		}

		public TableCell(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();

		}

		public TableCell(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		private void Initialize()
		{
		}
	}
}
