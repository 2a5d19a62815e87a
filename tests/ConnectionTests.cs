using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class ConnectionTests
{
    [Fact]
    public void MovesVehiclesBetweenReportedPositionsAndColoursTheTrafficLights()
    {
        Connection connection = null;
        // Connection logs each answer that it parses as "txt:", with the positions and then the colours.
        Play.Run(() => (connection = Scene.Connection(Play.Server + "/mesa")).timeToUpdate = 0.2f, log => log.Count(l => l.StartsWith("txt:")) >= 4);
        Host.Frame(); // Several answers can land in one frame, and out of order; one Update more places the vehicles between the last two.
        string[] answers = Play.Log.Where(l => l.StartsWith("txt:")).ToArray();
        for (int i = 0; i < 8; i++)
        {
            // The i-th x, y, z triple of each answer is vehicle i's reported position.
            Vector3[] reported = answers.Select(a => Regex.Matches(a, @"""x"": ([^,]+), ""y"": ([^,]+), ""z"": ([^}]+)")[i].Groups)
                .Select(g => new Vector3(float.Parse(g[1].Value, CultureInfo.InvariantCulture), float.Parse(g[2].Value, CultureInfo.InvariantCulture), float.Parse(g[3].Value, CultureInfo.InvariantCulture))).ToArray();
            Transform vehicle = connection.vehicles[i].transform;
            // k is the last pair of reports the vehicle lies between: the distances to both ends
            // add up to the gap, as in 0.5 + 1.0 - 1.5 = 0. If none fits, Last throws and the test
            // fails.
            int k = Enumerable.Range(0, reported.Length - 1).Last(k => Play.Numerics(reported[k] - vehicle.localPosition).Length() + Play.Numerics(vehicle.localPosition - reported[k + 1]).Length() - Play.Numerics(reported[k + 1] - reported[k]).Length() < 0.01f);
            Play.AssertFaces(vehicle, reported[k + 1] - reported[k]);
        }
        Assert.Equal(Regex.Matches(answers[^1], "#[0-9A-F]{6}").Select(m => m.Value), connection.trafficLights.Select(t => t.GetComponent<Semaforos>().color));
    }
}
