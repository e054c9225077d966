// Stand-in for the publisher's payment SDK (brameren.Payment): a paid purchase and its receipt.
namespace brameren.Payment
{
    public class Purchase
    {
        public string productId;
        public string orderId;
        /// <summary>The receipt the server checks.</summary>
        public string data;
        public string androidSignature;

        public Purchase(string productId, string orderId, string data, string androidSignature)
        {
            this.productId = productId;
            this.orderId = orderId;
            this.data = data;
            this.androidSignature = androidSignature;
        }
    }
}
