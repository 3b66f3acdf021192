// Stand-in for the Unity IAP store's product catalogue: the prices the host or a test puts here
// decide which products the store offers; purchases go unpaid unless a test calls PayForTest.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class StoreCatalogue
    {
        public static Dictionary<string, string> Prices = new Dictionary<string, string>();
        public static readonly List<string> AttemptedPurchases = new List<string>();
        internal static bool Pays;

        // Only tests call this: from now on InitiatePurchase pays and runs ProcessPurchase.
        public static void PayForTest()
        {
            Pays = true;
        }

        public static void Clear()
        {
            Prices.Clear();
            AttemptedPurchases.Clear();
            Pays = false;
        }
    }
}
