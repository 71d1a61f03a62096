// Test helper: loads a scene of the start in a fresh host, with its own data folder, and types
// commands into it as a user would.
using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class Play
    {
        public readonly Commands Commands = new Commands();

        public Play(string scene)
        {
            Host.Reset();
            Host.DataRoot = Path.Combine(Path.GetTempPath(), "sme-tests", Guid.NewGuid().ToString("N"));
            Scenes.RegisterAll();
            Host.LoadScene(scene);
            Host.RunFrame();
        }

        /// <summary>Vector3 equality as Unity's == has it (within 1e-5).</summary>
        public static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(expected == actual, "Expected " + expected + ", actual " + actual);
        }

        /// <summary>Runs the commands, one a line, and returns what the last one printed.</summary>
        public string Do(params string[] lines)
        {
            string output = null;
            foreach (string line in lines) output = Commands.Execute(line);
            return output;
        }
    }
}
