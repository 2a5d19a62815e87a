// Stand-in for the simulation server that AgentController and Connection talk to, which this repository doesn't hold:
// a small traffic model on HttpListener. Every request advances it one step and answers its state.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;

public class SimulationServer
{
    readonly HttpListener listener = new HttpListener();
    int step;

    public SimulationServer(string address, int port) => listener.Prefixes.Add("http://" + address + ":" + port + "/");

    public void Start()
    {
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
                Answer(await listener.GetContextAsync());
        });
    }

    void Answer(HttpListenerContext context)
    {
        string request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
        string answer = request == "GET /init" ? Init() : request == "POST /mesa" ? Mesa() : null;
        context.Response.StatusCode = answer == null ? 404 : 200;
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer ?? ""));
        context.Response.Close();
    }

    // Eight cars, car 0 the ambulance, each on a straight lane of its own: the even ones along x, the odd ones along z.
    float[] Car(int car)
    {
        float along = -40 + 1.5f * step, lane = 8 * car;
        return car % 2 == 0 ? new[] { along, 0, lane } : new[] { lane, 0, along };
    }

    // Four lights cycle green, yellow, red, each from another point of the cycle.
    char Light(int light) => "ggyrr"[(step + light) % 5];

    string Init()
    {
        step++;
        return JsonSerializer.Serialize(new
        {
            positions = Enumerable.Range(0, 8).Select(car => new { carId = car.ToString(), x = Car(car)[0], y = Car(car)[1], z = Car(car)[2], ambulance = car == 0 }),
            lightStates = Enumerable.Range(0, 4).Select(light => new { lightId = light.ToString(), state = Light(light).ToString() }),
        });
    }

    string Mesa()
    {
        step++;
        IEnumerable<string> cars = Enumerable.Range(0, 8).Select(car => string.Format(CultureInfo.InvariantCulture, "{{\"x\": {0:0.0}, \"y\": {1:0.0}, \"z\": {2:0.0}}}", Car(car)[0], Car(car)[1], Car(car)[2]));
        IEnumerable<string> lights = Enumerable.Range(0, 4).Select(light => "{\"state\": \"" + (Light(light) == 'g' ? "#00FF00" : Light(light) == 'y' ? "#FFFF00" : "#FF0000") + "\"}");
        return "{\"data\":[" + string.Join(", ", cars) + "]},{\"states\":[" + string.Join(", ", lights) + "]}";
    }
}
