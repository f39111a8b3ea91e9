/*
 * An exception for API calls that carries a status code, which stays Undefined until set. Get
 * lazily creates one static instance and returns that same object on every later call, so all
 * callers using Get share its StatusCode.
 */
using System;
using App.Persistence;

namespace TELRAVIO.ScenarioCloud
{
    [Mode(1)]
    [Level(0)]
    public class APIException : Exception
    {
        private static APIException Instance;

        public APIStatusCodes StatusCode { 
            get {
                return _StatusCode;
            }
            set {
                _StatusCode = value;
            }
        }

        public static APIException Get()
        {
            if (Instance == null)
            {
                Instance = new APIException();
            }

            return Instance;
        }

        private APIStatusCodes _StatusCode = APIStatusCodes.Undefined;

        public APIException() : base() { }
        public APIException(string message) : base(message) { }

        public enum APIStatusCodes
        {
            /// <summary>
            /// Undefined is -1, so Unauthorized is 0 and the rest count up in order to
            /// AcquireNewTokenFailure at 5.
            /// </summary>
            Undefined = -1,
            Unauthorized,
            Forbidden,
            NotFound,
            OK,
            ConnectionFailure,
            AcquireNewTokenFailure
        }
    }


}
