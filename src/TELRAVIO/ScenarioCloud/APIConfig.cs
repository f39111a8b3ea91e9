/*
 * Mutable holder for two base addresses, one for images and one for files. Each property only
 * reads or writes its backing field with no checks, so both are null until set.
 */
using App.Persistence;

namespace TELRAVIO.ScenarioCloud
{
    [Mode(1)]
    [Level(0)]
    public class APIConfig
    {
        private string _imageBaseUrl;
        private string _fileBaseUrl;

        public string imageBaseUrl
        {
            get {
                return _imageBaseUrl;
            }
            set {
                _imageBaseUrl = value;
            }
        }

        public string fileBaseUrl
        {
            get
            {
                return _fileBaseUrl;
            }
            set
            {
                _fileBaseUrl = value;
            }
        }
    }
}
