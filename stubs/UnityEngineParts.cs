// Stand-ins for Unity's UI Text and UnityEvent, and for the Unity IAP billing service. The billing
// stand-in answers every purchase unpaid; only a test's own call to Store.PayNext() makes the next one pay.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void Invoke() { foreach (var call in _listeners.ToArray()) call(); }
    }

    public class UnityEvent<T>
    {
        List<UnityAction<T>> _listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) { _listeners.Add(call); }
        public void Invoke(T arg) { foreach (var call in _listeners.ToArray()) call(arg); }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public static class Store
    {
        static bool _payNext;
        /// <summary>For tests only: the next purchase is paid.</summary>
        public static void PayNext() { _payNext = true; }
        public static bool Purchase(string productId)
        {
            bool paid = _payNext;
            _payNext = false;
            Debug.Log("Store: " + productId + (paid ? " paid" : " unpaid"));
            return paid;
        }
    }
}
