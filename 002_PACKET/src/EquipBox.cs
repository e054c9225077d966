/*
 * On Awake, caches the highlighted label of each of the five equipment page buttons and the
 * needed-gold label, finding each by a fixed child path.
 */
using UnityEngine;

public class EquipBox : MonoBehaviour
{
	public const int EQUIP_PAGE_COUNT = 5;
	GameObject[] _equipPageObject;

	UILabel _equipPageLabel;
	
	// Use this for initialization
	void Start ()
	{	
	}

	void Awake()
	{
		InitControl();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
			
	void InitControl()
	{
		if(_equipPageObject == null)
		{
			_equipPageObject = new GameObject[EQUIP_PAGE_COUNT];
			
			for(int i=0; i<EQUIP_PAGE_COUNT; i++)
			{
				// Index i maps to child Label_Page_i, so the pages run from Label_Page_0 to
				// Label_Page_4.
				string pathName = string.Format("Window/EquipPage/PageButton/Label_Page_{0}/Label_On", i);
				_equipPageObject[i] = transform.Find(pathName).gameObject;
			}
		}
		
		if(_equipPageLabel == null)
		{
			_equipPageLabel = transform.Find("Window/NeedGoldbox/Label_NeedGold").GetComponent<UILabel>();
		}
	}
}
