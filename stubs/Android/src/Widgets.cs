// Stands in for Mono.Android's Android.Widget and the support library's DrawerLayout and
// ActionBarDrawerToggle (Android.Support.V4): widgets keep their state, lists and spinners take
// their rows from their adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TextView : View
	{
		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public enum BufferType { Normal }

		internal string Hint;
		string text = "";
		public string Text { get { return text; } set { text = value ?? ""; } }
		public void SetText(string text, BufferType type) { Text = text; }
		/// <summary>
		/// The color is ignored in this stub, unlike Android, where SetTextColor changes the color
		/// the text is drawn in.
		/// </summary>
		public void SetTextColor(Color color) { }

		internal override string Describe() { return "\"" + Text + "\"" + (Text == "" && Hint != null ? " hint=\"" + Hint + "\"" : ""); }
	}

	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class Button : TextView
	{
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageView : View
	{
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal string Image;

		public void SetImageResource(int resId) { Image = ResourceTable.Name(resId) ?? "#" + resId; }
		public void SetImageBitmap(Bitmap bm) { Image = bm == null ? null : bm.ToString(); }

		internal override string Describe() { return Image == null ? "" : "img:" + Image; }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISpinnerAdapter : IAdapter { }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) { return this[position] as Java.Lang.Object; }
	}

	public class ArrayAdapter : BaseAdapter
	{
		readonly Context context;
		readonly int layout;
		readonly IList<string> items;

		ArrayAdapter(Context context, int textViewResourceId, IList<string> objects)
		{
			this.context = context;
			layout = textViewResourceId;
			items = objects;
		}

		public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
		{
			return new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId));
		}

		/// <summary>
		/// Ignored in this stub, unlike Android, which uses this layout for the spinner's drop-down
		/// rows.
		/// </summary>
		public void SetDropDownViewResource(int resource) { }

		public override int Count { get { return items.Count; } }
		public override Java.Lang.Object GetItem(int position) { return new Java.Lang.String(items[position]); }
		public override long GetItemId(int position) { return position; }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var v = convertView ?? ResourceTable.Inflate(context, layout, parent, false);
			var tv = v as TextView ?? v.FindViewById<TextView>(Android.Resource.Id.Text1);
			tv.Text = items[position];
			return v;
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal abstract IAdapter RawAdapter { get; }

		/// <summary>The rows as the adapter builds them.</summary>
		internal List<View> Rows()
		{
			var rows = new List<View>();
			var a = RawAdapter;
			if (a != null)
				for (int i = 0; i < a.Count; i++) rows.Add(a.GetView(i, null, this));
			return rows;
		}

		public class ItemClickEventArgs : EventArgs
		{
			internal ItemClickEventArgs(int position) { Position = position; }
			public int Position { get; }
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public virtual T Adapter { get; set; }
		internal override IAdapter RawAdapter { get { return Adapter; } }
	}

	public class ListView : AdapterView<IListAdapter>
	{
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>The device's `item ID POS`: a tap on a row.</summary>
		internal bool PerformItemClick(int position)
		{
			if (Adapter == null || position < 0 || position >= Adapter.Count) return false;
			Adapter.GetView(position, null, this);
			ItemClick?.Invoke(this, new ItemClickEventArgs(position));
			return true;
		}
	}

	public class Spinner : AdapterView<ISpinnerAdapter>
	{
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int SelectedItemPosition { get; private set; }

		public override ISpinnerAdapter Adapter
		{
			get { return base.Adapter; }
			set { base.Adapter = value; SelectedItemPosition = value != null && value.Count > 0 ? 0 : -1; }
		}

		public void SetSelection(int position)
		{
			if (Adapter == null || position < 0 || position >= Adapter.Count) return;
			SelectedItemPosition = position;
		}
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		readonly HashSet<View> open = new HashSet<View>();
		IDrawerListener listener;

		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public interface IDrawerListener
		{
			void OnDrawerClosed(View drawerView);
			void OnDrawerOpened(View drawerView);
		}

		/// <summary>The child laid out at a side (layout_gravity start or left).</summary>
		internal View Drawer { get { return Children.FirstOrDefault(c => c.Gravity == "start" || c.Gravity == "left"); } }

		/// <summary>
		/// Does nothing in this stub, unlike the support library, which draws the given shadow
		/// drawable beside an open drawer.
		/// </summary>
		public void SetDrawerShadow(int shadowDrawable, int gravity) { }
		public void SetDrawerListener(IDrawerListener listener) { this.listener = listener; }
		public bool IsDrawerOpen(View drawer) { return open.Contains(drawer); }

		public void OpenDrawer(View drawerView)
		{
			// Opens at once and calls the listener straight away, unlike the support library,
			// which animates the drawer and calls OnDrawerOpened only when it is fully open.
			if (open.Add(drawerView)) listener?.OnDrawerOpened(drawerView);
		}

		public void CloseDrawer(View drawerView)
		{
			if (open.Remove(drawerView)) listener?.OnDrawerClosed(drawerView);
		}
	}
}

namespace Android.Support.V4.App
{
	using Android.Support.V4.Widget;

	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		readonly DrawerLayout drawer;

		/// <summary>
		/// The activity and the three resource ids are ignored in this stub; the support library
		/// uses them for the home indicator icon and its accessibility descriptions.
		/// </summary>
		public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			drawer = drawerLayout;
		}

		public virtual void OnDrawerOpened(View drawerView) { }
		public virtual void OnDrawerClosed(View drawerView) { }
		/// <summary>
		/// Empty in this stub, unlike the support library, which updates the home indicator to
		/// match the drawer's state.
		/// </summary>
		public void SyncState() { }
		public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

		/// <summary>The action bar's home button opens or closes the drawer.</summary>
		public bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item == null || item.ItemId != Android.Resource.Id.Home) return false;
			var d = drawer.Drawer;
			if (drawer.IsDrawerOpen(d)) drawer.CloseDrawer(d); else drawer.OpenDrawer(d);
			return true;
		}
	}
}
