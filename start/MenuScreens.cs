// The start's stand-in for the menu screens' prefabs and the inspector wiring of the menu screens (campaign map, random map, chests).
using UnityEngine;
using UnityEngine.UI;

public static class MenuScreens
{
	public static void Register()
	{
		Prefabs.Prefab<IslandView>("Prefabs/UI/Map/island");
		Prefabs.Prefab<UiPoolEntry>("Prefabs/UI/Map/bridge");
		var marker = Prefabs.Prefab<LocalMapMarker>("Prefabs/Levels/Simple_level_prefab");
		marker.animator = marker.gameObject.AddComponent<Animator>();
		marker.state = new MarkerState(); // Unity's serializer gave the [Serializable] field an instance
		var chest = Prefabs.Prefab<ChestUI>("Prefabs/UI/Chest/Chest");
		chest.animator = chest.gameObject.AddComponent<Animator>();
	}

	/// <summary>Per screen, what its scene held beside the fields: components on the screen's own objects.</summary>
	public static void Wire(MenuScreen screen)
	{
		var map = screen as LocalMapView;
		if (map != null)
			map.mapView.gameObject.AddComponent<RawImage>();
	}
}
