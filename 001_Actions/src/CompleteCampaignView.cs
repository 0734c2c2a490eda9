/*
 * Shows the sprites array as a tap-through sequence: Awake shows the first sprite, each button tap
 * shows the next, and a tap after the last one destroys the object; an empty array destroys it at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;


public class CompleteCampaignView : MonoBehaviour
{
    public Image image;
    public Sprite[] sprites;
    public Button button;
    ConnectionCollector connections;

    void Awake()
    {
        connections = new ConnectionCollector();
        if (sprites.Length == 0)
        {
            Destroy(gameObject);
            return;
        }
        image.SetSprite(sprites[0]);

        var current = 1;
        connections.add = button.ClickStream("TapButton").Listen(() => 
        { 
            if (current >= sprites.Length) Destroy(gameObject);
            else
            {
                image.SetSprite(sprites[current]);
                current++;
            }
        });
    }

    void OnDisable()
    {
        connections.DisconnectAll();
    }
}
