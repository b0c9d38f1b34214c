/*
 * Holds the platform server's JSON text as plain .NET values in c_hs: objects become Hashtable,
 * arrays List<Object>, strings string, numbers their invariant-culture text, true and false bool,
 * and null null. Date-like strings stay strings. Malformed text throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.BOI.Common
{
    public class JSON
    {
        public Hashtable c_hs;

        public JSON(string text)
        {
            var settings = new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Decimal
            };
            c_hs = (Hashtable)ToValue(JsonConvert.DeserializeObject<JObject>(text, settings));
        }

        private static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var hs = new Hashtable();
                    foreach (var p in (JObject)token)
                        hs[p.Key] = ToValue(p.Value);
                    return hs;
                case JTokenType.Array:
                    var list = new List<Object>();
                    foreach (var item in token)
                        list.Add(ToValue(item));
                    return list;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
