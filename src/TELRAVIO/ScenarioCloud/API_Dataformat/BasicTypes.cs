/*
 * Simple value holders: Age, Height and Weight each keep a whole number (long) together with a
 * free-form unit string, and Logo keeps a logo string with a name. They carry no JsonProperty
 * attributes, so Json.NET maps them by their lowercase property names, and nothing here checks or
 * converts units.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class Age
    {
        private long _age;
        public long age { get { return _age; } set { _age = value; } }
        private string _unit;
        public string unit { get { return _unit; } set { _unit = value; } }
    }

    public class Height
    {
        private long _height;
        public long height { get { return _height; } set { _height = value; } }
        private string _unit;
        public string unit { get { return _unit; } set { _unit = value; } }
    }

    public class Weight
    {
        private long _weight;
        public long weight { get { return _weight; } set { _weight = value; } }
        private string _unit;
        public string unit { get { return _unit; } set { _unit = value; } }
    }

    public class Logo
    {
        private string _logo;
        public string logo { get { return _logo; } set { _logo = value; } }
        private string _name;
        public string name { get { return _name; } set { _name = value; } }
    }
}
