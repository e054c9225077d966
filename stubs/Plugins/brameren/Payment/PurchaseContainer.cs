// Stand-in for the publisher's payment SDK (brameren.Payment): the purchases delivered in one report.
namespace brameren.Payment
{
    public class PurchaseContainer
    {
        public Purchase[] Contents;

        public PurchaseContainer(Purchase[] contents)
        {
            Contents = contents;
        }
    }
}
