// Test helper: starts the stand-in server on a free loopback port and the game as the host does
// (its own scenes, its commands), and steps frames without waiting in real time.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public readonly int Port = FreePort();
    readonly WebApplication server;

    /// <summary>A new start of the game; with signIn it waits for the main menu.</summary>
    public Play(bool signIn = true, bool withServer = true)
    {
        // The server starts and stops off the game's main thread, whose context runs only in frames.
        if (withServer)
            server = Task.Run(() => NakamaStandIn.Start(Port)).Result;
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), $"ludo-test-prefs-{Port}.json"));
        PlayerPrefs.Reload();
        Engine.Reset();
        Scenes.Register("127.0.0.1", Port);
        SceneManager.LoadScene(0);
        if (signIn)
            Until(() => Engine.ActiveSceneIndex == 1 && Commands.Find("FirstMenu") != null);
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Runs frames that cover the given seconds of game time.</summary>
    public void Frames(float seconds, float dt = 0.05f)
    {
        for (float t = 0; t < seconds; t += dt)
            Engine.Frame(dt);
    }

    /// <summary>Runs frames until done holds, giving the network a moment between them.</summary>
    public void Until(Func<bool> done, float timeoutSeconds = 15)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > timeoutSeconds)
                throw new TimeoutException("the game did not get there in time");
            Engine.Frame(1f / 30f);
            Thread.Sleep(1);
        }
    }

    public T Await<T>(Task<T> task)
    {
        Until(() => task.IsCompleted);
        return task.GetAwaiter().GetResult();
    }

    public string Do(string command)
    {
        var output = new StringWriter();
        Commands.Run(command, output);
        Engine.Frame(1f / 30f);
        return output.ToString();
    }

    public string Show() => Do("show");

    public string Text(string name) => Commands.Find(name)?.GetComponent<TMPro.TMP_Text>()?.text;

    public bool Shown(string name) => Commands.Find(name) != null;

    // The game is closed from its scene and is back in the main menu.
    public void CloseGame()
    {
        Do("click CloseMatchButton");
        Do("click ConfirmClose");
        Until(() => Engine.ActiveSceneIndex == 1 && Shown("FirstMenu"));
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"));
        if (server != null)
            Task.Run(() => server.StopAsync()).Wait();
    }
}
