// Stands in for the Android OS behind Mono.Android: the host runtime that plays the phone for the
// app. One UI thread with its queue and SynchronizationContext, the activity back stack and its
// lifecycle, services, dialogs, notifications, GPS fixes and the log of what happened on screen.
// The device program and the tests drive it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;

namespace Android.Host
{
	public static partial class Os
	{
		static BlockingCollection<Action> queue;
		static Thread ui;
		static int busy, work, pendingLaunches, poolBase;
		static readonly List<string> events = new List<string>();

		public static Assembly AppAssembly { get; private set; }
		public static string AppDir { get; private set; }
		public static string PackageName { get; private set; }
		public static Application App { get; private set; }
		public static Android.Content.Res.Resources Res { get; private set; }
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		internal static readonly SortedDictionary<int, string> Notifications = new SortedDictionary<int, string>();
		internal static readonly List<Android.Locations.ILocationListener> LocationListeners = new List<Android.Locations.ILocationListener>();
		public static Android.Locations.Location LastFix { get; private set; }
		public static event Action<Android.Locations.Location> GpsFix;
		public static event Action<int, int, int> BeaconSighted;

		public static bool OnUiThread { get { return Thread.CurrentThread == ui; } }

		/// <summary>Loads the app from its assembly (resources beside it) on a data folder.</summary>
		public static void Boot(Assembly app, string dataRoot)
		{
			Android.OS.Environment.DataRoot = dataRoot;
			Directory.CreateDirectory(dataRoot);
			AppAssembly = app;
			AppDir = Path.GetDirectoryName(app.Location);
			string manifest = Path.Combine(AppDir, "Properties", "AndroidManifest.xml");
			PackageName = File.Exists(manifest) ? (string)System.Xml.Linq.XElement.Load(manifest).Attribute("package") : app.GetName().Name;
			ResourceTable.Load(app);
			Res = new Android.Content.Res.Resources();
			Stack.Clear(); Services.Clear(); Dialogs.Clear(); Notifications.Clear(); LocationListeners.Clear();
			lock (events) events.Clear();
			LastFix = null;
			ThreadPool.GetMaxThreads(out int max, out _);
			ThreadPool.GetAvailableThreads(out int free, out _);
			poolBase = max - free; // pool threads the host's caller keeps busy (a test runner's), not the app's
			if (ui == null)
			{
				queue = new BlockingCollection<Action>();
				ui = new Thread(Loop) { IsBackground = true, Name = "main" };
				ui.Start();
			}
			App = new Application();
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new UiContext());
			foreach (Action a in queue.GetConsumingEnumerable())
			{
				// An exception from queued work is logged and the loop goes on, while on Android
				// an uncaught exception ends the app's process.
				try { a(); }
				catch (Exception e) { Crash(e); }
				finally { Interlocked.Decrement(ref busy); }
			}
		}

