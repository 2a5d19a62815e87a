/*
 * Shows one traffic light's state: every frame it reads the color string set from outside,
 * switches on the matching lamp (index 0 red, 1 yellow, 2 green) and tints the spot light to
 * match; an empty or unrecognized string turns all lamps off and the spot light black.
 */
using UnityEngine;

public class Semaforos : MonoBehaviour
{
    [SerializeField]
    GameObject[] colorLights;
    public string color = "";
    [SerializeField]
    GameObject spotLight;

    /// <summary>
    /// Starts with all lamps off so nothing shows before the first color arrives; colorLights needs
    /// at least three entries for ChangeColorLights.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < colorLights.Length; i++)
        {
            colorLights[i].SetActive(false);
        }
    }
    /// <summary>
    /// Polling each frame lets other scripts change color without calling any method here.
    /// </summary>
    private void Update()
    {
        ChangeColorLights();
    }

    void ChangeColorLights()
    {
        if (color == "#FF0000")
        {
            colorLights[0].SetActive(true);
            colorLights[1].SetActive(false);
            colorLights[2].SetActive(false);
            spotLight.GetComponent<Light>().color = new Color(1, 0, 0);
        }
        else if (color == "#FFFF00")
        {
            colorLights[0].SetActive(false);
            colorLights[1].SetActive(true);
            colorLights[2].SetActive(false);
            spotLight.GetComponent<Light>().color = new Color(1, 1, 0);
        }
        else if (color == "#00FF00")
        {
            colorLights[0].SetActive(false);
            colorLights[1].SetActive(false);
            colorLights[2].SetActive(true);
            spotLight.GetComponent<Light>().color = new Color(0, 1, 0);
        }
        else
        {
            colorLights[0].SetActive(false);
            colorLights[1].SetActive(false);
            colorLights[2].SetActive(false);
            spotLight.GetComponent<Light>().color = new Color(0, 0, 0);
        }
    }
}
