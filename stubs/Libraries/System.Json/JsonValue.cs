// Stand-in for System.Json (JsonValue), handing on to Newtonsoft.Json.
using Newtonsoft.Json.Linq;

namespace System.Json
{
	public class JsonValue
	{
		readonly JToken token;

		JsonValue(JToken token) { this.token = token; }

		public static JsonValue Parse(string jsonString)
		{
			return new JsonValue(JToken.Parse(jsonString));
		}

		public JsonValue this[string key]
		{
			get
			{
				JToken value = token[key];
				if (value == null)
					throw new Collections.Generic.KeyNotFoundException(key);
				return new JsonValue(value);
			}
		}

		public static explicit operator int(JsonValue value)
		{
			return value.token.Value<int>();
		}
	}
}
