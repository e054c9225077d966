// Stand-in for the publisher's payment SDK (brameren.Payment): the products of a details request.
namespace brameren.Payment
{
    public class ProductContainer
    {
        public Product[] Contents;

        public ProductContainer(Product[] contents)
        {
            Contents = contents;
        }
    }
}
