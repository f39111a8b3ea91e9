/*
 * One HttpListener on a fixed loopback port is started by the first Answer call and then serves
 * requests on a background loop for the rest of the run. Answers, Authorization and Posted are
 * keyed by the request path without its leading slash, the same form tests pass to Answer.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// The cloud API on this machine for the tests: answers each path with what a test set for it
/// (App.config points the library's API at it) and records the requests' Authorization headers.
/// </summary>
public static class Responder
{
    public const string BaseUrl = "http://127.0.0.1:47811/";
    /// <summary>
    /// Status and body per path; a later Answer for the same path replaces the earlier one.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Tuple<int, byte[]>> Answers = new ConcurrentDictionary<string, Tuple<int, byte[]>>();
    public static readonly ConcurrentDictionary<string, string> Authorization = new ConcurrentDictionary<string, string>();
    /// <summary>
    /// The last request body seen for each path, read as text.
    /// </summary>
    public static readonly ConcurrentDictionary<string, string> Posted = new ConcurrentDictionary<string, string>();
    private static HttpListener _listener;

    public static void Answer(string path, string body, int status = 200)
    {
        Answer(path, Encoding.UTF8.GetBytes(body), status);
    }

    public static void Answer(string path, byte[] body, int status = 200)
    {
        Start();
        Answers[path] = Tuple.Create(status, body);
    }

    private static void Start()
    {
        // Locking on Answers lets only one of several concurrent first calls create the listener.
        lock (Answers)
        {
            if (_listener != null)
            {
                return;
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // The loop serves one request at a time and never ends; each request overwrites the
            // header and body recorded for its path.
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context = _listener.GetContext();
                    string path = context.Request.Url.AbsolutePath.TrimStart('/');
                    Authorization[path] = context.Request.Headers["Authorization"];
                    Posted[path] = new StreamReader(context.Request.InputStream).ReadToEnd();
                    Tuple<int, byte[]> answer;
                    if (!Answers.TryGetValue(path, out answer))
                    {
                        // A path with no answer gets 404 and an empty body.
                        answer = Tuple.Create(404, new byte[0]);
                    }
                    context.Response.StatusCode = answer.Item1;
                    context.Response.OutputStream.Write(answer.Item2, 0, answer.Item2.Length);
                    context.Response.Close();
                }
            });
        }
    }
}
