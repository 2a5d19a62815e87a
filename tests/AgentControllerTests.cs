using System.Text.Json;
using UnityEngine;

public class AgentControllerTests
{
    /// <summary>
    /// Instantiate appends "(Clone)" to the name, so this keeps the spawned agents and drops the
    /// prefabs, lights and controller.
    /// </summary>
    static GameObject[] Clones() => Host.objects.Where(o => o.name.EndsWith("(Clone)")).ToArray();

    [Fact]
    public void SpawnsOneAgentPerCarTheAmbulanceFromItsOwnPrefab()
    {
        Play.Run(() => Scene.Agents(Play.Server), log => Clones().Length > 0);
        GameObject[] clones = Clones();
        Assert.Equal(8, clones.Length);
        Assert.Single(clones, c => c.name == "Ambulance(Clone)");
        Assert.All(clones, c => Assert.Contains(c.name, new[] { "Car1(Clone)", "Car2(Clone)", "Car3(Clone)", "Ambulance(Clone)" }));
    }

    [Fact]
    public void MovesEachCarFromWhereItSpawnedFacingItsWay()
    {
        Dictionary<GameObject, Vector3> spawned = null;
        Play.Run(() => Scene.Agents(Play.Server).timeToUpdate = 0.2f, log =>
        {
            // The positions are taken in the first frame that has clones, so they are where each
            // agent spawned.
            if (spawned == null && Clones().Length > 0)
                spawned = Clones().ToDictionary(c => c, c => c.transform.localPosition);
            return log.Count(l => l.StartsWith("{\"positions\"")) >= 6;
        });
        Assert.Equal(8, spawned.Count);
        foreach ((GameObject car, Vector3 spawn) in spawned)
        {
            // Each server step moves every car 1.5 along its own lane, so a gap of more than 1
            // shows that the car took up at least one later position.
            Assert.True(Play.Numerics(car.transform.localPosition - spawn).Length() > 1, car.name + " stayed where it spawned");
            Play.AssertFaces(car.transform, car.transform.localPosition - spawn);
        }
    }

    [Fact]
    public void ColoursEachLightByTheStateOfItsOwnId()
    {
        Dictionary<string, Color> colours = new Dictionary<string, Color> { ["g"] = Color.green, ["y"] = Color.yellow, ["r"] = Color.red };
        Play.Run(() => Scene.Agents(Play.Server).timeToUpdate = 0.2f, log =>
        {
            // GetLightData logs the answer, then the ids of its lights.
            int ids = Array.LastIndexOf(log, "0");
            // A result of -1 means no id has been logged yet; 0 would leave no answer line before
            // it, so both are skipped.
            if (ids > 0)
                foreach (JsonElement light in JsonDocument.Parse(log[ids - 1]).RootElement.GetProperty("lightStates").EnumerateArray())
                {
                    // The server's light ids start at 0 and the scene's lights at Light1, so id 2
                    // must colour Light3.
                    Light scene = GameObject.Find("Light" + (int.Parse(light.GetProperty("lightId").GetString()) + 1)).GetComponent<Light>();
                    Assert.Equal(colours[light.GetProperty("state").GetString()], scene.color);
                }
            // The loop ends once "0" has been logged eight times, so about eight light answers
            // have been checked.
            return log.Count(l => l == "0") >= 8;
        });
    }

    [Fact]
    public void LogsAFailedRequestSpawnsNothingAndAsksAgain()
    {
        // The log holds "Starting...", then what follows it; the server comes up only once the start and the next cars and lights have failed.
        bool up = false;
        Play.Run(() => Scene.Agents("http://127.0.0.1:8587").timeToUpdate = 0.2f, log =>
        {
            if (!up && log.Count(l => l.Contains("Connection refused")) == 3)
            {
                // log[1] is the line after "Starting...", so the very first request must already
                // have failed.
                Assert.Contains("Connection refused", log[1]);
                Assert.Empty(Clones());
                // The up flag makes the server start only once; the test then ends only if the
                // controller asks again and spawns clones.
                new SimulationServer("127.0.0.1", 8587).Start();
                up = true;
            }
            return Clones().Length > 0;
        });
    }
}
