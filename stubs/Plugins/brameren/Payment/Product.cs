// Stand-in for the publisher's payment SDK (brameren.Payment): a store product; this store knows only its id (no price).
namespace brameren.Payment
{
    public class Product
    {
        public string id;

        public Product(string id)
        {
            this.id = id;
        }
    }
}
