using System;
using System.IO;
using System.Linq;
using Player;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Repast.Tests
{
    /// <summary>
    /// Starts the game as the start program does, with the stand-in's world reset, and keeps what
    /// the game prints (log and analytics lines).
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "repast-tests");
        readonly TextWriter console = Console.Out;
        protected readonly StringWriter Log = new StringWriter();

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
            Console.SetOut(Log);
            Session.Start();
        }

        /// <summary>Runs the commands in order and returns what the last one printed.</summary>
        protected string Run(params string[] commands)
        {
            string result = "";
            foreach (var command in commands)
                result = Session.Run(command);
            return result;
        }

        protected string Show() => Session.Run("show");

        /// <summary>Plays from the start screen to the first scenario's map, tutorial skipped.</summary>
        protected void StartScenario(string title = "Vikings in Denmark")
        {
            Run("click Play", "click " + title, "click Start", "wait 3", "click Skip");
        }

        protected void AssertNoErrors() => Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));

        public void Dispose()
        {
            Console.SetOut(console);
        }
    }
}
