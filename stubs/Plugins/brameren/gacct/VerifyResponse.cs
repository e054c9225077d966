// Stand-in for the publisher's account SDK (brameren.gacct): the answer to a Verify request; this stand-in makes no such request.
namespace brameren.gacct
{
    public class VerifyResponse
    {
    }
}
