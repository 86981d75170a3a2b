using System.Text;
using Xunit;

// Tests share the console, the engine stand-in's static state and environment variables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    /// <summary>
    /// Captures what is written to the console while it is alive.
    /// </summary>
    internal sealed class ConsoleCapture : IDisposable
    {
        private readonly TextWriter _previous = Console.Out;
        private readonly StringWriter _writer = new StringWriter();

        public ConsoleCapture()
        {
            Console.SetOut(TextWriter.Synchronized(_writer));
        }

        public string Text => _writer.ToString();

        public void Dispose()
        {
            Console.SetOut(_previous);
        }
    }

    /// <summary>
    /// A fresh folder under the temp path, deleted at the end.
    /// </summary>
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string Combine(params string[] parts) => System.IO.Path.Combine(new[] { Path }.Concat(parts).ToArray());

        public void Dispose()
        {
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }

    internal static class Wait
    {
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < deadline)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// The call's result, failing the test when the call does not return within five seconds
        /// (a loop that never ends keeps running on its task, but the test goes on).
        /// </summary>
        public static T Returns<T>(Func<T> call, string name)
        {
            var task = Task.Run(call);
            Assert.True(task.Wait(5000), name + " never returns");
            return task.Result;
        }
    }
}
