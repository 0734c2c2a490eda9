/// <summary>
/// Holds an effect icon view and two UI text fields, name and description.
/// </summary>
internal class EnemyEffectDetailes : AbstractGameObject
{
	public EffectView iconView;
	public UnityEngine.UI.Text name;
	public UnityEngine.UI.Text description;
}
