using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

// The tests share one home folder (config.xml, work files) and the meter stand-in: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalriLin.Tests
{
    /// <summary>
    /// Before any test: a fresh home folder (config.xml, work files and the log go there) and the
    /// code page 1251 provider, as the program registers it at start.
    /// </summary>
    internal static class TestEnv
    {
        public static string Home;

        [ModuleInitializer]
        internal static void Init()
        {
            Home = Path.Combine(Path.GetTempPath(), "dalrilin-tests-" + Guid.NewGuid().ToString("N"));
            // The Personal folder is $HOME/Documents; .NET gives "" when it does not exist.
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
