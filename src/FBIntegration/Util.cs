using System.Collections.Generic;

namespace FBIntegration
{
	public static class Util
	{
		public static Dictionary<string, object> DeserializeJSONRequest(string response)
		{
			return Facebook.MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
		}

		public static string GetPictureURL(string facebookID, int? width = 128, int? height = 128, string type = null)
		{
			string url = "/" + facebookID + "/picture?width=" + width + "&height=" + height;
			if (type != null)
			{
				url += "&type=" + type;
			}
			return url + "&redirect=false";
		}
	}
}
