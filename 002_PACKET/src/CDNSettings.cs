/*
 * Turns one serialized server selection into two values: a setup-name string and a PatchManager
 * login server type. Both methods only read CDNConfigServerSelection and change nothing, so they
 * can be called in any order. The two mappings differ: Force_QA and Force_DEV share the dev setup
 * name but get separate login types, and Default yields "dev_setup" in one method and None in the
 * other.
 */
using UnityEngine;

public class CDNSettings : ScriptableObject
{
    public bool AWSDownload;

    public CDNConfigServerType CDNConfigServerSelection;

    public string GetConnectServerType()
    {
		switch (CDNConfigServerSelection) 
		{
		// These three cases only break out of the switch, so they reach the "dev_setup" result
		// below.
		case CDNConfigServerType.Default:
        case CDNConfigServerType.Force_QA:
        case CDNConfigServerType.Force_DEV:
			{
				break;
			}
		case CDNConfigServerType.Force_TB:
			{
				return "tb_setup";
			}
		case CDNConfigServerType.Force_QB:
			{
				return "qb_setup";
			}
		case CDNConfigServerType.Force_JPNREAL:
			{
				return "jpnreal_setup";
			}
		case CDNConfigServerType.Force_REALTEST:
			{
                return "rt_setup";
			}
        case CDNConfigServerType.Force_MASTER:
            {
                return "master_setup";
            }
        }
        // Also the result for any selection value not matched by a case above.
        return "dev_setup";
    }
    		
		/// <summary>
		/// Each listed selection gets its own login type; Default and any unlisted value give None.
		/// </summary>
		public PatchManager.ELogInServerType	GetLoginServerType()
		{
			switch( CDNConfigServerSelection )
			{
			case CDNConfigServerType.Default:
				return PatchManager.ELogInServerType.None;
			case CDNConfigServerType.Force_DEV:
				return PatchManager.ELogInServerType.DEV;
			case CDNConfigServerType.Force_TB:
				return PatchManager.ELogInServerType.TB;
			case CDNConfigServerType.Force_QB:
				return PatchManager.ELogInServerType.QB;
			case CDNConfigServerType.Force_QA:
				return PatchManager.ELogInServerType.QA;
			case CDNConfigServerType.Force_JPNREAL:
				return PatchManager.ELogInServerType.JPNREAL;
			case CDNConfigServerType.Force_REALTEST:
				return PatchManager.ELogInServerType.REALTEST;
			case CDNConfigServerType.Force_MASTER:
				return PatchManager.ELogInServerType.MASTER;
			}
        return PatchManager.ELogInServerType.None;
    }

}
