/*
 * Puts a colour string into a Semaforos and runs one frame, then checks that only the lamp for
 * that hex colour is active and that the spotlight takes the matching tint; with an empty string
 * every lamp is off and the spotlight stays black.
 */
using UnityEngine;

public class SemaforosTests
{
    [Theory]
    [InlineData("#FF0000", 0)]
    [InlineData("#FFFF00", 1)]
    [InlineData("#00FF00", 2)]
    [InlineData("", -1)]
    public void ShowsOnlyTheLampOfItsColourAndTintsTheSpotlight(string color, int lamp)
    {
        string[] lamps = { "T Red", "T Yellow", "T Green" };
        Color[] tints = { Color.red, Color.yellow, Color.green };
        Host.Clear();
        GameObject trafficLight = Scene.TrafficLight("T");
        Host.Load();
        trafficLight.GetComponent<Semaforos>().color = color;
        Host.Frame();
        for (int i = 0; i < 3; i++)
            Assert.Equal(i == lamp, Host.objects.Find(o => o.name == lamps[i]).activeSelf);
        Assert.Equal(lamp < 0 ? new Color(0, 0, 0) : tints[lamp], GameObject.Find("T Spot").GetComponent<Light>().color);
    }
}
