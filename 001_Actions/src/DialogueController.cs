using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MsgPack.Serialization;
using ZergEngine;
using UniRx;
using System;
using Random = UnityEngine.Random;

public class DummyDialogueController
{
    /// <summary>
    /// Marks the dialogue as active and saves its name first, so RestoreDialogue can resume it
    /// after a restart; active is cleared at the end.
    /// </summary>
    public IEnumerator ApplyRawLogics(CutsceneDescription cutscene, InstanceController ic)
    {
        if (cutscene == null) yield break;
        
        ic.root.dialogueControllerStateData.active.value = true;
        ic.root.dialogueControllerStateData.currentDialogue = cutscene.name;
        //  Далее по стэйтам.
        foreach (var step in cutscene.steps)
        {
            foreach (var a in step.customActions) a.Activate(ic);
            // A short wait between the instant actions and the blocking actions of each step.
            yield return new BattleWait(0.05);
            foreach (var act in step.customActions)
            {
                ic.whatevewExecuter.Execute(new CoroProcess(act.ActivateCoro(ic), null));
                yield return new CoroProcess(act.ActivateBlocking(ic), null);
            }
        }

        if(cutscene.postAction != null)
        {
            cutscene.postAction.Activate(ic);
            // The post action is started without waiting for it, so active goes false right away.
            ic.whatevewExecuter.Execute(cutscene.postAction.ActivateBlocking(ic), null);
        }
        else
        {
            yield return ic.view.GetWait(.5f);
        }

        ic.root.dialogueControllerStateData.active.value = false;
    }

    public IEnumerator PlayDialogue(string cutscene, InstanceController ic)
    {
        var cs = GameData.instance.cutscenes.FirstOrDefault(val => val.name == cutscene);
        return ApplyRawLogics(cs, ic);
    }
}

//Данные которые пишутся на сервере
[Serializable]
public class DialogueControllerStateData
{
    [MessagePackMember(0)]
    [MsgPack.Serialization.MessagePackRuntimeType]public string currentDialogue;
    [MessagePackMember(1)]
    public Cell<bool> active = new Cell<bool>();
    
    /// <summary>
    /// Resumes only a dialogue that was still active and whose cutscene allows restoring after a
    /// restart.
    /// </summary>
    public void RestoreDialogue(PrimalBody primalBody)
    {
        if(!active.value) return;
        var lastCutscene = primalBody.gameData.cutscenes.FirstOrDefault(val => val.name == currentDialogue);
        if(lastCutscene == null || !lastCutscene.restoreAfterRestart) return;
        IDisposable menuCategoryDisposable = null;
        // Ждем момента когда убежал центральный, а на его месте остался пустой или что-нибудь иное.
        menuCategoryDisposable = MainMenu.getCurrentState.Bind(val =>
        {
            if(val.category == MenuCategory.Center) return;
            if(menuCategoryDisposable!=null) menuCategoryDisposable.Dispose();
            GameController.instance.PushCommand(new SwitchMenu(lastCutscene.restoreMenuCategory), false, false);
            GameController.instance.PushCommand(new PlayCutscene(lastCutscene.name, false, true), false, false);
        });
    }
}
