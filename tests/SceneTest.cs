using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Construction.Tests
{
    /// <summary>
    /// Starts the example's sample scene for each test and captures what it prints.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly SampleScene Scene;
        protected readonly StringWriter Output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        protected SceneTest()
        {
            Console.SetOut(Output);
            Scene = SampleScene.Start(Path.Combine(Path.GetTempPath(), $"construction-test-{Guid.NewGuid()}.save"));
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
        }
    }
}
