/*
 * Wraps the backend REST API so that each call builds its own RestClient with basic-auth
 * credentials, user agent and timeout, runs it synchronously and logs progress through App.Write.
 * Calls share no state between them. Errors are caught inside every method and turned into
 * fallback values rather than thrown: GET methods return empty objects or lists, and POST methods
 * return small integer status codes. Some fetches also write into the local store: languages,
 * routes and publisher homepages are cleared through their managers and saved with
 * CalnoniaDatabase. GetRoutes merges the server list with a snapshot of the stored routes taken
 * before anything is cleared.
 */
using System;
using RestSharp;
using RestSharp.Authenticators;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Calnonia.BL;
using System.IO;
using Calnonia.Core;
using System.Json;
using System.Net;
using Calnonia.BL.Managers;
using System.Globalization;
using System.Linq;
using Calnonia.DAL;
using Calnonia.DL;

namespace Calnonia.API
{
	public class Calnonia
	{
		public Calnonia ()
		{
		}

		/// <summary>
		/// Most string properties below are URL templates that the request methods fill with
		/// string.Format. APIUsername and APIPassword supply the basic-auth credentials and are not
		/// templates.
		/// </summary>
		public string APIUrl {
			get {
				return Constants.APIBaseUrl;
			}
		}

		public string APIRegsiter {
			get {
				return Constants.APIBaseRegsiter;
			}
		}

		public string APIAnonRoute {
			get {
				return Constants.APIBaseAnonRoute;
			}
		}

		public string APIAnonRouteWaypoints {
			get {
				return Constants.APIBaseAnonRouteWaypoints;
			}
		}

		public string APIAnonRouteFeatures {
			get {
				return Constants.APIBaseAnonRouteFeatures;
			}
		}

		public string APIAnonRoutePromos {
			get {
				return Constants.APIBaseAnonRoutePromos;
			}
		}

		public string APIGetAuthor {
			get {
				return Constants.APIBaseGetAuthor;
			}
		}

		public string APIRoute {
			get {
				return Constants.APIBaseRoute;
			}
		}

		public string APIRoutes {
			get {
				return Constants.APIBaseRoutes;
			}
		}

		public string APIRouteFeatures {
			get {
				return Constants.APIBaseRouteFeatures;
			}
		}

		public string APIRouteActivePromos {
			get {
				return Constants.APIBaseRouteActivePromos;
			}
		}

		public string APIRoutePromo {
			get {
				return Constants.APIBaseRoutePromo;
			}
		}

		public string APIRouteWaypoint {
			get {
				return Constants.APIBaseRouteWaypoint;
			}
		}

		public string APIRouteCommercialFeature {
			get {
				return Constants.APIBaseRouteCommercialFeature;
			}
		}

		public string APIRouteContent {
			get {
				return Constants.APIBaseRouteContent;
			}
		}

		public string APIRouteContentList {
			get {
				return Constants.APIBaseRouteContentList;
			}
		}

		public string APIPubLangs {
			get {
				return Constants.APIBasePubLangs;
			}
		}

		public string APIRouteRating {
			get {
				return Constants.APIBaseRouteRating;
			}
		}

		public string APIRouteSearch {
			get {
				return Constants.APIBaseRouteSearch;
			}
		}

		public string APIRouteSearchNear {
			get {
				return Constants.APIBaseRouteSearchNear;
			}
		}

		public string APIReportObstacle {
			get {
				return Constants.APIBaseReportObstacle;
			}
		}

		public string APIUsername {
			get {
				return Constants.APIBaseUsername;
			}
		}

		public string APIPassword {
			get {
				return Constants.APIBasePassword;
			}
		}

		/// <summary>
		/// The publisher id comes from ClientConstants rather than Constants and is turned into
		/// text before it is substituted into a template.
		/// </summary>
		public int APIPublisherId {
			get {
				return ClientConstants.APIBasePublisherId;
			}
		}

		/// <summary>
		/// This is the distance argument that SearchRoutes places third in the nearby search
		/// template.
		/// </summary>
		public int APIRouteSearchDistance {
			get {
				return Constants.APIBaseRouteSearchDistance;
			}
		}

		public string APIDeviceAnalytics {
			get {
				return Constants.APIBaseDeviceAnalytics;
			}
		}

		public string APIPublisherHomepages {
			get {
				return Constants.APIBasePublisherHomepages;
			}
		}

