// The start: Unity's part. Builds the scene named on the command line, runs its first frame, then
// reads one command a line from standard input (see Commands).
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.RegisterAll();
            string scene = args.Length > 0 ? args[0] : "SME_MainMenu";
            if (!Host.HasScene(scene))
            {
                Console.Error.WriteLine("Unknown scene " + scene + ". Scenes: " + string.Join(", ", Scenes.Names));
                return 1;
            }
            Host.LoadScene(scene);
            Host.RunFrame();
            Console.WriteLine("Scene " + scene + " running. Type 'help' for the commands.");
            Commands commands = new Commands();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                string output = commands.Execute(line);
                if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
            }
            return 0;
        }
    }
}
