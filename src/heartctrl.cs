using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the affection meter as a filled heart image; it reads gm.koukando every frame, so it needs
/// no events.
/// </summary>
public class heartctrl : MonoBehaviour
{
    public gamemain gm;
    Image image;
    // Start is called before the first frame update
    void Start()
    {
        image=GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // Fill follows the 0-100 meter, e.g. 40 gives 0.4.
        image.fillAmount=(float)gm.koukando/100;
        // Green and blue fall as affection rises, so 0 is white and 100 is pure red.
        image.color=new Color(1,(float)(100-gm.koukando)/100,(float)(100-gm.koukando)/100);
    }
}
