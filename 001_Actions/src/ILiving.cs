using System;

/// <summary>
/// Способность засыпать и уведомлять об этом.
/// засыпает(как для организмов так и для их реализаций в виде дочерних групп организмов)
/// </summary>
public interface ILiving: ILivingState
{
    /// <summary>
    /// Стрим уведомления 
    /// </summary>
	IOnceEmptyStream fellAsleep { get; }

    /// <summary>
    /// Уеничтожает что либо при засыпании(аналог disposable при наличии стрима у ILiving и фиксированным действием
    /// destroy игрового обьекта)
    /// </summary>
	void DisposeWhenAsleep(IDisposable disposable);
}
