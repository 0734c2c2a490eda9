/*
 * Before battle, shows the pet intro window for one or two pets and waits for it, then half a
 * second more.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
    public class PetIntroShow : BattleAction
    {
	    public PetIntroShow(string[] petIds)
	    {
		    // The array must hold at least one id, because First() throws on an empty one; the
		    // second id is kept only when the length is exactly 2, so three or more ids show the
		    // first pet alone.
		    _firstPetId = petIds.First();
		    _secondPetId = petIds.Length == 2 ? petIds[1] : string.Empty;
	    }
	    private readonly string _firstPetId;
	    private readonly string _secondPetId;

	    public override bool tickBlocking
	    {
		    get { return true; }
	    }

	    public override bool timeBlocking
	    {
		    get { return true; }
	    }

	    public override IEnumerator ApplyCoro(InstanceController ic)
        {
	        if (!string.IsNullOrEmpty(_secondPetId))
	        {
		        yield return new CoroProcess(ic.hud.petIntroWindow.Show(_firstPetId, _secondPetId), null);
	        }
	        else
	        {
		        yield return new CoroProcess(ic.hud.petIntroWindow.Show(_firstPetId), null);
	        }
	        yield return new BattleWait(0.5d);
        }

        public override bool beforeBattle { get { return true; } }
    }
}
