/*
 * Listens on a fixed local port and runs a background thread that logs each request as one line,
 * asks the Reply callback what text to send back, and answers with the current Status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// Serves the replies a test gives on 127.0.0.1 and keeps each request as "METHOD path body".
/// </summary>
public sealed class TestServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public readonly List<string> Requests = new List<string>();

    public Func<string, string> Reply;

    public int Status = 200;

    public TestServer(Func<string, string> reply)
    {
        Reply = reply;
        listener.Prefixes.Add("http://127.0.0.1:18731/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch
            {
                // GetContext throws once Dispose closes the listener, and returning here is what
                // ends the serving thread.
                return;
            }
            string line = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd();
            // The test thread may read Requests while this thread adds to it, so readers need the
            // same lock.
            lock (Requests)
            {
                Requests.Add(line);
            }
            // Reply gets the logged line, for example "POST /items {"a":1}", so a test can answer
            // by method, path or body.
            byte[] data = Encoding.UTF8.GetBytes(Reply(line));
            // The status has to be set before the body is written, because the headers go out with
            // the first write.
            context.Response.StatusCode = Status;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
