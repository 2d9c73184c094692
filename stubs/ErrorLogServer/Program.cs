// Stand-in for the error-log API server, which can't be had: it appends each posted entry as a line
// to errorlogs.jsonl in the working folder, prints it, and answers with the entry's number.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ErrorLogServer
{
    class Program
    {
        const string LogFile = "errorlogs.jsonl";

        static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://localhost:5080/");
            listener.Start();
            int stored = File.Exists(LogFile) ? File.ReadAllLines(LogFile).Length : 0;
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                JObject answer = null;
                try
                {
                    JObject entry = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                    File.AppendAllText(LogFile, entry.ToString(Formatting.None) + Environment.NewLine);
                    Console.WriteLine($"{entry["logLevel"]} {entry["exceptionType"]}: {entry["errorMessage"]}");
                    answer = new JObject { ["id"] = ++stored };
                }
                catch (JsonReaderException)
                {
                    context.Response.StatusCode = 400;
                }
                context.Response.ContentType = "application/json";
                context.Response.Close(Encoding.UTF8.GetBytes(answer?.ToString(Formatting.None) ?? ""), false);
            }
        }
    }
}
