/*
 * Links an offer collection to a grid, creating one prefab instance per offer and filling its
 * OfferView with that offer and the controller.
 */
using UnityEngine;

public class OfferListView : MonoBehaviour
{
    public AbstractGrid table;
    public AbstractGameObject prefab;

    public void Fill(InorganicCollection<IOffer> data, PurchaseAPI controller)
    {
        table.Link(data, offer =>
        {
            var go = Instantiate(prefab);
            go.GetComponent<OfferView>().Fill(offer, controller);
            return go;
        });
    }
}
