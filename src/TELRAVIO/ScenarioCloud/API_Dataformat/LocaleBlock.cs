/*
 * Reads localized rich-text blocks from JSON and renders them to HTML. LocalBlockSerializer,
 * attached to LocaleBlock, turns either a bare array or an object of per-language arrays into a
 * map from language key to a list of LocalBlockItemList entries, storing a bare array under "en".
 * getLanguageItem picks one list with fallbacks. ToHTML then walks that list, and each
 * LocalBlockItemList and nested LocalBlockItem appends to one shared StringBuilder in a fixed
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Localization;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    [JsonConverter(typeof(LocalBlockSerializer))]
    public class LocaleBlock
    {
        private Dictionary<string, List<LocalBlockItemList>> _map; // translation dictionary to the al arrays of documents depending on the translation
        public Dictionary<string, List<LocalBlockItemList>> map { get { return _map; } set { _map = value; } }

        /// <summary>
        /// The map is created here, so it is non-null unless the setter is given null.
        /// </summary>
        public LocaleBlock()
        {
            map = new Dictionary<string, List<LocalBlockItemList>>();
        }

        /// <summary>
        /// Copies every entry whose key does not start with StringTable.GetText195() into a new
        /// dictionary; the lists are the same objects, so editing them changes this block too.
        /// </summary>
        public Dictionary<string, List<LocalBlockItemList>> getTranslations()
        {
            Dictionary<string, List<LocalBlockItemList>> translations = new Dictionary<string, List<LocalBlockItemList>>();  
            foreach (KeyValuePair<string, List<LocalBlockItemList>> item in map)
            {
                // exclude type from translations
                if (!item.Key.StartsWith(StringTable.GetText195()))
                {
                    translations[item.Key] = item.Value;
                }
            }
            return translations;
        }

        /// <summary>
        /// Falls back in three steps: the requested language, then "en", then whichever list the
        /// dictionary enumerates first, returning null only when map is empty. For a map with "de"
        /// and "fr" asked for "it", both lookups fail and the first enumerated list is returned.
        /// Unlike LocaleString.getLanguageString, this last step does not skip the keys
        /// getTranslations excludes, and a null language makes TryGetValue throw.
        /// </summary>
        public List<LocalBlockItemList> getLanguageItem(string language)
        {
            List<LocalBlockItemList> result = null;
            if (!map.TryGetValue(language, out result) && !map.TryGetValue("en", out result))
            {
                if (map.Values.Count > 0)
                {
                    return map.Values.First<List<LocalBlockItemList>>();
                }
                return null;
            }
            return result;
        }

        /// <summary>
        /// Returns StringTable.GetText0() when no list is found; otherwise the result is the HTML
        /// of every entry in the chosen list, concatenated in list order.
        /// </summary>
        public string ToHTML(ScenarioSimplified scenario, string locale)
        {
            StringBuilder sb = new StringBuilder();
            List<LocalBlockItemList> items = getLanguageItem(locale);
            if (items == null)
            {
                return StringTable.GetText0();
            }
            foreach (LocalBlockItemList item in items)
            {
                item.ToHTML(scenario, sb);
            }
            return sb.ToString();
        }
    }

    public class LocalBlockSerializer : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }

        /// <summary>
        /// Any exception while reading is caught and yields null, so callers get a null LocaleBlock
        /// instead of an error.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                // A JSON null becomes a null block, not an empty one.
                if (reader.TokenType == JsonToken.Null)
                    return null;
                JToken jsonObject = JToken.Load(reader);    
                LocaleBlock entry = new LocaleBlock();
                List<LocalBlockItemList> objectMap = new List<LocalBlockItemList>();
                // The array form is always stored under "en"; the object branch below depends on
                // this to take each nested result out.
                entry.map["en"] = objectMap;
                
                if (jsonObject.Type == JTokenType.Array)
                {
                    foreach (JToken item in jsonObject.Children())
                    {
                        // Strings become entries with only value set; array elements that are
                        // neither strings nor objects are dropped.
                        if (item.Type == JTokenType.String)
                        {
                            objectMap.Add( new LocalBlockItemList() { value = item.ToObject<string>() });
                        }
                        else if (item.Type == JTokenType.Object)
                        {
                            LocalBlockItemList blockItem = new LocalBlockItemList();
                            JObject properties = item as JObject;
                            // Only properties whose names equal the three StringTable texts are
                            // read, filling items, content or file; any other property is ignored.
                            foreach (JToken prop in properties.Children())
                            {
                                if (prop is JProperty)
                                {
                                    if ((prop as JProperty).Name == StringTable.GetText196()) blockItem.items = (prop as JProperty).Value.ToObject<List<LocalBlockItemList.LocalBlockItem>>();
                                    if ((prop as JProperty).Name == StringTable.GetText197()) blockItem.content = (prop as JProperty).Value.ToObject<List<String>>();
                                    if ((prop as JProperty).Name == StringTable.GetText198()) blockItem.file = (prop as JProperty).Value.ToObject<ReferencedAttachmentFile>();
                                }
                            }
                            objectMap.Add(blockItem);
                        }
                    }
                }
                else if (jsonObject.Type == JTokenType.Object)
                {
                    // per-language form: each language's array is read as above
                    entry.map.Remove("en");
                    // Properties whose value is not an array are skipped. Each array goes through
                    // ToObject<LocaleBlock>(serializer), which runs this converter again on the
                    // array branch, and its "en" list is taken; if that inner call returns null,
                    // reading .map throws and the outer catch makes the whole result null. For
                    // {"de":[...],"en":[...]} the map ends with "de" and "en"; for {"de":"x"} it
                    // ends empty, so getLanguageItem returns null.
                    foreach (JProperty language in ((JObject)jsonObject).Properties().Where(p => p.Value.Type == JTokenType.Array))
                    {
                        entry.map[language.Name] = language.Value.ToObject<LocaleBlock>(serializer).map["en"];
                    }
                }
                // A top-level token that is neither an array nor an object gives a block with an
                // empty "en" list, which ToHTML renders as an empty string.
                return entry;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Json.NET does not call CanConvert when the converter comes from the attribute on
        /// LocaleBlock.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(string) || objectType == typeof(List<string>) || objectType == typeof(List<LocalBlockItemList.LocalBlockItem>));
        }
    }

    /// <summary>
    /// One entry of a block list; any mix of items, content, value and file may be set, and ToHTML
    /// renders whichever are non-null.
    /// </summary>
    public class LocalBlockItemList
    {
        public LocalBlockItemList() { }

        private string __type;
        public string _type { get { return __type; } set { __type = value; } }// For localized array this should always be block

        private List<LocalBlockItem> _items;
        // This is an internal structured rich text block
        // pressing enter will generate a new <paragraph/> entry
        public List<LocalBlockItem> items { get { return _items; } set { _items = value; } }

        private List<string> _content;
        // each Element is the plain string for <paragraph/>
        // the array can contain multiple 
        public List<string> content { get { return _content; } set { _content = value; } }

        private string _string;
        // The "string" item was introduced for localized arrays
        public string value { get { return _string; } set { _string = value; } }

        private ReferencedAttachmentFile _file;
        public ReferencedAttachmentFile file { get { return _file; } set { _file = value; } }


        /// <summary>
        /// Appends in the fixed order items, content, value, file. Content strings are HTML-encoded
        /// and joined with no separator, while value is appended as given.
        /// </summary>
        public void ToHTML(ScenarioSimplified scenario, StringBuilder sb)
        {
            if (items != null)
            {
                foreach (LocalBlockItem item in items)
                {
                    item.ToHTML(scenario, sb);
                }
            }
            if (content != null)
            {
                foreach (String item in content)
                {
                    sb.Append(System.Net.WebUtility.HtmlEncode(item));
                }
            }
            if (value != null)
            {
                sb.Append(value);
            }
            if(file != null)
            {
                file.ToHTML(scenario, sb);
            }
        }
    
        public class LocalBlockItem
        {
            public LocalBlockItem() { }
            private string __type;
            public string _type { get { return __type; } set { __type = value; } }// this is always block

            private string _title;
            public string title { get { return _title; } set { _title = value; } }

            private List<string> _body;
            public List<string> body { get { return _body; } set { _body = value; } }

            private ReferencedAttachmentFile _attachment;
            public ReferencedAttachmentFile attachment { get { return _attachment; } set { _attachment = value; } }

            /// <summary>
            /// When title is set, the output opens a div with class block and a header div holding
            /// the encoded title; the closing tag is added at the end only under the same
            /// condition, so the body and attachment sit inside the wrapper. Body strings are
            /// appended as given, and an attachment is rendered only when its asset is non-null.
            /// </summary>
            public void ToHTML(ScenarioSimplified scenario, StringBuilder sb)
            {
                if (title != null)
                {
                    sb.Append("<div class=\"block\"><div id=\"blockheader\">" + System.Net.WebUtility.HtmlEncode(title) + "</div>");
                }
                if (body != null)
                {
                    foreach (String item in body)
                    {
                        sb.Append(item);
                    }
                }
                if (attachment != null && attachment.asset != null)
                {
                    attachment.ToHTML(scenario, sb);
                }
                if (title != null)
                {
                    sb.Append("</div>");
                }
            }
        }
    }
}
