// What the tests share: the server stand-in on loopback, the log of the scene, and the frames that run it.
using System.Diagnostics;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public const string Server = "http://127.0.0.1:8586";
    static readonly StringWriter log = new StringWriter();

    /// <summary>
    /// This runs once per test run: the one server on 8586 serves every test, and its step keeps
    /// counting across them.
    /// </summary>
    static Play()
    {
        new SimulationServer("127.0.0.1", 8586).Start();
        // Debug.Log writes to Console, so the scripts' logs land here.
        Console.SetOut(log);
    }

    public static string[] Log => log.ToString().Split(Environment.NewLine);

    // A new scene of what build makes: loaded, then its frames run until done says so of the log, for ten seconds at most.
    public static void Run(Action build, Func<string[], bool> done)
    {
        Host.Clear();
        log.GetStringBuilder().Clear();
        build();
        Host.Load();
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
            Thread.Sleep(10);
            Host.Frame();
        }
        while (!done(Log));
    }

    public static System.Numerics.Vector3 Numerics(Vector3 v) => new System.Numerics.Vector3(v.x, v.y, v.z);

    // The object's +z, turned by its rotation, points along way.
    public static void AssertFaces(Transform transform, Vector3 way)
    {
        Quaternion r = transform.rotation;
        System.Numerics.Vector3 forward = System.Numerics.Vector3.Transform(System.Numerics.Vector3.UnitZ, new System.Numerics.Quaternion(r.x, r.y, r.z, r.w));
        // A zero way normalizes to NaN, so an object that didn't move fails this.
        Assert.True(System.Numerics.Vector3.Distance(forward, System.Numerics.Vector3.Normalize(Numerics(way))) < 0.01f, $"faces {forward}, goes {way}");
    }
}
