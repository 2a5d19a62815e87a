// The start: plays Unity's part as the host. It starts the simulation server stand-in on this machine,
// builds the scene, runs the frames and once a second prints what the scene shows.
// Arguments: the port (8585) and the seconds to run (12).
using System.Diagnostics;
using UnityEngine;

int port = args.Length > 0 ? int.Parse(args[0]) : 8585;
// Only whole seconds are run, so 12.5 runs twelve.
double seconds = args.Length > 1 ? double.Parse(args[1]) : 12;
string server = "http://127.0.0.1:" + port;
new SimulationServer("127.0.0.1", port).Start();
Scene.Agents(server).timeToUpdate = 1;
Connection connection = Scene.Connection(server + "/mesa");
connection.timeToUpdate = 1;
Host.Load();
Stopwatch clock = Stopwatch.StartNew();
for (int second = 1; second <= seconds; second++)
{
    // Frames run about every 15 ms until the clock reaches this second, so each report comes after
    // a second of real time.
    while (clock.Elapsed.TotalSeconds < second)
    {
        Host.Frame();
        Thread.Sleep(15);
    }
    Console.WriteLine("== second " + second);
    foreach (GameObject agent in Host.objects.Where(o => o.name.EndsWith("(Clone)")))
        Console.WriteLine($"agent {agent.name} at {agent.transform.localPosition} heading {2 * Math.Atan2(agent.transform.rotation.y, agent.transform.rotation.w) * 180 / Math.PI:0}°");
    for (int i = 1; i <= 4; i++)
        Console.WriteLine($"Light{i}: {GameObject.Find("Light" + i).GetComponent<Light>().color}");
    foreach (GameObject vehicle in connection.vehicles)
        Console.WriteLine($"{vehicle.name} at {vehicle.transform.localPosition}");
    foreach (GameObject trafficLight in connection.trafficLights)
        Console.WriteLine($"{trafficLight.name}: {trafficLight.GetComponent<Semaforos>().color}");
}
