/*
 * Stand-in for the outside library wojilu (wojilu.Serialization.JSON.ToDictionary): turns a JSON object
 * into a Dictionary<string, object>, nested objects into Dictionary<string, object>, arrays into
 * List<object> and scalars into values whose ToString() is their text. Parsing is Newtonsoft.Json's.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace wojilu.Serialization
{
    public static class JSON
    {
        public static Dictionary<string, object> ToDictionary(string strJson)
        {
            // dates stay strings and decimals keep their digits, so ToString() gives the text back
            JsonTextReader reader = new JsonTextReader(new StringReader(strJson));
            reader.DateParseHandling = DateParseHandling.None;
            reader.FloatParseHandling = FloatParseHandling.Decimal;
            return (Dictionary<string, object>)ToObject(JObject.Load(reader));
        }

        private static object ToObject(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                return obj.Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
            }
            JArray arr = token as JArray;
            if (arr != null)
            {
                return arr.Select(ToObject).ToList();
            }
            return ((JValue)token).Value;
        }
    }
}
