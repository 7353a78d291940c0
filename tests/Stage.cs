/*
 * Builds one test's environment and tears it down in reverse: a server app on a free loopback
 * port, loaded from seed.json; the process-wide HttpClient.DefaultProxy pointed at it; and an App
 * over a SQLite folder unique to this instance, signed in as a user unless 0 is passed. Because
 * the proxy is shared by the whole process, the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Chronos.Stubs;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Chronos.Tests
{
    /// <summary>
    /// One test's world: the server stand-in on a free loopback port with its seeded data, the
    /// app's calls sent to it through HttpClient.DefaultProxy, and an App on a fresh device folder.
    /// </summary>
    public sealed class Stage : IDisposable
    {
        /// <summary>
        /// Small fixed byte payload that the tests pass to the upload methods.
        /// </summary>
        public static readonly byte[] Photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
        public ServerState Server { get; }
        public PlatformHelper Device { get; }
        public App App { get; }
        public IGeneralService Service => App.GeneralService;
        readonly WebApplication _web;
        /// <summary>
        /// A GUID-named temp folder per Stage keeps each test's database and photos apart; Dispose
        /// deletes it.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "chronos-test-" + Guid.NewGuid().ToString("N"));

        public Stage(int user = 1001)
        {
            Server = ServerState.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            // Port 0 lets the OS choose a free port; the bound address is read back from Urls once
            // the app has started.
            _web = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" }, Server);
            _web.StartAsync().Wait();
            HttpClient.DefaultProxy = new WebProxy(_web.Urls.First());
            Device = new PlatformHelper(Path.Combine(_folder, "photos"));
            App = new App(new SQLiteHelperService(_folder), Device);
            // Passing 0 skips sign-in and leaves the app signed out.
            if (user != 0)
            {
                SignIn(user);
            }
        }

        public void SignIn(int user)
        {
            var auth = new AuthViewModel(App.AuthService, Service, Sync());
            // Takes the user's code from the seeded server data and fails the test if validation
            // is refused.
            Assert.True(auth.ValidateCode(user.ToString(), Server.Users.Single(u => u.Id == user).Code));
        }

        public ISyncService Sync()
        {
            return App.CreateSyncService();
        }

        public void StopServer()
        {
            _web.StopAsync().Wait();
        }

        public void Dispose()
        {
            // Stops the server, then closes the database before the folder and its files are
            // deleted.
            StopServer();
            App.Database.Close();
            Directory.Delete(_folder, true);
        }
    }
}
