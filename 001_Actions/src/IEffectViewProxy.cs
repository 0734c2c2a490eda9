/*
 * Declares a visual effect handle that takes triggers and bool flags, exposes parameters as Cells,
 * shakes, recycles with an on-recycle hook, and sends delayed triggers.
 */
using System;

public interface IEffectViewProxy
{
    void SetTrigger(string value);
	void SetBool(string id, bool value);
    void Recycle();
    string GetId();
    Cell<string> GetParameter(string id);
    void Shake();
    void SetOnRecycle(Action act);
    void SendTriggerDelayed(string value, float delay);
}
