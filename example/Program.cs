// The game's host: it does Unity's part on the stand-in engine. It registers the scenes, loads the
// loading scene, runs about 60 frames a second and runs a player's typed commands, one a frame.
// Usage: dotnet run --project example [-- --port N]   (or NAKAMA_PORT; the server is on 127.0.0.1)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = int.Parse(Environment.GetEnvironmentVariable("NAKAMA_PORT") ?? "7350");
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--port")
                port = int.Parse(args[i + 1]);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Scenes.Register("127.0.0.1", port);
        SceneManager.LoadScene(0);
        const float frame = 1f / 60f;
        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (!Engine.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            if (now >= waitUntil && lines.TryTake(out var line))
            {
                float wait = Commands.Run(line, Console.Out);
                if (wait < 0)
                    return;
                waitUntil = now + wait;
            }
            if (lines.IsCompleted && now >= waitUntil)
                return;
            Thread.Sleep(Math.Max(0, (int)((last + frame - clock.Elapsed.TotalSeconds) * 1000)));
        }
    }
}
