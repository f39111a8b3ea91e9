/*
 * Holds a file's name, filesize and checksum, with the checksum kept both as a string and as a
 * ReferencedAttachmentFile; the properties are plain get/set with no checks, and Json.NET maps
 * them by their lowercase names.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class FileWithChecksum
    {
        private string _checksum;
        public string checksum { get { return _checksum; } set { _checksum = value; } }
        private ReferencedAttachmentFile _checksumFile;
        public ReferencedAttachmentFile checksumFile { get { return _checksumFile; } set { _checksumFile = value; } }
        private long _filesize;
        public long filesize { get { return _filesize; } set { _filesize = value; } }
        private string _name;
        public string name { get { return _name; } set { _name = value; } }
    }
}
