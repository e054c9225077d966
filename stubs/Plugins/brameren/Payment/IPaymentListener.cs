// Stand-in for the publisher's payment SDK (brameren.Payment): what the billing side reports back to the game.
namespace brameren.Payment
{
    public interface IPaymentListener
    {
        void OnSetupSucceeded(string message);
        void OnSetupFailed(string message);
        void OnUpdateProductDetails(ProductContainer products);
        void OnQueryInventoryFailed(string message);
        void OnPurchaseSucceeded(PurchaseContainer purchases);
        void OnPurchaseFailed(string message);
        void OnPurchaseCanceled(string message);
        void OnPurchaseAlreadyOwned(string message);
        void OnPurchaseDeferred(string message);
        void OnPurchaseFinished(bool isSuccess);
    }
}
