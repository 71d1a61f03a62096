// Test helper: the game's scene with the update server stand-in answering the game's URLs through
// the proxy setting, the Photon stand-in reset, and what the game logs captured.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;

#pragma warning disable SYSLIB0011 // the game's user data file is a BinaryFormatter file

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        protected static readonly string Levels = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../example/levels"));
        protected readonly StringWriter log = new StringWriter();
        readonly TextWriter console = Console.Out;
        protected UpdateServer server;
        protected Play play;

        protected MultiplayerHandler Handler { get { return MultiplayerHandler.Instance; } }

        protected GameTest()
        {
            Console.SetOut(log);
            PhotonHost.Reset();
        }

        public void Dispose()
        {
            Console.SetOut(console);
            if (server != null) server.Dispose();
            Environment.SetEnvironmentVariable("http_proxy", null);
        }

        /// <summary>The game starts with the proxy pointing its update URLs at the server.</summary>
        protected void StartGame()
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
            play = new Play("Game");
        }

        protected int Count(string text) { return Regex.Matches(log.ToString(), Regex.Escape(text)).Count; }

        /// <summary>The user data file of an earlier start.</summary>
        protected static void WriteUserData(params LevelData[] levels)
        {
            using (FileStream file = File.Create(Path.Combine(Application.persistentDataPath, "user.data")))
                new BinaryFormatter().Serialize(file, levels.ToList());
        }

        protected static List<LevelData> ReadUserData()
        {
            using (FileStream file = File.OpenRead(Path.Combine(Application.persistentDataPath, "user.data")))
                return (List<LevelData>)new BinaryFormatter().Deserialize(file);
        }
    }
}
