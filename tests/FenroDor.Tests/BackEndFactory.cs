using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenroDor.Tests
{
    //  the back end as the program joins it, with its settings folder in a scratch place
    public class BackEndFactory : WebApplicationFactory<Program>
    {
        public BackEndFactory()
        {
            var scratch = Path.Combine(Path.GetTempPath(), "fenrodor-tests-" + Guid.NewGuid().ToString("N"));
            var config = Directory.CreateDirectory(Path.Combine(scratch, "home", "user", "config")).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }

        //  end every stand-in app that a test started
        public static void StopApps()
        {
            foreach (var app in Process.GetProcessesByName("Fenlebex"))
            {
                app.Kill();
                app.WaitForExit();
            }
        }

        //  the stand-in app is started on a background thread: wait a while for it
        public static bool WaitForApp()
        {
            for (var i = 0; i < 100 && Process.GetProcessesByName("Fenlebex").Length == 0; i++)
            {
                Thread.Sleep(100);
            }

            return Process.GetProcessesByName("Fenlebex").Length > 0;
        }

        public override async ValueTask DisposeAsync()
        {
            StopApps();
            await base.DisposeAsync();
        }
    }

    [CollectionDefinition("BackEnd")]
    public class BackEndCollection : ICollectionFixture<BackEndFactory>
    {
    }
}
