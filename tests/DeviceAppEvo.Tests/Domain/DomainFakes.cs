/*
 * Builds the test dependency-injection container with the database, settings, devices and export
 * modules plus any extra modules a test passes in. It then registers per-call instances on the
 * underlying Unity container: two SQLite file paths in a new temporary folder, a clock fixed at
 * one instant, in-memory XML and template documents, and a localizer that returns each key in
 * brackets. Because each call gets its own folder, every container starts on fresh database files.
 * FreePort hands out loopback ports for the network tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DeviceAppEvo.Tests.Libs;
using Dorrivan.DeviceAppEvo.Database;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Export;
using Dorrivan.DeviceAppEvo.Settings;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Unity;

namespace DeviceAppEvo.Tests.Domain
{
    /// <summary>Test helpers: the domain modules on SQLite files in a new temporary folder, with the documents they read.</summary>
    internal static class DomainData
    {
        /// <summary>
        /// The one instant the Clock reports; tests compare against it, e.g. a device Timestamp, or
        /// the file name part 20240305_140709 and the text 05.03.2024 14:07:09 in the seal check
        /// export.
        /// </summary>
        public static readonly DateTime Now = new DateTime(2024, 3, 5, 14, 7, 9);

        public static IContainerExtension Load(params IModule[] modules)
        {
            // CreateTempSubdirectory makes a uniquely named folder on each call, so databases
            // never carry over from one test to the next.
            var folder = Directory.CreateTempSubdirectory().FullName;
            var container = Modules.Load(new IModule[] { new DatabaseModule(), new SettingsModule(), new DevicesModule(), new ExportModule() }
                .Concat(modules).ToArray());
            // The cast holds only for the Prism Unity container that Modules.Load returns here;
            // any other container type throws InvalidCastException.
            var unity = ((UnityContainerExtension)container).Instance;
            unity.RegisterInstance("DataDatabaseFile", Path.Combine(folder, "data.db3"));
            unity.RegisterInstance("SettingsDatabaseFile", Path.Combine(folder, "settings.db3"));
            unity.RegisterInstance<IFileManager>(new FileManager());
            unity.RegisterInstance<ITimestampProvider>(new Clock());
            // Default settings document: no service contact, notifications off and first launch
            // on; StorageTests expects NotificationsEnabled to be false on a fresh load.
            unity.RegisterInstance<IXDocumentProvider>("SettingsResourceDocument", new XmlDocumentProvider(
                "<Settings><ServiceContact null='true'/><NotificationsEnabled value='false'/><IsFirstLaunch value='true'/></Settings>"));
            // Maps the shorthands 41-B and 10E-DTA to device type names for the shorthand parser.
            unity.RegisterInstance<IXDocumentProvider>("DeviceMappings", new XmlDocumentProvider(
                "<Mappings><Device shorthand='41-B' type='Vacuklav 41 B+ Evolution'/><Device shorthand='10E-DTA' type='MELAtherm 10 Evolution'/></Mappings>"));
            // The export template; with KeyLocalizer below, {{L:SealCheck}} renders as
            // [SealCheck], which the seal check archive test expects in the HTML.
            unity.RegisterInstance<IStringDocumentProvider>("SealCheckTemplate", new TextDocument(
                "<h1>{{L:SealCheck}}</h1><p>{{DeviceDesignation}} {{DateRecordedDisplay}} {{ImageSource}}</p>"));
            unity.RegisterInstance<ITextLocalizer>(new TextLocalizer(new LocalizableFieldFactory(new KeyLocalizer())));
            return container;
        }

        /// <summary>A loopback port that nothing listens on at the moment.</summary>
        public static int FreePort(SocketType socketType)
        {
            using var socket = new Socket(AddressFamily.InterNetwork, socketType, socketType == SocketType.Stream ? ProtocolType.Tcp : ProtocolType.Udp);
            // Port 0 lets the system choose a free port; the socket is closed when the method
            // returns, so the caller binds that port afterwards.
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }
    }

    /// <summary>
    /// Makes every timestamp the code takes equal to DomainData.Now, so stored values and file
    /// names are predictable.
    /// </summary>
    internal class Clock : ITimestampProvider
    {
        public DateTime GetTimestamp() => DomainData.Now;
    }

    /// <summary>Gives each text key back in brackets.</summary>
    internal class KeyLocalizer : IStringLocalizer
    {
        public string GetString(string key) => $"[{key}]";
    }

    /// <summary>
    /// Serves a fixed string as a document; CopyToFolder throws, so any code path that tries to
    /// copy this document fails at once.
    /// </summary>
    internal class TextDocument : IStringDocumentProvider
    {
        private readonly string _text;

        public TextDocument(string text) => _text = text;

        public string GetStringDocument() => _text;

        public void CopyToFolder(string folder, bool overwrite) => throw new NotSupportedException();
    }
}
