/*
 * A LinearLayout whose horizontal position can be read and set as a fraction of the display width.
 * It does this through Java-visible getXFraction and setXFraction, so an animator that addresses
 * an "xFraction" property by name can slide it by whole screen widths.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;

namespace Calnonia.Droid.UI.Controls {
	
	public class SlidingLinearLayout : LinearLayout {
		
		private Display _display;
		private Point _size = new Point();

		public SlidingLinearLayout(Context context) : base(context) {
			_display = Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay;
			_size = new Point();
		}

		public SlidingLinearLayout(Context context, IAttributeSet attrs)
			: base(context, attrs) {
			_display = Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay;
			_size = new Point();
		}

		public SlidingLinearLayout(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle) {
			_display = Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay;
			_size = new Point();
		}

		[Export("getXFraction")]
		public float getXFraction() {
			
			_display.GetSize(_size);
			var width = _size.X;			
			// Width is read on every call, so X 540 on a 1080-wide display gives 0.5; a zero width
			// returns 0 instead of dividing.
			return width == 0 ? 0 : GetX() / width;
		}
		
		[Export("setXFraction")]
		public void setXFraction(float xFraction) {
			
			_display.GetSize(_size);
			var width = _size.X;
			// A value of -1 on a 1080-wide display sets X to -1080, off the left edge; a zero
			// width puts the view at 0.
			SetX(width > 0 ? (xFraction * width) : (0));
		}
	}
}