		class UiContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) { Os.Post(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state) { Run(() => d(state)); }
			public override SynchronizationContext CreateCopy() { return this; }
		}

		public static void Post(Action a)
		{
			Interlocked.Increment(ref busy);
			queue.Add(a);
		}

		/// <summary>Runs on the UI thread and waits for it.</summary>
		public static void Run(Action a)
		{
			if (OnUiThread) { a(); return; }
			using (var done = new ManualResetEventSlim())
			{
				Post(() => { try { a(); } finally { done.Set(); } });
				done.Wait();
			}
		}

		/// <summary>Host-side work in progress (e.g. a position request waiting for a fix).</summary>
		public static void BeginWork() { Interlocked.Increment(ref work); }
		public static void EndWork() { Interlocked.Decrement(ref work); }

		public static bool Idle
		{
			get
			{
				ThreadPool.GetMaxThreads(out int max, out _);
				ThreadPool.GetAvailableThreads(out int free, out _);
				// A question on screen (a dialog with a No button) waits for the user, as may the app's
				// work behind it.
				bool asking;
				lock (Dialogs) asking = Dialogs.Any(d => d is AlertDialog a && a.No != null);
				return busy == 0 && work == 0 && (asking || ThreadPool.PendingWorkItemCount == 0 && max - free <= poolBase);
			}
		}

		/// <summary>Waits until the UI queue and background work are idle, at most capMs.</summary>
		public static void Settle(int capMs)
		{
			var end = DateTime.UtcNow.AddMilliseconds(capMs);
			int quiet = 0;
			while (quiet < 3 && DateTime.UtcNow < end)
			{
				quiet = Idle ? quiet + 1 : 0;
				Thread.Sleep(20);
			}
		}

		public static void Event(string text) { lock (events) events.Add(text); }

		public static List<string> TakeEvents()
		{
			lock (events) { var list = events.ToList(); events.Clear(); return list; }
		}

		public static void Crash(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Event("crash: " + e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine(e);
		}

		internal static void Call(Action a)
		{
			try { a(); } catch (Exception e) { Crash(e); }
		}

		internal static void RequireUi(string what)
		{
			if (!OnUiThread)
				throw new InvalidOperationException("Can't create handler inside thread that has not called Looper.prepare() (" + what + ")");
		}

		// ---- activities

		public static Activity Top { get { return Stack.LastOrDefault(); } }

		internal static void StartActivity(Context from, Intent intent)
		{
			if (intent.Component == null)
			{
				// Any intent with data or an action counts as handled and is only logged, unlike
				// Android, which throws ActivityNotFoundException when no app matches it.
				string target = intent.Data != null ? intent.Data.ToString() : intent.Action;
				if (target == null) throw new ActivityNotFoundException("No Activity found to handle " + intent);
				Event("link opened: " + target);
				return;
			}
			Interlocked.Increment(ref pendingLaunches);
			Post(() => { Interlocked.Decrement(ref pendingLaunches); Launch(intent); });
		}

		static void Launch(Intent intent)
		{
			Type type = intent.Component;
			var attr = type.GetCustomAttribute<ActivityAttribute>(false);
			var mode = attr != null ? attr.LaunchMode : Android.Content.PM.LaunchMode.Multiple;
			bool singleTask = mode == Android.Content.PM.LaunchMode.SingleTask;
			Activity top = Top, target = null;
			var victims = new List<Activity>();
			int at = Stack.FindLastIndex(a => a.GetType() == type);
			if (at >= 0 && (singleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop)))
			{
				victims.AddRange(Stack.Skip(at + 1));
				if (singleTask) target = Stack[at]; else victims.Add(Stack[at]);
			}
			if (top != null) Pause(top);
			foreach (var v in victims.Where(v => v != top).Reverse().ToList()) Destroy(v);
			if (target != null)
			{
				Call(() => target.PerformNewIntent(intent));
				Resume(target);
				Event("brought to front: " + type.Name);
			}
			else
			{
				var a = (Activity)Activator.CreateInstance(type, true);
				a.Intent = intent;
				Stack.Add(a);
				Event("started: " + type.Name);
				a.State = 1;
				Call(() => a.PerformCreate());
				if (a.IsFinishing)
				{
					Destroy(a);
					if (top != null && pendingLaunches == 0 && !top.IsFinishing && !victims.Contains(top)) Resume(top);
					return;
				}
				Call(a.PerformStart);
				a.State = 2;
				Call(a.PerformPostCreate);
				Resume(a);
				CreateMenu(a);
			}
			if (top != null && top != target && top.State < 6)
			{
				Stop(top);
				var tattr = top.GetType().GetCustomAttribute<ActivityAttribute>(false);
				if (victims.Contains(top) || top.IsFinishing || (tattr != null && tattr.NoHistory) || top.Intent.Flags.HasFlag(ActivityFlags.NoHistory))
					Destroy(top);
			}
		}

		internal static void Finish(Activity a)
		{
			if (a.State >= 6) return;
			if (a == Top)
			{
				Pause(a);
				Stack.Remove(a);
				if (Top != null && pendingLaunches == 0) Resume(Top);
			}
			Destroy(a);
			if (Stack.Count == 0) Event("app closed");
		}

		// states: 1 created, 2 started, 3 resumed, 4 paused, 5 stopped, 6 destroyed
		static void Resume(Activity a)
		{
			if (a.State == 5) { Call(a.PerformRestart); a.State = 1; }
			if (a.State == 1) { Call(a.PerformStart); a.State = 2; }
			if (a.State == 2 || a.State == 4) { Call(a.PerformResume); a.State = 3; }
		}

		static void Pause(Activity a)
		{
			if (a.State == 3) { Call(a.PerformPause); a.State = 4; }
		}

		static void Stop(Activity a)
		{
			Pause(a);
			if (a.State == 2 || a.State == 4) { Call(a.PerformStop); a.State = 5; }
		}

		static void Destroy(Activity a)
		{
			if (a.State >= 6) return;
			Stop(a);
			Call(a.PerformDestroy);
			a.State = 6;
			Stack.Remove(a);
			lock (Dialogs) Dialogs.RemoveAll(d => d.Owner == a);
			Event("finished: " + a.GetType().Name);
		}

		internal static void CreateMenu(Activity a)
		{
			if (a.State >= 6) return;
			var menu = new Android.Views.Menu();
			Call(() => { if (a.OnCreateOptionsMenu(menu)) a.OnPrepareOptionsMenu(menu); });
			a.Menu = menu;
		}

		/// <summary>Starts an activity class the way the launcher does.</summary>
		public static void Launch(Type activity)
		{
			var intent = new Intent(App, activity);
			intent.AddFlags(ActivityFlags.NewTask);
			StartActivity(App, intent);
		}

		/// <summary>Ends every activity and service (the app's process going away).</summary>
		public static void Shutdown()
		{
			Run(() =>
			{
				// Each activity and service gets its destroy callbacks here, whereas a killed
				// Android process runs none of them.
				foreach (var a in Stack.AsEnumerable().Reverse().ToList()) Destroy(a);
				foreach (var t in Services.Keys.ToList()) StopService(t);
				Dialogs.Clear();
			});
		}

		// ---- services

		internal static void StartService(Intent intent)
		{
			Post(() =>
			{
				if (!Services.TryGetValue(intent.Component, out Service s))
				{
					s = (Service)Activator.CreateInstance(intent.Component, true);
					Services[intent.Component] = s;
					Event("service started: " + intent.Component.Name);
					Call(s.OnCreate);
				}
				// The start id passed is the count of running services, so repeated starts of one
				// service can share an id; Android gives each start request a new, rising id.
				Call(() => s.OnStartCommand(intent, 0, Services.Count));
			});
		}

		internal static bool StopService(Intent intent)
		{
			bool running = Services.ContainsKey(intent.Component);
			Post(() => StopService(intent.Component));
			return running;
		}

		static void StopService(Type t)
		{
			if (!Services.Remove(t, out Service s)) return;
			Call(s.OnDestroy);
			if (s.ForegroundId != 0) Notifications.Remove(s.ForegroundId);
			Event("service stopped: " + t.Name);
		}

		// ---- sensors

		/// <summary>A GPS fix: location listeners get it on the UI thread.</summary>
		public static void Gps(double lon, double lat)
		{
			var fix = new Android.Locations.Location("gps") { Longitude = lon, Latitude = lat, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
			LastFix = fix;
			Post(() => { List<Android.Locations.ILocationListener> ls; lock (LocationListeners) ls = LocationListeners.ToList(); foreach (var l in ls) Call(() => l.OnLocationChanged(fix)); });
			GpsFix?.Invoke(fix);
		}

		public static void Beacon(int major, int minor, int rssi)
		{
			BeaconSighted?.Invoke(major, minor, rssi);
		}

		/// <summary>A path as the screen shows it: relative to the data folder or the app folder.</summary>
		internal static string Short(string path)
		{
			if (path == null) return null;
			foreach (var root in new[] { Android.OS.Environment.DataRoot, AppDir })
				if (root != null && path.StartsWith(root, StringComparison.Ordinal))
					return path.Substring(root.Length).TrimStart('/', '\\');
			return path;
		}
	}
}
