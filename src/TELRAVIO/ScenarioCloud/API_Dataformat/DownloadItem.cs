/*
 * Describes one file to move during a sync: its URL, local path, expected size and MD5 text, with
 * size and MD5 defaulting to 0 and null.
 */
using System;
using Localization;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    //This is used for downloading or uploading multiple files in the sync
    public class DownloadItem
    {
        private string _url;
        public string URL { get { return _url; } set { _url = value; } }

        private string _localFile;
        public string LocalFile { get { return _localFile; } set { _localFile = value; } }

        private long _size;
        public long Size { get { return _size; } set { _size = value; } }

        private string _md5;
        public string MD5 { get { return _md5; } set { _md5 = value; } }

        public DownloadItem(string url, long size = 0, string md5 = null)
        {
            Size = size;
            MD5 = md5;
            URL = url;
            // The local path is StringTable.GetText194() followed by the last segment of the URL's
            // path, so a query string is dropped; new Uri throws for a relative or malformed url.
            LocalFile = StringTable.GetText194() + System.IO.Path.GetFileName(new Uri(url).LocalPath);
        }
    }
}
