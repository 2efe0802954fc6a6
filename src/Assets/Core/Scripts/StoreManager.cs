/*
 * Connects the store window to Unibiller. Awake subscribes the four callbacks before Initialise so
 * the ready event is caught. Each purchase outcome shows a popup, and only a success passes the
 * item id to storeWindow.Bought through the popup's callback.
 */
using UnityEngine;

public class StoreManager : Singleton<StoreManager>
{
    public MAWindowStore storeWindow;
    public MAPopupBox popup;

    /// <summary>
    /// Set true only when the biller reports SUCCESS; nothing in this class sets it back to false.
    /// </summary>
    public static bool UnibillIsReady { get; private set; }

    private void Awake()
    {
        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onPurchaseComplete += onPurchased;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.onPurchaseFailed += onFailed;

        Unibiller.Initialise();
    }

    private void onBillerReady(UnibillState state)
    {
        if (state == UnibillState.SUCCESS)
        {
            UnibillIsReady = true;
        }
    }

    private void onPurchased(PurchasableItem item)
    {
        popup.Show(b => { storeWindow.Bought(item.Id); }, "Purchase succeeded", true);
    }

    private void onCancelled(PurchasableItem item)
    {
        popup.Show(b => { }, "Purchase was cancelled", true);
    }

    private void onFailed(PurchasableItem item)
    {
        popup.Show(b => { }, "Purchase failed", true);
    }

    public void Buy(string id)
    {
        Unibiller.initiatePurchase(id);
    }
}
