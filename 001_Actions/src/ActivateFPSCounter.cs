/*
 * Toggles the FPS counter display after three clicks. Each click must fall within 2 seconds of the
 * first click of the series, because lastTimeClick changes only when a series starts.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ActivateFPSCounter : MonoBehaviour, IPointerClickHandler
{
    public GameObject FPSObject;
    public FPSCounterView FPSCounterView;
    private int countClick = 0;
    private long lastTimeClick = -1;
    /// <summary>
    /// Measured in DateTime ticks of 100 ns, so 20,000,000 ticks equal 2 seconds.
    /// </summary>
    private long delay =  20000000;

    public void OnPointerClick(PointerEventData eventData)
    {
        DateTime currentDate =  DateTime.Now;
        if (lastTimeClick == -1)
        {
            lastTimeClick = currentDate.Ticks;
            countClick++;    
        }
        else if(currentDate.Ticks - lastTimeClick <= delay)
        {
            countClick++;    
        }
        else
        {
            lastTimeClick = currentDate.Ticks;
            countClick = 1;
        }
        
        
        // The counter is zeroed after a toggle, so the next toggle needs three fresh clicks.
        if (countClick >= 3)
        {
            FPSCounterView.Set(!FPSCounterView.isRelease);
            FPSObject.SetActiveSafe(!FPSCounterView.isRelease);
            countClick = 0;
        }
    }
}
