using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Construction.Tests
{
    /// <summary>
    /// Starts the example's sample scene for each test, captures what it prints and deletes its save file when done.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly SampleScene Scene;
        protected readonly StringWriter Output = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private readonly string _savePath = Path.Combine(Path.GetTempPath(), $"construction-test-{Guid.NewGuid()}.save");

        protected SceneTest()
        {
            Console.SetOut(Output);
            Scene = SampleScene.Start(_savePath);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Runs example commands, each followed by its frames.
        /// </summary>
        protected void Run(params string[] p_commands)
        {
            foreach (string command in p_commands)
            {
                Program.Run(Scene, command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
        }

        protected static void Frames(int p_count)
        {
            for (int i = 0; i < p_count; i++)
            {
                EngineLoop.RunFrame();
            }
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Console.SetOut(_console);
            File.Delete(_savePath);
        }
    }
}
