/*
 * Data classes shaped like the scenario cloud's API records: a patient overview with vitals and
 * attachment groups, plus the reference, asset, attachment and image types it points to. Nearly
 * every member is a public property over a private field with no checks, so any value, including
 * null, is stored as given. The only behavior is in two places. ReferencedAttachmentFile.ToHTML
 * turns an asset reference into an HTML link by resolving it through the ScenarioCloudManager
 * singleton's content manager and appending to a caller-owned StringBuilder. ReferencedImage can
 * be created directly from a URL string by implicit conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Security.Cryptography.X509Certificates;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Localization;


namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    /// <summary>
    /// Patient record for a scenario. heartRate and respirationRate are long, so they read 0 when
    /// never set. bloodPressure and spO2 are strings, kept exactly as supplied with no parsing or
    /// unit. Every reference-typed member stays null until assigned, so readers must check each
    /// one.
    /// </summary>
    public class PatientOverview
    {
        private Age _age;
        public Age age { get => this._age;  set => this._age = value; } 
        private string _allergies;
        public string allergies { get => this._allergies;  set => this._allergies = value; } 
        private string _bloodPressure;
        public string bloodPressure { get => this._bloodPressure;  set => this._bloodPressure = value; } 
        private ReferencedAttachmentGroup _clinicalFindings;
        public ReferencedAttachmentGroup clinicalFindings { get => this._clinicalFindings;  set => this._clinicalFindings = value; } 
        private ReferencedAttachmentGroup _diagnostics;
        public ReferencedAttachmentGroup diagnostics { get => this._diagnostics;  set => this._diagnostics = value; } 
        private string _gender;
        public string gender { get => this._gender;  set => this._gender = value; } 
        private long _heartRate;
        public long heartRate { get => this._heartRate;  set => this._heartRate = value; } 
        private string _heartRhythm;
        public string heartRhythm { get => this._heartRhythm;  set => this._heartRhythm = value; } 
        private Height _height;
        public Height height { get => this._height;  set => this._height = value; } 
        private string _immunizations;
        public string immunizations { get => this._immunizations;  set => this._immunizations = value; } 
        private string _majorSupport;
        public string majorSupport { get => this._majorSupport;  set => this._majorSupport = value; } 
        private ReferencedAttachmentGroup _medicalHistory;
        public ReferencedAttachmentGroup medicalHistory { get => this._medicalHistory;  set => this._medicalHistory = value; } 
        private string _name;
        public string name { get => this._name;  set => this._name = value; } 
        private ReferencedImage _patientPicture;
        public ReferencedImage patientPicture { get => this._patientPicture;  set => this._patientPicture = value; } 
        private ReferencedAttachmentGroup _providersOrders;
        public ReferencedAttachmentGroup providersOrders { get => this._providersOrders;  set => this._providersOrders = value; } 
        private string _race;
        public string race { get => this._race;  set => this._race = value; } 
        private string _religion;
        public string religion { get => this._religion;  set => this._religion = value; } 
        private long _respirationRate;
        public long respirationRate { get => this._respirationRate;  set => this._respirationRate = value; } 
        private string _spO2;
        public string spO2 { get => this._spO2;  set => this._spO2 = value; } 
        private Temperature _temperature;
        public Temperature temperature { get => this._temperature;  set => this._temperature = value; } 
        private Weight _weight;
        public Weight weight { get => this._weight;  set => this._weight = value; }
    }
}

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    /// <summary>
    /// Holds a min and max pair. Nothing enforces min &lt;= max, and both default to 0.
    /// </summary>
    public class Range
    {
        private long _min;
        public long min { get => this._min;  set => this._min = value; } 
        private long _max;
        public long max { get => this._max;  set => this._max = value; }
    }
}

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    /// <summary>
    /// Has the same members as ReferencedAsset, but the two classes are unrelated in code, so
    /// moving data between them means copying _type and _ref by hand.
    /// </summary>
    public class Reference
    {
        private string __type;
        public string _type { get => this.__type;  set => this.__type = value; } 
        private string __ref;
        public string _ref { get => this.__ref;  set => this.__ref = value; }
    }
}

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class ReferencedAsset
    {
        private string __type;
        public string _type { get => this.__type;  set => this.__type = value; } 
        private string __ref;
        public string _ref { get => this.__ref;  set => this.__ref = value; }
    }
}

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    /// <summary>
    /// Pairs a display title with the file it refers to. file may be null.
    /// </summary>
    public class ReferencedAttachment
    {
        private string __type;
        public string _type { get => this.__type;  set => this.__type = value; } 
        private ReferencedAttachmentFile _file;
        public ReferencedAttachmentFile file { get => this._file;  set => this._file = value; } 
        private string _title;
        public string title { get => this._title;  set => this._title = value; }
    }
}

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class ReferencedAttachmentFile
    {
        private ReferencedAsset _asset;
        public ReferencedAsset asset { get => this._asset;  set => this._asset = value; }
        
        /// <summary>
        /// Appends nothing unless both asset and asset._ref are set, so a bare file entry leaves sb
        /// unchanged. Otherwise the path is the StringTable.GetText194() text followed by _ref, for
        /// example that text followed by "x.pdf". It is resolved for this scenario by the content
        /// manager, and one link is appended around the resolved location.
        /// </summary>
        public void ToHTML(ScenarioSimplified scenario, StringBuilder sb)
        {
            if (asset != null && asset._ref != null)
            {
                var fileLocation = ScenarioCloudManager.Get()._ContentManager.GetScenarioFile(scenario, StringTable.GetText194() + asset._ref);
                // The visible link text is built from fileLocation: every occurrence of the
                // GetText194 text is replaced with the GetText0 text, the last path segment is
                // taken, and that name is HTML-encoded. The location itself is inserted into the
                // markup without encoding.
                var linkNet = StringTable.GetText201() + fileLocation + StringTable.GetText202() + WebUtility.HtmlEncode(Path.GetFileName(fileLocation.Replace(StringTable.GetText194(), StringTable.GetText0()))) + StringTable.GetText203();
                sb.Append(linkNet);
            }
        }
    }
}

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    /// <summary>
    /// Pairs a list of attachment files with two localized blocks. attachments may be null or
    /// empty, and each list entry may have a null asset. ToHTML skips entries like that.
    /// </summary>
    public class ReferencedAttachmentGroup
    {
        private List<ReferencedAttachmentFile> _attachments;
        public List<ReferencedAttachmentFile> attachments { 
            get => this._attachments;  
            set => this._attachments = value; 
        }
        
        private LocaleBlock _body;
        public LocaleBlock body { 
            get => this._body;  
            set => this._body = value; 
        }
        
        private LocaleBlock _text;
        public LocaleBlock text { 
            get => this._text;  
            set => this._text = value; 
        }
    }
}

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class ReferencedImage
    {
        private string __type;
        public string _type { get => this.__type;  set => this.__type = value; } 
        private ReferencedAsset _asset;
        public ReferencedAsset asset { get => this._asset;  set => this._asset = value; } 
        private string _url;
        public string url { get => this._url;  set => this._url = value; } 
        /// <summary>
        /// Lets a plain string be assigned where a ReferencedImage is expected. The result has only
        /// url set, with _type and asset left null. A null string still produces an object, not a
        /// null reference.
        /// </summary>
        public static implicit operator ReferencedImage(string anUrl) 
        { 
            return new ReferencedImage { url = anUrl }; 
        }
    }
}
