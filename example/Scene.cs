// The scene that the scripts expect, built in code as Unity would load it from the game's scene.
using UnityEngine;

public static class Scene
{
    // Four blank car prefabs, the fourth the ambulance; Light1..Light4, each with a Light; the AgentController.
    public static AgentController Agents(string uri)
    {
        // Each new GameObject joins Host.objects, so the scene must be built before Host.Load for
        // Awake and Start to reach it.
        AgentController controller = new GameObject("AgentController").AddComponent<AgentController>();
        controller.uri = uri;
        controller.agentPrefabList = new[] { new GameObject("Car1"), new GameObject("Car2"), new GameObject("Car3"), new GameObject("Ambulance") };
        for (int i = 1; i <= 4; i++)
            new GameObject("Light" + i).AddComponent<Light>();
        return controller;
    }

    // The Connection with eight vehicles and four traffic lights.
    public static Connection Connection(string url)
    {
        Connection connection = new GameObject("Connection").AddComponent<Connection>();
        connection.url = url;
        connection.vehicles = new GameObject[8];
        for (int i = 0; i < 8; i++)
            connection.vehicles[i] = new GameObject("Vehicle" + i);
        connection.trafficLights = new GameObject[4];
        for (int i = 0; i < 4; i++)
            connection.trafficLights[i] = TrafficLight("TrafficLight" + i);
        return connection;
    }

    // A traffic light whose Semaforos has its three lamps and its spotlight.
    public static GameObject TrafficLight(string name)
    {
        GameObject trafficLight = new GameObject(name), spotLight = new GameObject(name + " Spot");
        spotLight.AddComponent<Light>();
        Semaforos semaforos = trafficLight.AddComponent<Semaforos>();
        // Filled by reflection, as Unity fills serialized fields. The names must match the fields
        // of Semaforos, or SetField throws. The lamps go red, yellow, green.
        Host.SetField(semaforos, "colorLights", new[] { new GameObject(name + " Red"), new GameObject(name + " Yellow"), new GameObject(name + " Green") });
        Host.SetField(semaforos, "spotLight", spotLight);
        return trafficLight;
    }
}
