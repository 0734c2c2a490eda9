/*
 * Scrolls a map strip to a target when scrollTarget changes and keeps a tiled background moving
 * with it. The tween moves scroll's x position, and LateUpdate passes that position to the tile
 * material's shader every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TiledScrollForNewMap : MonoBehaviour 
{

    public Image tiles;
    public RectTransform scroll;
    public Image map;

    private Tween scrollTween;
    private float time;

    public float tileWidth = 3000;
    private float scrollSpeed = 0.0005f;

    public FloatCell scrollTarget = new FloatCell();

    public void Awake()
    {
        // A per-instance copy of the material, so setting "scroll" does not change other graphics
        // that share the original.
        tiles.material = Instantiate(tiles.material);

        scrollTarget.Bind(OnChange: target =>
        {
            // Kills the running tween so that only the newest target drives the position.
            if (scrollTween != null)
            {
                scrollTween.Kill();
                scrollTween = null;
            }

            // For example, tileWidth 3000, flexibleWidth 0 and target 500 give 1500 - 0 - 500 =
            // 1000.
            var final = (tileWidth / 2) - (map.flexibleWidth / 3) - scrollTarget.value;

            Debug.Log("final " + final);

            scrollTween = scrollTween = DOVirtual.Float(scroll.anchoredPosition.x, final, 1f, interpolated =>
            {
                scroll.anchoredPosition = new Vector2(interpolated, 0);
            }).SetDelay(3);
        });
    }

    public void LateUpdate()
    {
        // For example, x = 1000 gives a shader offset of -0.5.
        tiles.material.SetFloat("scroll", scroll.anchoredPosition.x * -scrollSpeed);
    }

    public void SetTitleWidth(float width)
    {
        tileWidth = width;
        Debug.Log(tileWidth);
        scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 0);
    }
}
