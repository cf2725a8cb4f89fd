// Stand-in program for the cloud services the app talks to (Google sign-in and Drive, Azure Mobile App, the send-mail
// function, the manuals and tutorials downloads); see Server.cs.
//
// Usage: dotnet run --project stubs/CloudServer -- [--port N] [--data DIR] [--state DIR] [--upload-delay MS]
//   --port N     port on 127.0.0.1 (default 8765); 0 takes a free one.
//   --data DIR   read-only data: DeviceErrors.json, manuals/, tutorials/ (default: CloudServerData next to the program,
//                copied from stubs/CloudServer/data).
//   --state DIR  what the server keeps: drive/ (the Drive files) and outbox.txt (one JSON line per sent mail)
//                (default: CloudServerState in the current folder).
//   --upload-delay MS  each uploaded chunk (256 KiB) takes this long, as over a slow line (default 0).
// Routes below http://127.0.0.1:N/ (the addresses to configure in the app):
//   GET  oauth2/auth, POST oauth2/token                     OAuth2AuthEndpoint, OAuth2TokenEndpoint
//   drive/v3/files..., upload/drive/v3/files...             GoogleDriveApiUrl = http://127.0.0.1:N/
//   GET  tables/DeviceError?$skip=&$top=                    AzureAppUri = http://127.0.0.1:N/
//   POST api/SendMail                                       AzureSendMailFunctionAddress
//   GET  manuals/<file>, tutorials/<file>                   manuals and tutorials downloader addresses
// Runs until stopped (Ctrl+C).
using System;
using System.IO;
using System.Threading;

namespace CloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 8765;
            var data = Path.Combine(AppContext.BaseDirectory, "CloudServerData");
            var state = Path.GetFullPath("CloudServerState");
            var uploadDelay = 0;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = Path.GetFullPath(args[i + 1]); break;
                    case "--state": state = Path.GetFullPath(args[i + 1]); break;
                    case "--upload-delay": uploadDelay = int.Parse(args[i + 1]); break;
                    default: throw new ArgumentException($"Unknown option {args[i]}.");
                }
            }

            using (var server = new Server(data, state, port) { UploadDelay = TimeSpan.FromMilliseconds(uploadDelay) })
            {
                server.Start();
                Console.WriteLine($"Cloud stand-in on {server.BaseUrl} (data {data}, state {state}). Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
