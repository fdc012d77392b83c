// Stand-in for the store plug-in's purchase button (a billing service, not rebuilt). A press asks
// the store, and the store answers unpaid; only a test's own call to PaidForTest makes the next
// answer paid.
using UnityEngine;
using UnityEngine.Events;

public class PurchaseButton : MonoBehaviour
{
    static bool nextAnswerPaid;

    public UnityEvent onPurchaseComplete = new UnityEvent();
    public UnityEvent onPurchaseFailed = new UnityEvent();

    public static void PaidForTest() => nextAnswerPaid = true;

    public void Purchase()
    {
        bool paid = nextAnswerPaid;
        nextAnswerPaid = false;
        Debug.Log(paid ? "Store: purchase paid" : "Store: purchase not paid");
        (paid ? onPurchaseComplete : onPurchaseFailed).Invoke();
    }
}
