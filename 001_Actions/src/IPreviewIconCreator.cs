using UnityEngine;

/// <summary>
///Ответственный за создание превью иконки предметов. 
/// </summary>
public interface IPreviewIconCreator
{
    /// <summary>
    /// Item data comes only through the provider argument; the result is a GameObject.
    /// </summary>
    GameObject CreatePreview(PreviewIconProvider previewIconProvider);
}
