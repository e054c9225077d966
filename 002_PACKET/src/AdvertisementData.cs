using System;

/// <summary>
/// One full-screen banner: image, period and link.
/// </summary>
public class AdvertisementData
{
    public int m_Index;
    public string m_IllustName;
    public DateTime m_StartTime;
    public DateTime m_EndTime;
    public string m_LinkType;
    public string m_LinkValue;
}
