// Stand-in for the publisher's account SDK (brameren.gacct): what the account side reports back to the game.
namespace brameren.gacct
{
    public interface IGacctListener
    {
        void OnAgeResponse(AgeResponse response);
        void OnChargeLimitResponse(ChargeLimitResponse response);
        void OnVerifyResponse(VerifyResponse response);
    }
}
