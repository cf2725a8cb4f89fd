using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeviceAppEvo.Tests.Libs;
using Dorrivan.Libs.App.Azure;
using Dorrivan.Libs.App.Azure.Contracts;
using Dorrivan.Libs.App.Core;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Prism.Ioc;
using Unity;
using Xunit;

namespace DeviceAppEvo.Tests.Platform
{
    public class AzureTests : IDisposable
    {
        private const int RowsOnServer = 60;
        private readonly HttpListener _server = new HttpListener();
        private readonly List<string> _requests = new List<string>();
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string _uri;

        public AzureTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _uri = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _server.Prefixes.Add(_uri);
            _server.Start();
            _ = ServeDeviceErrors();
        }

        /// <summary>The backend's table: rows $skip to $skip + $top of its device errors, an empty page past the end.</summary>
        private async Task ServeDeviceErrors()
        {
            while (true)
            {
                var context = await _server.GetContextAsync();
                var query = context.Request.QueryString;
                lock (_requests) _requests.Add(context.Request.Url.AbsolutePath);
                var skip = int.Parse(query["$skip"]);
                var rows = Enumerable.Range(skip, Math.Clamp(RowsOnServer - skip, 0, int.Parse(query["$top"])))
                    .Select(i => new { id = i.ToString(), ErrorCode = "E" + i, Language = "de", deleted = false });
                var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rows));
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _server.Close();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task Sync_pulls_every_page_into_the_local_store_that_GetData_reads()
        {
            var container = Modules.Load(new AzureModule());
            var unity = ((IContainerExtension<IUnityContainer>)container).Instance;
            unity.RegisterInstance("AzureAppUri", _uri);
            var store = new MobileServiceSQLiteStore(Path.Combine(_folder, "azure_local.sqlite"));
            store.DefineTable<DeviceError>();
            container.RegisterInstance<IMobileServiceLocalStore>(store);

            await container.Resolve<IAzureDataService<DeviceError>>().Sync();
            var errors = (await container.Resolve<IAzureDataService<DeviceError>>().GetData()).ToList();

            Assert.Equal(RowsOnServer, errors.Count);
            Assert.Equal("E59", errors.Single(e => e.Id == "59").ErrorCode);
            Assert.All(_requests, path => Assert.Equal("/tables/DeviceError", path));
        }
    }
}
