/*
 * Drives the scene from a simulation server: on start it requests the init route, then fetches car
 * positions and traffic-light states as JSON, and repeats both fetches each time a countdown of
 * timeToUpdate seconds runs out. The first successful car fetch spawns one prefab per car. Later
 * fetches shift each car's last position into CarsPrevPositions and store the new one in
 * CarsCurrPositions. Every frame, Update moves and turns each tracked car by interpolating between
 * those two dictionaries with dt, the fraction of the interval elapsed. The updated flag, set when
 * requests complete, is what lets the countdown run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// JsonUtility fills these public fields from JSON keys of the same name, so carId, x, y, z and
/// ambulance must match the server's field names exactly.
/// </summary>
[System.Serializable]
public class CarData
{
    public string carId;
    public float x, y, z;
    public bool ambulance;
    public CarData(string carId, float x, float y, float z, bool ambulance) //Se necesita un constructor en la clase para que FromJson no me marque error
    {
        this.carId = carId;
        this.x = x;
        this.y = y;
        this.z = z;
        this.ambulance = ambulance;
    }
}

/// <summary>
/// One light's entry; GetLightData acts only on lightId values "0" to "3" and state values "g", "y"
/// and "r", and leaves any other value untouched.
/// </summary>
[System.Serializable]
public class LightData
{
    public string lightId;
    public string state;
    public LightData(string lightId, string state) //Se necesita un constructor en la clase para que FromJson no me marque error
    {
        this.lightId = lightId;
        this.state = state;
    }
}

/// <summary>
/// Wrapper matching a JSON object whose "positions" key holds the car array, since JsonUtility
/// cannot parse a bare top-level array.
/// </summary>
[System.Serializable]
public class CarsData
{
    public List<CarData> positions;

    public CarsData() => positions = new List<CarData>();

}

/// <summary>
/// Same wrapper role for the "lightStates" array of the light reply.
/// </summary>
[System.Serializable]
public class LightsData
{
    public List<LightData> lightStates;

    public LightsData() => lightStates = new List<LightData>();

}

public class AgentController : MonoBehaviour
{
    public string uri = "https://simulation-server.example";

    CarsData CarsData; //Es atributo y a la vez es el objeto (aunque por convención los objetos son lowercase)
    LightsData lightsData;

    /// <summary>
    /// Keyed by carId: Prev holds the position each car is interpolated from, Curr the one it moves
    /// toward.
    /// </summary>
    Dictionary<string, Vector3> CarsPrevPositions, CarsCurrPositions;

    public GameObject[] agentPrefabList;
    /// <summary>
    /// Spawned car objects by carId, filled only on the first successful car fetch.
    /// </summary>
    Dictionary<string, GameObject> agents;

    /// <summary>
    /// Seconds between refreshes; also the span over which each car travels from its previous to
    /// its current position.
    /// </summary>
    public float timeToUpdate = 5.0f;
    /// <summary>
    /// timer counts down from timeToUpdate; dt is the interpolation factor Update derives from it.
    /// </summary>
    private float timer, dt;
    /// <summary>
    /// started becomes true after the first successful car fetch and switches GetCarsData from
    /// spawning to updating; updated gates the countdown.
    /// </summary>
    bool started, updated;

    void Start()
    {
        CarsData = new CarsData(); //Asignar memoria para la instancia
        lightsData = new LightsData();
        agents = new Dictionary<string, GameObject>();
        CarsPrevPositions = new Dictionary<string, Vector3>();
        CarsCurrPositions = new Dictionary<string, Vector3>();
        timer = timeToUpdate;
        StartCoroutine(StartSimulation());
    }

    IEnumerator StartSimulation()    //Avisar al servidor que queremos inicializar la simulación
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri + "/init"))
        {
            Debug.Log("Starting...");
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
                updated = true; //Aunque falle, el timer vuelve a correr y se pide otra vez
            }
            else
            {
                Debug.Log(" Starting simulation with: " + webRequest.downloadHandler.text);
                // Both fetches start only after init succeeds; they run concurrently and may
                // finish in either order.
                StartCoroutine(GetCarsData()); //Recibir la información del agente
                StartCoroutine(GetLightData());

            }
        }
    }

    IEnumerator GetCarsData()
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri + "/init"))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
                updated = true;
            }

            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                CarsData = JsonUtility.FromJson<CarsData>(webRequest.downloadHandler.text); //Guarda el JSON que nos regresa el servidor en el objeto CarsData
               
                foreach (CarData Cars in CarsData.positions) 
                {
                    Vector3 newCarPosition = new Vector3(Cars.x, Cars.y, Cars.z);
                    GameObject typeOfCar;
                    if (Cars.ambulance == true){ // si es ambulancia, se añade la ambulancia 
                        typeOfCar= agentPrefabList[3];
                    }
                    else {
                        // Random.Range with integers excludes its upper bound, so other cars draw
                        // from every prefab but the last: with four prefabs, indices 0 to 2,
                        // leaving index 3 to ambulances. The list therefore needs at least four
                        // entries.
                        typeOfCar = agentPrefabList[Random.Range(0, agentPrefabList.Length - 1)];
                        
                    }
                    if (!started) // si no ha comenzado la simulación, se inicializa con las posiciones actuales
                    {
                        CarsPrevPositions[Cars.carId] = newCarPosition;
                        agents[Cars.carId] = Instantiate(typeOfCar,newCarPosition, Quaternion.identity);
                    }
                    else    //si el valor existe, con TryGetValue lo accedemos y lo vamos a modificar
                    {
                        Vector3 currentPosition = new Vector3();
                        // Example for one car at (1,0,0), then (2,0,0), then (3,0,0): the first
                        // fetch sets Prev to (1,0,0); the second finds no Curr entry, so Prev
                        // stays and Curr becomes (2,0,0); the third moves (2,0,0) into Prev and
                        // sets Curr to (3,0,0).
                        if (CarsCurrPositions.TryGetValue(Cars.carId, out currentPosition))
                            CarsPrevPositions[Cars.carId] = currentPosition;
                        CarsCurrPositions[Cars.carId] = newCarPosition;
                    }
                }
                // Marking updated lets Update resume the countdown that triggers the next fetch.
                updated = true;
                if (!started)
                    started = true;
            }
        }
    }
    
    IEnumerator GetLightData()  //Coroutine que recibe color de los semaforos
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri + "/init"))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                lightsData = JsonUtility.FromJson<LightsData>(webRequest.downloadHandler.text);

                // Ids "0" to "3" map to scene objects named Light1 to Light4, each looked up again
                // on every reply; each must exist with a Light component when its id arrives.
                foreach (LightData Light in lightsData.lightStates)
                {
                    Debug.Log(Light.lightId);
                    if(Light.lightId == "0"){
                        Light myLight0 = GameObject.Find("Light1").GetComponent<Light>();
                        if (Light.state == "g"){
                            myLight0.color = Color.green;
                        }
                        if (Light.state == "y"){
                            myLight0.color = Color.yellow;
                        }
                        if (Light.state == "r"){
                            myLight0.color = Color.red;
                        }
                    }
                    if(Light.lightId == "1"){
                        Light myLight1 = GameObject.Find("Light2").GetComponent<Light>();
                        if (Light.state == "g"){
                            myLight1.color = Color.green;
                        }
                        if (Light.state == "y"){
                            myLight1.color = Color.yellow;
                        }
                        if (Light.state == "r"){
                            myLight1.color = Color.red;
                        }
                    }
                    if(Light.lightId == "2"){
                        Light myLight2 = GameObject.Find("Light3").GetComponent<Light>();
                        if (Light.state == "g"){
                            myLight2.color = Color.green;
                        }
                        if (Light.state == "y"){
                            myLight2.color = Color.yellow;
                        }
                        if (Light.state == "r"){
                            myLight2.color = Color.red;
                        }
                    }
                    if(Light.lightId == "3"){
                        Light myLight3 = GameObject.Find("Light4").GetComponent<Light>();
                        if (Light.state == "g"){
                            myLight3.color = Color.green;
                        }
                        if (Light.state == "y"){
                            myLight3.color = Color.yellow;
                        }
                        if (Light.state == "r"){
                            myLight3.color = Color.red;
                        }
                    }
                }

                updated = true;
            }
        }
    }

    private void Update() //Funcionalidad en lugar de adentro de la función, sucede cada frame dado su temporalidad
    {
        // The countdown runs only once a request has completed. Example with timeToUpdate 5: timer
        // 2 gives dt = 1 - 2/5 = 0.6, so cars sit 60% of the way to their new positions.
        if(updated) {
            timer -= Time.deltaTime;
            dt = 1.0f - (timer / timeToUpdate);
        }
        // Resetting timer and clearing updated pauses the countdown until a fetch sets updated
        // again.
        if(timer<0){
            timer=timeToUpdate;
            updated=false;
            StartCoroutine(GetCarsData());
            StartCoroutine(GetLightData());

        }
        
        

        // Each key here is also looked up in CarsPrevPositions and agents, so every id in
        // CarsCurrPositions must have been present on the first car fetch, which created those
        // entries.
        foreach (var Cars in CarsCurrPositions)
        {
            Vector3 currentPosition = Cars.Value;
            Vector3 previousPosition = CarsPrevPositions[Cars.Key];

            Vector3 interpolated = Vector3.Lerp(previousPosition, currentPosition, dt);
            // Direction uses the whole step rather than the interpolated point, so the car faces
            // its destination for the entire interval.
            Vector3 direction = currentPosition - previousPosition;

            agents[Cars.Key].transform.localPosition = interpolated;
            agents[Cars.Key].transform.rotation = Quaternion.LookRotation(direction); //Dirección a la que mira el auto
        }

    }
}
