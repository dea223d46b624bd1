// Stand-in for Firebase Analytics: each logged event is written with its parameters to the log.
using System.Linq;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static string EventEcommercePurchase { get { return "ecommerce_purchase"; } }
        public static string EventLevelUp { get { return "level_up"; } }
        public static string EventSpendVirtualCurrency { get { return "spend_virtual_currency"; } }
        public static string ParameterCurrency { get { return "currency"; } }
        public static string ParameterItemId { get { return "item_id"; } }
        public static string ParameterLevel { get { return "level"; } }
        public static string ParameterPrice { get { return "price"; } }

        /// <summary>Logs the event name and its parameters.</summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string args = parameters == null ? string.Empty : string.Join(", ", parameters.Where(p => p != null));
            UnityEngine.Debug.Log("Firebase event: " + name + " {" + args + "}");
        }
    }
}
