/*
 * Shows the current location's sprite on a background quad kept at sorting order -1, behind
 * default-order sprites. SetLocation must be called to swap the sprite.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Background : MonoBehaviour
{
    private Camera cam;
    public SpriteRenderer quad;
    void Start()
    {
        cam = Camera.main;
        quad.sortingOrder = -1;
    }

    void Update()
    {
        float distance = cam.farClipPlane - 15; // distance from camera
        float height = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * .7f) * distance * 2 * 1.2f;
    }

    public void SetLocation()
    {
        quad.sprite = InstanceLoader.GetCurrentBack();
    }
}
