// Stand-in for the Sanity.Linq package, which no registry here serves (see README): the two types
// that SanityConverter calls. It renders one portable-text block (its style, its spans' text and
// their strong/em marks) as HTML, and completes at once.
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Sanity.Linq
{
    public class SanityOptions
    {
    }
}

namespace Sanity.Linq.BlockContent
{
    public class SanityHtmlBuilder
    {
        public SanityHtmlBuilder(SanityOptions options)
        {
        }

        public Task<string> BuildAsync(object content)
        {
            JObject block = content as JObject ?? JObject.FromObject(content);
            string style = (string)block["style"];
            string tag = string.IsNullOrEmpty(style) || style == "normal" ? "p" : style;

            var html = new StringBuilder();
            html.Append('<').Append(tag).Append('>');
            if (block["children"] is JArray children)
            {
                foreach (JToken span in children)
                {
                    var text = new StringBuilder(WebUtility.HtmlEncode((string)span["text"] ?? string.Empty));
                    if (span["marks"] is JArray marks)
                    {
                        foreach (JToken mark in marks)
                        {
                            string markTag = (string)mark;
                            if (markTag == "strong" || markTag == "em")
                            {
                                text.Insert(0, "<" + markTag + ">").Append("</" + markTag + ">");
                            }
                        }
                    }
                    html.Append(text);
                }
            }
            html.Append("</").Append(tag).Append('>');
            return Task.FromResult(html.ToString());
        }
    }
}
