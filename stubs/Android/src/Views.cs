// Stands in for Mono.Android's Android.Views and Android.Util: the view tree the host inflates
// layouts into, options menus, the window manager's display and display metrics.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	[Flags]
	public enum GravityFlags { Start = 8388611 }

	public enum WindowFeatures { NoTitle = 1 }

	public class View : Java.Lang.Object
	{
		internal ViewGroup ParentGroup;
		internal string Gravity;
		float x;

		public View(Context context) { Context = context; }
		public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }
		public View(Context context, Android.Util.IAttributeSet attrs, int defStyle) : this(context) { }

		public Context Context { get; }
		public int Id { get; set; } = -1;
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public int Top { get; set; }
		public int Left { get; set; }
		public float GetX() { return x; }
		public void SetX(float value) { x = value; }

		public event EventHandler Click;

		internal bool PerformClick()
		{
			if (Click == null) return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		public View FindViewById(int id) { return Find(id); }

		public T FindViewById<T>(int id) where T : View { return (T)Find(id); }

		internal virtual View Find(int id) { return Id == id ? this : null; }

		/// <summary>Shown on the screen dump: the view's text, selection or content.</summary>
		internal virtual string Describe() { return ""; }

		internal bool Shown { get { return Visibility == ViewStates.Visible && (ParentGroup == null || ParentGroup.Shown); } }
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		internal IEnumerable<View> Children { get { return children.ToList(); } }

		/// <summary>
		/// A child that already has a parent is taken as it is and also stays in the old parent's
		/// list, while Android throws IllegalStateException.
		/// </summary>
		internal void AddView(View child)
		{
			children.Add(child);
			child.ParentGroup = this;
		}

		internal void RemoveView(View view)
		{
			children.Remove(view);
			view.ParentGroup = null;
		}

		internal void RemoveAllViews()
		{
			foreach (var c in children) c.ParentGroup = null;
			children.Clear();
		}

		internal override View Find(int id)
		{
			return base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		internal LayoutInflater(Context context) { this.context = context; }

		public View Inflate(int resource, ViewGroup root, bool attachToRoot) { return ResourceTable.Inflate(context, resource, root, attachToRoot); }
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		IMenuItem SetVisible(bool visible);
	}

	public interface IMenu
	{
		void Clear();
		IMenuItem FindItem(int id);
	}

	class MenuItem : Java.Lang.Object, IMenuItem
	{
		public int ItemId { get; set; }
		public string Title;
		public bool Visible = true;
		public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
	}

	class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		public void Clear() { Items.Clear(); }
		public IMenuItem FindItem(int id) { return Items.FirstOrDefault(i => i.ItemId == id); }

		internal void Add(int itemId, string title) { Items.Add(new MenuItem { ItemId = itemId, Title = title }); }

		/// <summary>The action bar's home button, which is no menu entry.</summary>
		internal static IMenuItem Home { get { return new MenuItem { ItemId = Android.Resource.Id.Home, Title = "home" }; } }
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context context;

		public MenuInflater(Context context) { this.context = context; }

		public void Inflate(int menuRes, IMenu menu) { ResourceTable.InflateMenu(menuRes, (Menu)menu, ResourceTable.Lang(context.Resources.Configuration)); }
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	public class Display : Java.Lang.Object
	{
		/// <summary>
		/// Always gives 1080 by 1920 pixels from fresh default metrics, whatever the configuration,
		/// while Android reports the real display's size.
		/// </summary>
		public void GetSize(Android.Graphics.Point outSize)
		{
			var m = new Android.Util.DisplayMetrics();
			outSize.X = m.WidthPixels;
			outSize.Y = m.HeightPixels;
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet { }

	public class DisplayMetrics : Java.Lang.Object
	{
		internal int WidthPixels = 1080;
		public int HeightPixels { get; } = 1920;
	}
}
