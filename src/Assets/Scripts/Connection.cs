/*
 * Polls an agent server every timeToUpdate seconds by posting a JSON body, reshapes the textual
 * reply into separate JSON fragments, and splits them into vehicle positions and traffic-light
 * color strings. Colors go straight to each traffic light's Semaforos component. Positions are
 * appended as one snapshot per reply to a growing list. Update moves each vehicle by interpolating
 * between the last two snapshots with dt, so movement starts only after two successful replies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Connection : MonoBehaviour
{
    /// <summary>
    /// One list of vehicle positions per successful reply, oldest first; created in Awake before
    /// any Update runs.
    /// </summary>
    List<List<Vector3>> positions;
    public GameObject[] vehicles;
    public GameObject[] trafficLights;

    /// <summary>
    /// If left at 0, the first request fires on the first frame.
    /// </summary>
    [SerializeField]
    float timer;
    public float timeToUpdate = 5.0f;
    public float dt;
    public string url = "https://agents-server.example/mesa";


    IEnumerator SendData(string data)
    {

        WWWForm form = new WWWForm();
        form.AddField("bundle", "the data");
        using (UnityWebRequest www = UnityWebRequest.Post(url, form)) //es como la clase addfield
        {
            byte[] dataToSend = System.Text.Encoding.UTF8.GetBytes(data);

            // The raw upload handler makes the request body the given data string, sent as JSON.
            www.uploadHandler = new UploadHandlerRaw(dataToSend);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest(); //esperar a la respuesta
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                // PareJSON
                string txt = www.downloadHandler.text.Replace('\'', '"');
                // TrimStart removes any leading run of the listed characters, not a fixed prefix,
                // so it strips the wrapper up to the first vehicle's first key; the brace and
                // quote are restored on the next line.
                txt = txt.TrimStart(new char[] { '"', '{', 'd', 'a', 't', 'a', ':', '[' });
                txt = "{\"" + txt;
                // Joins the vehicle list and the state list into one flat sequence so a single
                // split on "}, {" separates every object.
                txt = txt.Replace("]},{\"states\":[", ", ");
                txt = txt.TrimEnd(new char[] { ']', '}' });
                txt = txt + "}";
                Debug.Log("txt:" + txt);

                string[] dataList = txt.Split(new string[] { "}, {" }, System.StringSplitOptions.None);

                // The first eight fragments count as vehicles and the rest as lights: 12 fragments
                // give 8 vehicles and 4 lights.
                int numTrafficLights = dataList.Length - 8; //numero de semaforos
                List<Vector3> vehiclesPositions = new List<Vector3>(); //cada vector inicializado

                for (int i = 0; i < dataList.Length - numTrafficLights; i++)
                {
                    dataList[i] = dataList[i].Trim();
                    // Splitting removed the braces at each boundary; the first fragment still
                    // starts with its brace and only needs a closing one.
                    if (i == 0) 
                        dataList[i] = dataList[i] + "}";
                    else
                        dataList[i] = "{" + dataList[i] + "}";

                    Vector3 vehiclePos = JsonUtility.FromJson<Vector3>(dataList[i]); //lo mete en el objeto
                    vehiclesPositions.Add(vehiclePos); //inicializa en 0 en el vector 3 que crea y lo añade a la lista
                }

                List<string> trafficLightsColors = new List<string>(); // Se necesita un lista nueva que contiene strings

                for (int j = dataList.Length - numTrafficLights; j < dataList.Length; j++)
                {
                    dataList[j] = dataList[j].Trim();
                    // The last fragment still ends with the brace appended after TrimEnd, so only
                    // the opening one is restored.
                    if (j == dataList.Length - 1)
                        dataList[j] = "{" + dataList[j];
                    else
                        dataList[j] = "{" + dataList[j] + "}";

                    // Removing the key and the closing quote leaves just the color value, the
                    // string Semaforos compares against.
                    string lightState = dataList[j].Replace("{\"state\": \"", "");
                    trafficLightsColors.Add(lightState.Replace("\"}", ""));
                }

                for (int i = 0; i < trafficLightsColors.Count; i++) //Las menciono sólo porque voy a cambiar los colores de los semaforos
                {
                    // Needs a traffic light with a Semaforos component for every parsed color.
                    trafficLights[i].GetComponent<Semaforos>().color = trafficLightsColors[i];
                }

                List<Vector3> aux = new List<Vector3>(); // Se necesita un vector nuevo que contiene Vector3
                // Needs at least as many parsed positions as vehicles; index i of every snapshot
                // belongs to vehicles[i].
                for (int i = 0; i < vehicles.Length; i++)
                {
                    aux.Add(vehiclesPositions[i]);
                }
                positions.Add(aux);
            }
        }
    }

    private void Awake()
    {
        positions = new List<List<Vector3>>(); //Al igual que Java se necesita el new para asignar memoria a la instancia
    }

    private void Update()
    {
        timer -= Time.deltaTime;
        dt = 1.0f - (timer / timeToUpdate);
        if (timer < 0)
        {
            timer = timeToUpdate;
            StartCoroutine(SendData("{}"));
        }

        // Interpolation needs a previous and a current snapshot. Vector3.Lerp clamps dt to 0..1,
        // so values outside that range, as on the first frames, pin vehicles to an end point.
        if (positions.Count > 1)
        {

            for (int i = 0; i < vehicles.Length; i++)
            {
                List<Vector3> currentPosition = positions[positions.Count - 1];
                List<Vector3> prevPosition = positions[positions.Count - 2];

                Vector3 interpolated = Vector3.Lerp(prevPosition[i], currentPosition[i], dt);

                vehicles[i].transform.localPosition = interpolated;
                Vector3 direction = currentPosition[i] - prevPosition[i];
                vehicles[i].transform.rotation = Quaternion.LookRotation(direction); //Dirección a la que mira el auto
            }
        }
    }
}
