using System;
using System.Diagnostics;
using System.IO;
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

        protected override void Dispose(bool disposing)
        {
            StopApps();
            base.Dispose(disposing);
        }
    }

    [CollectionDefinition("BackEnd")]
    public class BackEndCollection : ICollectionFixture<BackEndFactory>
    {
    }
}