		/// <summary>
		/// Returns the server's "id" field on success and 0 on any exception. installGuid is always
		/// left empty.
		/// </summary>
		public int Register(string installID,string devType,string manuf,float lat,float lon,out string installGuid)
		{
			int deviceId = 0;
			installGuid = string.Empty;
			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			// The register template takes the publisher id as its only format argument.
			var request = new RestRequest(string.Format(this.APIRegsiter, this.APIPublisherId.ToString()), RestSharp.Method.POST);
			request.AddParameter ("deviceId", installID);
			request.AddParameter ("deviceType", devType);
			request.AddParameter ("manufacturer", manuf);
			// The invariant culture sends a value like 55.95 as "55.95" even where the device
			// culture writes decimals with a comma.
			request.AddParameter("lat",lat.ToString(CultureInfo.InvariantCulture));
			request.AddParameter("lo",lon.ToString(CultureInfo.InvariantCulture));
			request.Timeout = Constants.APITimeout;

			App.Write ("POSTING REST");
			try {
				var resp = client.Execute (request);
				var contentString = resp.Content;

				// The body must be JSON with a numeric id. A non-JSON body or a missing key
				// throws, and the catch then returns 0.
				var jsonvalue = JsonValue.Parse(contentString);
				deviceId = (int)jsonvalue ["id"];
			} catch (Exception e) {
				deviceId = 0; // error
				App.Write ("REST Exception " + e.Message);
			}
			App.Write ("POST Complete");
			return deviceId;
		}

		/// <summary>
		/// Fetches the publisher's languages and replaces the stored copy only when the server
		/// returns at least one. On any exception it returns the locally stored languages instead,
		/// and it never returns null.
		/// </summary>
		public List<PublisherLanguage> GetPublisherLanguages(bool autoSave)
		{
			List<PublisherLanguage> languages = new List<PublisherLanguage> ();

			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			var request = new RestRequest(string.Format(this.APIPubLangs, this.APIPublisherId.ToString()), RestSharp.Method.GET);
			request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
			request.RequestFormat = RestSharp.DataFormat.Json;
			request.Timeout = Constants.APITimeout;
			App.Write ("GETTING REST");
			try {
				var response = client.Execute<List<PublisherLanguage>>(request);

				languages = response.Data;

				// An empty reply leaves the stored languages untouched. A null Data makes this
				// Count check throw, which sends control to the catch and its local fallback.
				if (languages.Count > 0)
				{
					DataManager.ClearPublisherLanguages ();
					CalnoniaDatabase.SaveItems<PublisherLanguage>(languages);
				}
			}
			catch (Exception e) {
				App.Write ("REST Exception " + e.Message);

				// fall back to locally stored data
				languages = new List<PublisherLanguage> (	from l in DataManager.GetPublisherLanguages() select l);
			} finally {
				if (languages == null)
					languages = new List<PublisherLanguage> ();
			}
			App.Write ("GET Complete");
			return languages;
		}

		/// <summary>
		/// Downloads the publisher's routes and, when autoSave is set and the list is non-empty,
		/// replaces the stored routes with them. Each route gets its downloaded flag from the file
		/// system and keeps the published stamp of its stored counterpart. Without autoSave the
		/// server list is returned unsaved.
		/// </summary>
		public List<Routes> GetRoutes (bool autoSave)
		{
			List<Routes> routes = new List<Routes> ();
			// The stored routes are captured before ClearRoutes runs further down, because the
			// later id match needs their published stamps.
			List<Routes> localRoutes = (from l in RouteManager.GetRoutes ("All", Utility.GetISORegionCode()) select l).ToList();

			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			var request = new RestRequest(string.Format(this.APIRoutes, this.APIPublisherId.ToString()), RestSharp.Method.GET);
			request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
			request.RequestFormat = RestSharp.DataFormat.Json;
			request.Timeout = Constants.APITimeout;
			App.Write ("GETTING REST");
			try {
				var response = client.Execute<List<Routes>>(request);

				routes = response.Data;

				if (routes.Count > 0  && autoSave)
				{
					//check images
					foreach(Routes r in routes)
					{
						r.ImagePath(true, false);
					}

					DataManager.ClearRoutes ();
					foreach(Routes r in routes)
					{
						// A route counts as downloaded only when it has a non-empty ResourcePath
						// and that directory exists; otherwise the flag is false.
						r.downloaded = !string.IsNullOrEmpty(r.ResourcePath) && Directory.Exists (r.ResourcePath);
						foreach(Routes local in localRoutes)
						{
							// Routes are matched by id. A server route with no stored twin keeps
							// its server published stamp.
							if (r.id == local.id)
							{
								// A changed published stamp refreshes the image; the local stamp is
								// then kept, so NewVersionAvailable still sees the new version.
								if (r.published != local.published)
								{
									r.ImagePath(true,true);
								}
								r.published = local.published;
							}
						}
					}
					// Saving happens only after every route has been adjusted, so the store
					// receives the merged values.
					CalnoniaDatabase.SaveItems<Routes>(routes);
				}
			}
			catch (Exception e) {
				// If Execute threw, routes is still the empty list created at the start, so the
				// caller gets no routes and nothing is saved.
				App.Write ("REST Exception " + e.Message);
			} finally {
				if (routes == null)
					routes = new List<Routes> ();
			}
			App.Write ("GET Complete");
			return routes;
		}

