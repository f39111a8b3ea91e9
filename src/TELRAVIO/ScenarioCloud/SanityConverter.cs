/*
 * Reads a JSON file and walks its tree, replacing each object whose property named by
 * StringTable.GetText200() equals one of the given tag types with an HTML string that
 * SanityHtmlBuilder renders from that object. Convert parses the file and hands each top-level
 * child to ConvertPropValues, which recurses into every node it does not replace. Also declares
 * event arguments carrying a sign-in progress flag and user details.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sanity.Linq;
using Sanity.Linq.BlockContent;

namespace TELRAVIO.ScenarioCloud
{
    public class SanityConverter
    {
        public static JObject Convert(string src, List<string> tagtypes, string format, string locale)
        {
            var json = JObject.Parse(File.ReadAllText(src));
            foreach(var n in json.Children())
            {

                ConvertPropValues(n, tagtypes, format, locale);
            }
            return json;
        }
        private static void ConvertPropValues(JToken root, List<string> tagtypes, string format, string locale)
        {
            if (root.HasValues)
            {
                bool process = false;
                // Children are collected into a list first, so that replacing a descendant during
                // recursion does not change a collection that is still being enumerated.
                var children = new List<JToken>();
                foreach (var n in root.Children())
                {
                    //traverse the first level properties of the node
                    children.Add(n);
                    var property = n as JProperty;
                    //generate the HTML from blocks and replace this node
                    if (property !=null && property.Name == StringTable.GetText200())
                    {
                        foreach (var tagtype in tagtypes)
                        {
                            if(property.Value.ToString() == tagtype)
                            {
                                process = true;
                                break;
                            }
                        }
                    }
                    // A single matching property is enough, because the whole object is replaced.
                    if(process) break;
                }
                if (process)
                {
                    var o = root as JObject;
                    var htmlBuilder = new SanityHtmlBuilder(new SanityOptions());
                    // Blocks until the async build finishes, so the node can be swapped before the
                    // method returns.
                    string htmlContent = Task.Run(() => htmlBuilder.BuildAsync(o)).GetAwaiter().GetResult();
                    // The object becomes a plain string value, so nothing beneath it is visited.
                    root.Replace(new JValue(htmlContent));
                    return;
                }
                else
                {
                    // A JProperty's only child is its value, so this reaches nested objects and
                    // array items.
                    for (var i = 0; i < children.Count(); i++)
                    {
                        ConvertPropValues(children[i], tagtypes, format, locale);
                    }
                }
            }
        }
    }
    public class SigningInProgressEvntArgs : EventArgs
    {
        public bool isInProgress;
        public string UserName;
        public string EmailID;
    }
}
