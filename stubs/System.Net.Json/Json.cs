// Stand-in for the System.Net.Json library (JsonTextParser / JsonObject), which no registry serves: the text is
// parsed by Newtonsoft.Json and handed back as JsonObjects.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Net.Json
{
    /// <summary>A named JSON value. GetValue gives an object's or array's children as a List&lt;JsonObject&gt;,
    /// a string as a string, null as null, and a number or boolean as its JSON text.</summary>
    public class JsonObject
    {
        private readonly object value;

        internal JsonObject(string name, JToken token)
        {
            Name = name;
            if (token is JObject)
            {
                List<JsonObject> children = new List<JsonObject>();
                foreach (JProperty property in ((JObject)token).Properties()) children.Add(new JsonObject(property.Name, property.Value));
                value = children;
            }
            else if (token is JArray)
            {
                List<JsonObject> children = new List<JsonObject>();
                foreach (JToken item in (JArray)token) children.Add(new JsonObject(null, item));
                value = children;
            }
            else if (token.Type == JTokenType.String) value = (string)token;
            else if (token.Type != JTokenType.Null) value = token.ToString(Formatting.None);
        }

        public string Name { get; private set; }
        public object GetValue() { return value; }
    }

    public class JsonTextParser
    {
        /// <summary>Parses JSON text; throws on text that is not JSON.</summary>
        public JsonObject Parse(string text)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return new JsonObject(null, JToken.ReadFrom(reader));
            }
        }
    }
}
