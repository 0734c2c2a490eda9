// Stand-in for DOTween: DG.Tweening.Plugins.Options (the options of vector tweens; the game names the namespace only).
namespace DG.Tweening.Plugins.Options
{
	public struct VectorOptions
	{
		public bool snapping;
	}
}
