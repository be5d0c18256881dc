// Stand-in for the bug-report server: accepts the game's multipart form POST and keeps each report in its own folder.
// Usage: BugReportReceiver [port] [folder]   (or env BUG_REPORT_PORT, BUG_REPORT_DIR; defaults 8765, ./bug-reports)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class Program
{
    private static int count;

    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : (Environment.GetEnvironmentVariable("BUG_REPORT_PORT") ?? "8765");
        string folder = Path.GetFullPath(args.Length > 1 ? args[1] : (Environment.GetEnvironmentVariable("BUG_REPORT_DIR") ?? "bug-reports"));
        Directory.CreateDirectory(folder);

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Receiving bug reports on http://127.0.0.1:" + port + "/ into " + folder);

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            int status;
            string answer;
            try
            {
                status = Receive(context.Request, folder, out answer);
            }
            catch (Exception e)
            {
                status = 500;
                answer = e.Message;
            }
            byte[] body = Encoding.UTF8.GetBytes(answer + "\n");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + status + " " + answer);
        }
    }

    private static int Receive(HttpListenerRequest request, string folder, out string answer)
    {
        string contentType = request.ContentType ?? "";
        int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (request.HttpMethod != "POST" || !contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || b < 0)
        {
            answer = "Expected a multipart/form-data POST.";
            return 400;
        }
        string boundary = contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');

        byte[] body;
        using (MemoryStream memory = new MemoryStream())
        {
            request.InputStream.CopyTo(memory);
            body = memory.ToArray();
        }

        count++;
        string reportFolder = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + count);
        Directory.CreateDirectory(reportFolder);

        Dictionary<string, string> fields = new Dictionary<string, string>();
        Dictionary<string, string> files = new Dictionary<string, string>();
        byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
        int pos = IndexOf(body, delimiter, 0);
        while (pos >= 0)
        {
            int start = pos + delimiter.Length;
            if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
            {
                break;
            }
            int next = IndexOf(body, delimiter, start);
            if (next < 0)
            {
                break;
            }
            start += 2;                                  // CRLF after the delimiter
            int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
            int dataStart = headerEnd + 4;
            int dataLength = next - 2 - dataStart;       // CRLF before the next delimiter
            string name = HeaderParameter(headers, "name");
            string fileName = HeaderParameter(headers, "filename");
            if (fileName == null)
            {
                fields[name] = Encoding.UTF8.GetString(body, dataStart, dataLength);
            }
            else
            {
                string saved = Path.GetFileName(fileName);
                if (saved == "" || saved == "fields.json" || File.Exists(Path.Combine(reportFolder, saved)))
                {
                    saved = name + "_" + saved;
                }
                File.WriteAllBytes(Path.Combine(reportFolder, saved), body.AsSpan(dataStart, dataLength).ToArray());
                files[name] = saved;
            }
            pos = next;
        }

        Dictionary<string, object> report = new Dictionary<string, object>();
        report["fields"] = fields;
        report["files"] = files;
        File.WriteAllText(Path.Combine(reportFolder, "fields.json"), JsonSerializer.Serialize(report, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        answer = "Report received: " + Path.GetFileName(reportFolder);
        return 200;
    }

    private static string HeaderParameter(string headers, string parameter)
    {
        foreach (string part in headers.Split(';', '\r', '\n'))
        {
            string p = part.Trim();
            if (p.StartsWith(parameter + "=", StringComparison.OrdinalIgnoreCase))
            {
                return p.Substring(parameter.Length + 1).Trim('"');
            }
        }
        return null;
    }

    private static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        int i = data.AsSpan(from).IndexOf(pattern);
        return i < 0 ? -1 : from + i;
    }
}
