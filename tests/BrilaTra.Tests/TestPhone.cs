using System;
using System.IO;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrilaTra.Tests
{
    /// <summary>
    /// One phone stand-in for the whole run, as the app has one process: Forms and the app's
    /// singletons are process-wide. It talks to one service replacement, started on a free port.
    /// </summary>
    public static class TestPhone
    {
        private static bool started;

        public static string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "brilatra-tests-" + Guid.NewGuid().ToString("N"));

        public static string ServiceUrl { get; private set; }

        public static void Init()
        {
            if (started)
                return;
            started = true;
            ServiceUrl = Server.Program.Start(0);
            Phone.Init(ServiceUrl, DataFolder);
        }

        /// <summary>
        /// Runs an action on the phone's main loop and lets the screen settle.
        /// </summary>
        public static void OnPhone(Action action)
        {
            Init();
            Phone.Loop.Enqueue(action);
            Phone.Loop.RunUntilIdle(100);
        }
    }
}
