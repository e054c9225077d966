/// <summary>
/// Which server setup CDNSettings asks /version for.
/// </summary>
public enum CDNConfigServerType
{
    Default,
    Force_DEV,
    Force_QA,
    Force_QB,
    Force_TB,
    Force_REALTEST,
    Force_MASTER,
    Force_JPNREAL,
}