		/// <summary>
		/// Fetches one route, with routeId as the template's only argument. Failure yields a new
		/// empty Route rather than null, so callers cannot use a null check to detect an error.
		/// </summary>
		public Route GetRoute (string routeId)
		{
			Route route = new Route ();

			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			var request = new RestRequest(string.Format(this.APIRoute, routeId), RestSharp.Method.GET);
			request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
			request.RequestFormat = RestSharp.DataFormat.Json;
			request.Timeout = Constants.APITimeout;
			App.Write ("GETTING REST");
			try {
				var response = client.Execute<Route>(request);

				route = response.Data;
			}
			catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
			} finally {
				if (route == null)
					route = new Route ();
			}
			App.Write ("GET Complete");
			return route;
		}

		/// <summary>
		/// Returns 0 on success, 2 when RestSharp reports a transport error or the server an HTTP
		/// error status, and 1 on an exception.
		/// </summary>
		public int RateRoute (string route_id, string email, string comments, float duration,int rating, string installid)
		{
			int ret = 0;
			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			var request = new RestRequest(string.Format(this.APIRouteRating, route_id), RestSharp.Method.POST);
			request.AddParameter ("deviceid", installid);
			// The rating goes as an int and the duration as an invariant-culture string, for
			// example 12.5 as "12.5".
			request.AddParameter ("rating", rating);
			request.AddParameter ("email", email);
			request.AddParameter ("comments", comments);
			request.AddParameter ("duration", duration.ToString(CultureInfo.InvariantCulture));
			request.Timeout = Constants.APITimeout;
			App.Write ("POSTING rating");
			try {
				var response = client.Execute (request);
				if (!response.IsSuccessful)
				{
					ret = 2; // Error
					App.Write (response.ErrorMessage);
				}
			} catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
				ret = 1; // error
			} finally {

			}
			App.Write ("POST Complete");
			return ret;
		}

		/// <summary>
		/// Records a trail download. It returns 0 on success, 2 when the response is not successful
		/// and 1 on an exception.
		/// </summary>
		public int AnalyticsTrailDownloaded (string route_id, string device_id)
		{
			int ret = 0;
			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			// All three analytics methods use the same template with the publisher id and a second
			// argument. This one passes "1", AnalyticsTrailGPSUpload passes "2" and
			// AnalyticsSocial passes "3".
			var request = new RestRequest(string.Format(this.APIDeviceAnalytics, ClientConstants.APIBasePublisherId.ToString(), "1"), RestSharp.Method.POST);
			request.AddParameter ("device_id", device_id);
			request.AddParameter ("trail_id", route_id);

			request.Timeout = Constants.APITimeout;
			App.Write ("POSTING trail downloaded analytics");
			try {
				var response = client.Execute (request);
				if (!response.IsSuccessful)
				{
					ret = 2; // Error
					App.Write (response.ErrorMessage);
				}
			} catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
				ret = 1; // error
			} finally {

			}
			App.Write ("POST Complete");
			return ret;
		}

		/// <summary>
		/// Records a social action for a trail, sending social_type through unchanged. It returns
		/// the same 0, 2 or 1 codes as AnalyticsTrailDownloaded.
		/// </summary>
		public int AnalyticsSocial (string route_id, string device_id, int social_type)
		{
			int ret = 0;
			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			var request = new RestRequest(string.Format(this.APIDeviceAnalytics, ClientConstants.APIBasePublisherId.ToString(), "3"), RestSharp.Method.POST);
			request.AddParameter ("device_id", device_id);
			request.AddParameter ("trail_id", route_id);
			request.AddParameter ("social_type", social_type);
			request.Timeout = Constants.APITimeout;
			App.Write ("POSTING trail social analytics");
			try {
				var response = client.Execute (request);
				if (!response.IsSuccessful)
				{
					ret = 2; // Error
					App.Write (response.ErrorMessage);
				}
			} catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
				ret = 1; // error
			} finally {

			}
			App.Write ("POST Complete");
			return ret;
		}

		/// <summary>
		/// The client setup and serialization sit inside the try as well, so any failure before or
		/// during the request returns 1.
		/// </summary>
		public int AnalyticsTrailGPSUpload (string device_id, List<string> GeoArray)
		{
			int ret = 0;
			try {
				var client = new RestClient (this.APIUrl);
				client.Authenticator = new HttpBasicAuthenticator (this.APIUsername, this.APIPassword);
				client.UserAgent = Constants.APIUserAgent;
			
				var request = new RestRequest (string.Format (this.APIDeviceAnalytics, ClientConstants.APIBasePublisherId.ToString (), "2"), RestSharp.Method.POST);

				// The list becomes one JSON array string, for example ["a","b"] becomes
				// "[\"a\",\"b\"]", and is sent as a single form parameter.
				string GeoData = JsonConvert.SerializeObject (GeoArray);

				App.Write (GeoData);

				request.AddParameter ("device_id", device_id);
				request.AddParameter ("geojsonArray", GeoData);
				request.Timeout = Constants.APITimeout;

				App.Write ("POSTING trail gps data analytics");
				var response = client.Execute (request);
				if (!response.IsSuccessful) {
					ret = 2; // Error
					App.Write (response.ErrorMessage);
				}
			} catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
				ret = 1; // error
			} finally {

			}
			App.Write ("POST Complete");
			return ret;
		}

		/// <summary>
		/// Posts an obstacle report and returns 0 only when the server answers 201 Created. Any
		/// other status, including 200, or any exception returns 1.
		/// </summary>
		public int ReportProblem (string route_id, string email, string name, string comments, double lat, double lon ,string image, bool subscribe)
		{
			int ret = 0;
			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			var request = new RestRequest(this.APIReportObstacle, RestSharp.Method.POST);
			request.AddParameter ("route_id", route_id);
			request.AddParameter ("email", email);
			request.AddParameter ("name", name);
			request.AddParameter ("comments", comments);
			// Coordinates are sent in full with the invariant culture, e.g. 51.4567 as "51.4567".
			request.AddParameter ("latitude", lat.ToString(CultureInfo.InvariantCulture));
			request.AddParameter ("longitude", lon.ToString(CultureInfo.InvariantCulture));
			request.AddParameter ("subscribe", subscribe);
			request.Timeout = Constants.APITimeout;

			// File.Exists is false for a null or empty path, so the request carries an image part
			// only when the file is really on disk.
			if (File.Exists (image))
				request.AddFile ("image", image);

			App.Write ("POSTING obstacle");
			try {
				var response = client.Execute (request);
				ret = response.StatusCode == HttpStatusCode.Created ? 0 : 1;
			} catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
				ret = 1; // error
			} finally {

			}
			App.Write ("POST Complete");
			return ret;
		}

		/// <summary>
		/// Searches routes by text, or by text within a distance of a point when nearby is set. It
		/// returns an empty list instead of null on failure.
		/// </summary>
		public List<Routes> SearchRoutes (int publisherId, string searchString, bool nearby, double lon, double lat)
		{
			List<Routes> lsRoutes = new List<Routes> ();

			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;

			string url = string.Empty;
			if (!nearby) 
			{
				// The search text is escaped for the URL, so "loch ness" is sent as "loch%20ness".
				url = string.Format (this.APIRouteSearch, publisherId,Uri.EscapeDataString(searchString)); 
			} 
			else 
			{
				// The template receives publisher, search text, distance, lon and lat in that
				// order. The invariant culture keeps the doubles in the form 3.2 rather than 3,2.
				url = string.Format (CultureInfo.InvariantCulture, this.APIRouteSearchNear, publisherId, Uri.EscapeDataString(searchString), this.APIRouteSearchDistance, lon, lat);
			}

			var request = new RestRequest(url, RestSharp.Method.GET);

			request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
			request.RequestFormat = RestSharp.DataFormat.Json;
			request.Timeout = Constants.APITimeout;
			App.Write ("GETTING REST");
			try {
				var response = client.Execute<List<Routes>>(request);

				lsRoutes = response.Data;
			}
			catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
			} finally {
				if (lsRoutes == null)
					lsRoutes = new List<Routes> ();
			}
			App.Write ("GET Complete");
			return lsRoutes;
		}

		/// <summary>
		/// Generic GET for any endpoint URL. The new() constraint lets it build a default T, which
		/// it returns whenever the call fails or deserializes to null.
		/// </summary>
		public T GetAPIResponse<T> (string requestURL, bool anon = false) where T: new()
		{
			T result = new T ();

			var client = new RestClient(this.APIUrl);

			// Anonymous calls skip the basic-auth header; everything else about the request is
			// unchanged.
			if (!anon) {
				client.Authenticator = new HttpBasicAuthenticator (this.APIUsername, this.APIPassword);
			}
			client.UserAgent = Constants.APIUserAgent;
			var request = new RestRequest(requestURL, RestSharp.Method.GET);
			request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
			request.RequestFormat = RestSharp.DataFormat.Json;
			request.Timeout = Constants.APITimeout;
			App.Write ("GETTING REST");
			try {
				var response = client.Execute<T>(request);

				result = response.Data;
			}
			catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
			} finally {
				if (result == null)
					result = new T ();
			}
			App.Write ("GET Complete");
			return result;
		}

		/// <summary>
		/// Reads the publisher homepages as a GeoJSON feature collection and stores one
		/// PublisherHomepage per feature. It returns nothing, and any errors are only logged.
		/// </summary>
		public void GetPublisherHomePages ()
		{
			var client = new RestClient(this.APIUrl);
			client.Authenticator = new HttpBasicAuthenticator(this.APIUsername, this.APIPassword);
			client.UserAgent = Constants.APIUserAgent;
			var request = new RestRequest(string.Format(this.APIPublisherHomepages,this.APIPublisherId), RestSharp.Method.GET);
			request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
			request.RequestFormat = RestSharp.DataFormat.Json;
			request.Timeout = Constants.APITimeout;
			App.Write ("GETTING REST");
			try {
				var resp = client.Execute (request);
				var contentString = resp.Content;

				Newtonsoft.Json.Linq.JObject geoJSON = Newtonsoft.Json.Linq.JObject.Parse (contentString);

				Newtonsoft.Json.Linq.JToken features = geoJSON.SelectToken ("features");

				// Stored homepages are cleared only when the reply has a features array. A body
				// that parses but has no features keeps the old rows.
				if (features != null) {

					BL.Managers.PublisherHomepageManager.ClearPublisherHomepages ();

					foreach (Newtonsoft.Json.Linq.JToken feature in features.AsJEnumerable ()) {
						// area stores the feature's geometry as raw JSON text. sequence and id are
						// parsed from the text of their tokens, and each description token must
						// exist or ToString throws.
						var result = new PublisherHomepage () {
							area = feature.SelectToken ("geometry").ToString (),
							sequence = Convert.ToInt32 (feature.SelectToken ("properties").SelectToken ("sequence").ToString ()),
							id = Convert.ToInt32 (feature.SelectToken ("properties").SelectToken ("id").ToString ()),
							description = feature.SelectToken ("properties").SelectToken ("description").ToString (),
							description_language_2 = feature.SelectToken ("properties").SelectToken ("description_language_2").ToString (),
							description_language_3 = feature.SelectToken ("properties").SelectToken ("description_language_3").ToString (),
							description_language_4 = feature.SelectToken ("properties").SelectToken ("description_language_4").ToString (),
							description_language_5 = feature.SelectToken ("properties").SelectToken ("description_language_5").ToString (),
							description_language_6 = feature.SelectToken ("properties").SelectToken ("description_language_6").ToString (),
							description_language_7 = feature.SelectToken ("properties").SelectToken ("description_language_7").ToString (),
							description_language_8 = feature.SelectToken ("properties").SelectToken ("description_language_8").ToString ()
						};

						// Features are saved one at a time after the clear. An exception partway
						// through therefore leaves only the features saved before it.
						CalnoniaDatabase.SaveItem<PublisherHomepage> (result);
					}
				}
			} catch (Exception e) {
				App.Write ("REST Exception " + e.Message);
			} finally {

			}
		}
	}
}
