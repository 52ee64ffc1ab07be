using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace Galrarix
{
    /// <summary>
    /// A JSON object as JavaScriptSerializer reads it: values are strings, numbers, dictionaries and ArrayLists.
    /// </summary>
    public class JsonObj
    {
        private readonly Dictionary<string, object> data;

        public JsonObj(Dictionary<string, object> data)
        {
            this.data = data ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Reads a JSON text; an empty or unreadable text gives an empty object.
        /// </summary>
        public static JsonObj Parse(string json)
        {
            try
            {
                return new JsonObj(new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<Dictionary<string, object>>(json));
            }
            catch (System.Exception)
            {
                return new JsonObj(null);
            }
        }

        /// <summary>
        /// The value under key as text; null when there is none.
        /// </summary>
        public string Get(string key)
        {
            object value;
            return data.TryGetValue(key, out value) && value != null ? value.ToString() : null;
        }

        public Dictionary<string, object> GetList()
        {
            return data;
        }

        /// <summary>
        /// The objects of the array under key; null when there is none.
        /// </summary>
        public JsonObj[] GetList(string key)
        {
            object value;
            ArrayList list = data.TryGetValue(key, out value) ? value as ArrayList : null;
            return list == null ? null : list.OfType<Dictionary<string, object>>().Select(d => new JsonObj(d)).ToArray();
        }
    }
}
