// Stand-in for the publisher's payment SDK (brameren.Payment): a store that takes no payments. Every StartPayment fails;
// only a test's own call (TestDeliverPurchase) can hand the game a paid purchase. Answers go to EventListener at once.
using System.Collections.Generic;

namespace brameren.Payment
{
    public static class PaymentKit
    {
        // Purchases handed over but not yet finished by the game; ResumePayment hands them over again.
        private static readonly List<Purchase> unfinished = new List<Purchase>();

        public static IPaymentListener EventListener { get; set; }

        /// <summary>
        /// Sets the store's public key. Setup succeeds with or without one: this store verifies no signature (it takes
        /// no payment), and the editor's app info carries no key.
        /// </summary>
        public static void InitAndroid(string publicKey)
        {
            if (EventListener == null)
            {
                return;
            }
            EventListener.OnSetupSucceeded("setup done");
        }

        /// <summary>Answers with a product for each requested id (no price: nothing here is for sale).</summary>
        public static void RequestProductDetails(string[] productIds)
        {
            if (EventListener == null)
            {
                return;
            }
            List<Product> products = new List<Product>();
            foreach (string id in productIds)
            {
                products.Add(new Product(id));
            }
            EventListener.OnUpdateProductDetails(new ProductContainer(products.ToArray()));
        }

        /// <summary>No payment can be made here: the purchase fails.</summary>
        public static void StartPayment(string productId)
        {
            if (EventListener == null)
            {
                return;
            }
            EventListener.OnPurchaseFailed("payment unavailable: " + productId);
            EventListener.OnPurchaseFinished(false);
        }

        /// <summary>Hands over again the purchases the game has not finished yet, if any.</summary>
        public static void ResumePayment()
        {
            if (EventListener == null || unfinished.Count == 0)
            {
                return;
            }
            EventListener.OnPurchaseSucceeded(new PurchaseContainer(unfinished.ToArray()));
        }

        public static void FinishPaymentTransaction(string transactionId)
        {
            unfinished.RemoveAll(p => p.orderId == transactionId);
        }

        /// <summary>For tests only: hands the game a paid purchase, kept until FinishPaymentTransaction of its orderId.</summary>
        public static void TestDeliverPurchase(Purchase purchase)
        {
            unfinished.Add(purchase);
            if (EventListener != null)
            {
                EventListener.OnPurchaseSucceeded(new PurchaseContainer(new Purchase[] { purchase }));
                EventListener.OnPurchaseFinished(true);
            }
        }
    }
}
