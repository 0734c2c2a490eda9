using UnityEngine;

/// <summary>
/// Интерфейс пуля всех объектов(для дальнейшего расширения типов в пуле)
/// </summary>
public interface IInstantiationPoolBase
{
    /// <summary>
    /// Реутилизация объекта
    /// </summary>
    void Recycle(InstantiatableInPool inst);
}
