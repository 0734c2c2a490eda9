// The start's stand-in for the project's prefabs under Resources/ that the boot and the battle instantiate: the engine's blank asset at each path gets the game component the code expects, as the editor's prefab held it.
using UnityEngine;

public static class Prefabs
{
	public static void Register()
	{
		Prefab<BattleCardView>("Prefabs/UI/PreviewIcons/BattleAbility");
		Prefab<Highlighter>("Prefabs/UI/Highlighter"); // TouchRestrictor.SpawnGlow makes a new glow once the old one went with an unloaded scene
		MenuScreens.Register();
		Inventory.Register();
		BattleScene.Register();
	}

	public static T Prefab<T>(string path) where T : Component
	{
		var asset = Resources.Load<GameObject>(path);
		if (asset.GetComponent<T>() != null)
			return asset.GetComponent<T>();
		var c = asset.AddComponent<T>();
		EngineHost.Fill(c);
		Scenes.Wire(c, 1);
		return c;
	}
}
