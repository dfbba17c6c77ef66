// Stands in for Mono.Android's Android.App: activities (their lifecycle run by the host in
// Android's order), the application, services, the action bar, dialogs, notifications and
// fragments with their transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
		public bool ClearTaskOnLaunch { get; set; }
		public bool Exported { get; set; }
		public string Theme { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute { }

	public class Application : ContextWrapper
	{
		public static new Context Context { get { return Os.App; } }
	}

	public class ContextThemeWrapper : ContextWrapper { }

	public class Activity : ContextThemeWrapper
	{
		internal int State;
		internal Menu Menu;
		internal readonly FrameLayout Content;
		readonly ActionBar actionBar;
		bool noTitle;
		string title;

		public Activity()
		{
			Content = new FrameLayout(this);
			actionBar = new ActionBar(this);
			var attr = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute), false);
			title = attr != null && attr.Label != null ? attr.Label : GetType().Name;
			actionBar.Title = title;
			FragmentManager = new FragmentManager(this);
		}

		public Intent Intent { get; set; }
		internal bool IsFinishing { get; private set; }
		public Application Application { get { return Os.App; } }
		public ActionBar ActionBar { get { return noTitle ? null : actionBar; } }
		public FragmentManager FragmentManager { get; }
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }

		public string Title
		{
			get { return title; }
			set { title = value; actionBar.Title = value; }
		}

		/// <summary>
		/// This stub always returns true and accepts the call at any time, whereas Android's
		/// version throws once content has been added, so it must come before SetContentView.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			if (featureId == WindowFeatures.NoTitle) noTitle = true;
			return true;
		}

		public void SetContentView(int layoutResID)
		{
			Content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Content, true);
		}

		public View FindViewById(int id)
		{
			if (id == ResourceTable.ActionBarTitle && !noTitle) return actionBar.TitleView;
			return Content.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

		public void RunOnUiThread(Action action)
		{
			if (Os.OnUiThread) action(); else Os.Post(action);
		}

		public virtual void Finish()
		{
			IsFinishing = true;
			Os.Post(() => Os.Finish(this));
		}

		/// <summary>
		/// This does nothing in the stub, whereas Android plays the given enter and exit
		/// animations.
		/// </summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }

		public void InvalidateOptionsMenu() { Os.Post(() => Os.CreateMenu(this)); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		public virtual void OnBackPressed() { Finish(); }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

		/// <summary>
		/// The saved-state bundle is always null here, while Android passes the saved Bundle when
		/// it recreates an activity.
		/// </summary>
		internal void PerformCreate() { OnCreate(null); }
		internal void PerformPostCreate() { OnPostCreate(null); }
		internal void PerformStart() { OnStart(); }
		internal void PerformRestart() { OnRestart(); }
		internal void PerformResume() { OnResume(); }
		internal void PerformPause() { OnPause(); }
		internal void PerformStop() { OnStop(); }
		internal void PerformDestroy() { OnDestroy(); }
		internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
	}

	public class ActionBar : Java.Lang.Object
	{
		internal readonly TextView TitleView;

		internal ActionBar(Context context) { TitleView = new TextView(context) { Id = ResourceTable.ActionBarTitle }; }

		public string Title { get { return TitleView.Text; } set { TitleView.Text = value; } }
		/// <summary>
		/// These display setters ignore their arguments in this stub; on Android they change what
		/// the action bar shows.
		/// </summary>
		public void SetDisplayShowHomeEnabled(bool showHome) { }
		public void SetDisplayShowTitleEnabled(bool showTitle) { }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetHomeButtonEnabled(bool enabled) { }
		public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
	}

	public enum StartCommandResult { NotSticky = 2 }

	[Flags]
	public enum StartCommandFlags { }

	public abstract class Service : ContextWrapper
	{
		internal int ForegroundId;

		public virtual void OnCreate() { }
		/// <summary>
		/// The default here is NotSticky, unlike Android's Service, whose default result is sticky,
		/// so that the system restarts the service after killing it.
		/// </summary>
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) { return StartCommandResult.NotSticky; }
		public virtual void OnDestroy() { }
		public abstract IBinder OnBind(Intent intent);

		public void StartForeground(int id, Notification notification)
		{
			ForegroundId = id;
			Os.Notifications[id] = notification.ToString();
			Os.Event("notification: " + notification);
		}
	}

	[Flags]
	public enum NotificationFlags { NoClear = 32, ForegroundService = 64 }

	public class Notification : Java.Lang.Object
	{
		readonly string ticker;
		string title, text;

		public Notification(int icon, string tickerText, long when) { ticker = tickerText; }

		public NotificationFlags Flags { get; set; }

		public void SetLatestEventInfo(Context context, Java.Lang.ICharSequence contentTitle, Java.Lang.ICharSequence contentText, PendingIntent contentIntent)
		{
			title = contentTitle.ToString();
			text = contentText.ToString();
		}

		public override string ToString() { return title != null ? title + ": " + text : ticker; }
	}

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 134217728 }

	public class PendingIntent : Java.Lang.Object
	{
		/// <summary>
		/// This ignores every argument and returns a new empty object, whereas Android's returns a
		/// token that launches the given intent.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(); }
	}

	public class Dialog : Java.Lang.Object
	{
		internal readonly Activity Owner;
		internal string TitleText, MessageText;

		public Dialog(Context context)
		{
			Os.RequireUi("Dialog");
			Owner = context as Activity;
		}

		public void SetTitle(string title) { TitleText = title; }

		public void Show()
		{
			Os.RequireUi("Dialog.Show");
			lock (Os.Dialogs) if (!Os.Dialogs.Contains(this)) Os.Dialogs.Add(this);
		}

		public void Dismiss() { lock (Os.Dialogs) Os.Dialogs.Remove(this); }

		public void SetCanceledOnTouchOutside(bool cancel) { }

		internal virtual string Describe() { return "dialog: " + TitleText + " / " + MessageText; }
	}

	public class AlertDialog : Dialog
	{
		internal string Yes, No;
		internal EventHandler<DialogClickEventArgs> OnYes, OnNo;

		internal AlertDialog(Context context) : base(context) { }

		internal override string Describe()
		{
			return "dialog: " + TitleText + " / " + MessageText + (Yes != null ? " [yes: " + Yes + "]" : "") + (No != null ? " [no: " + No + "]" : "");
		}

		/// <summary>The device's `dialog yes|no`.</summary>
		internal void Press(bool yes)
		{
			var handler = yes ? OnYes : OnNo;
			Dismiss();
			handler?.Invoke(this, new DialogClickEventArgs(yes ? -1 : -2));
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			string title, message, yes, no;
			EventHandler<DialogClickEventArgs> onYes, onNo;

			public Builder(Context context) { this.context = context; }
			/// <summary>
			/// The theme is ignored here, as it is by the ProgressDialog constructor below, while
			/// Android styles the dialog with it.
			/// </summary>
			public Builder(Context context, int theme) : this(context) { }

			string Text(int id) { return context.Resources.GetString(id); }

			public Builder SetTitle(int titleId) { title = Text(titleId); return this; }
			public Builder SetTitle(string title) { this.title = title; return this; }
			public Builder SetIcon(int iconId) { return this; }
			public Builder SetMessage(string message) { this.message = message; return this; }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetPositiveButton(Text(textId), handler); }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { yes = text; onYes = handler; return this; }
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNegativeButton(Text(textId), handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { no = text; onNo = handler; return this; }

			public AlertDialog Show()
			{
				var d = new AlertDialog(context) { TitleText = title, MessageText = message, Yes = yes, No = no, OnYes = onYes, OnNo = onNo };
				d.Show();
				return d;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }
		public ProgressDialog(Context context, int theme) : base(context) { }

		public bool Indeterminate { get; set; }
		public int Progress { get; set; }
		public void SetMessage(string message) { MessageText = message; }

		internal override string Describe() { return "progress: " + TitleText + " / " + MessageText; }
	}

	public class Fragment : Java.Lang.Object
	{
		public Activity Activity { get; internal set; }
		public FragmentManager FragmentManager { get { return Activity.FragmentManager; } }
		public Android.Content.Res.Resources Resources { get { return Activity.Resources; } }
		public bool IsAdded { get; internal set; }
		internal bool IsHidden;
		internal View View;
		internal ViewGroup Container;

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly Activity Owner;
		internal readonly List<Fragment> Fragments = new List<Fragment>();

		internal FragmentManager(Activity owner) { Owner = owner; }

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }
	}

	/// <summary>Operations run in order on the UI thread after Commit, as Android does.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly List<Action> ops = new List<Action>();

		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		/// <summary>
		/// This is ignored in the stub; Android animates fragments entering and leaving with these
		/// resources.
		/// </summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit) { return this; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			ops.Add(() =>
			{
				if (fragment.IsAdded) throw new InvalidOperationException("Fragment already added: " + fragment.GetType().Name);
				fragment.Activity = manager.Owner;
				fragment.IsAdded = true;
				fragment.Container = (ViewGroup)manager.Owner.FindViewById(containerViewId);
				manager.Fragments.Add(fragment);
				fragment.OnCreate(null);
				CreateView(fragment);
			});
			return this;
		}

		static void CreateView(Fragment f)
		{
			f.View = f.OnCreateView(f.Activity.LayoutInflater, f.Container, null);
			if (f.View == null) return;
			if (f.IsHidden) f.View.Visibility = ViewStates.Gone;
			f.Container.AddView(f.View);
		}

		public FragmentTransaction Detach(Fragment fragment)
		{
			ops.Add(() => { if (fragment.View != null) fragment.Container.RemoveView(fragment.View); fragment.View = null; });
			return this;
		}

		public FragmentTransaction Attach(Fragment fragment)
		{
			ops.Add(() => { if (fragment.View == null) CreateView(fragment); });
			return this;
		}

		public FragmentTransaction Hide(Fragment fragment)
		{
			ops.Add(() => { fragment.IsHidden = true; if (fragment.View != null) fragment.View.Visibility = ViewStates.Gone; });
			return this;
		}

		public FragmentTransaction Show(Fragment fragment)
		{
			ops.Add(() => { fragment.IsHidden = false; if (fragment.View != null) fragment.View.Visibility = ViewStates.Visible; });
			return this;
		}

		/// <summary>
		/// This always returns 0 here, whereas Android returns a negative number unless the
		/// transaction was added to the back stack.
		/// </summary>
		public int Commit()
		{
			Os.Post(() => { foreach (var op in ops) op(); });
			return 0;
		}
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		readonly string text;
		Toast(string text) { this.text = text; }

		/// <summary>
		/// The duration is ignored here; Android keeps a toast on screen longer for Long.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			Os.RequireUi("Toast");
			return new Toast(text);
		}

		public void Show() { Os.Event("toast: " + text); }
	}
}
