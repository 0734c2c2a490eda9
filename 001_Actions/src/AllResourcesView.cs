/*
 * Grid of upgrade resource previews. For each entry in ic.root.upgradeResources, Link instantiates
 * a ResourcePreview prefab, derives a colour-prefixed sprite name from the key and binds the count
 * text. Enabling the grid starts ReAppearCoro.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class AllResourcesView : AbstractGrid
{
    public void OnEnable()
    {
        StartCoroutine(ReAppearCoro());
    }

    void Awake()
    {
        Link(ic.root.upgradeResources, res =>
        {
            var iconGo = Instantiate(Resources.Load("Prefabs/UI/Chest/ResourcePreview")) as GameObject;
            var view = iconGo.GetComponent<MyChestRewardPrefab>();
            string spriteName = null;
            // The Red case removes "Red" anywhere in the key. The other cases keep the text before
            // the first 'B', 'P' or 'G', so a key such as "CrystalBlue" becomes "blue_crystal".
            // Any key without Red, Blue or Purple is treated as green.
            if (res.Key.Contains("Red"))
            {
                spriteName = "red_" + res.Key.Replace("Red", string.Empty).ToLower();
            }
            else if (res.Key.Contains("Blue"))
            {
                spriteName = "blue_" + res.Key.Split('B')[0].ToLower();
            }
            else if (res.Key.Contains("Purple"))
            {
                spriteName = "purple_" + res.Key.Split('P')[0].ToLower();
            }
            else
            {
                spriteName = "green_" + res.Key.Split('G')[0].ToLower();
            }
        	view.gameObject.SetActive(true);
            connections += view.Icon.SetSprite(TagEnum.resource, spriteName);
            connections += res.Value.Bind(val => { view.Count.text = val.ToString(); });
            return view;
        });
    }
}
