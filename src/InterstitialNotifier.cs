/*
 * Waits for the "Winner Dialog" message from the required MessageListener, then opens an
 * InterstitialAdDialog only when the ad manager reports full-screen ads available.
 */
using UnityEngine;

using Valtelor;

[RequireComponent (typeof (MessageListener))]

public class InterstitialNotifier : MonoBehaviour{
    private MessageListener listener;

    void Start() {
        listener = GetComponent<MessageListener>();

        listener.AddMessageAction("Winner Dialog", HandleNotification);
    }

    void HandleNotification(MessageParams message) {
        if (ValtelorAdManager.Instance.AdsAvailableFor(AdLayoutType.click_full)) {
            DialogManager.Instance.ShowDialog<InterstitialAdDialog>(-1000);
        }
    }
}
