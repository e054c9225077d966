using UnityEngine;

/// <summary>
/// P_Shop_Product_Item.prefab에 대한 Component입니다.
/// </summary>
public class PackageTabItem : MonoBehaviour {
	//==========================================================================
	// Field
	//==========================================================================
	/// <summary>
	/// Cash Data를 저장해놓기 위하여 사용됩니다.
	/// </summary>
	private PackageShopTable _packageShopTable = new PackageShopTable();
	/// <summary>
	/// Holds the shop package row this item shows; starts as an empty PackageShopTable, so reading
	/// it before assignment never returns null.
	/// </summary>
	public PackageShopTable packageShopTable {
		get {
			return _packageShopTable;
		}
		set {
			_packageShopTable = value;
		}
	}
	//==========================================================================
	// Function
	// Scene과의 상호 작용을 담당합니다.
	//==========================================================================
	/// <summary>
	/// Start이벤트 콜백 함수
	/// </summary>
	void Start() {
		
	}
	/// <summary>
	/// 업데이트 이벤트 콜백 함수
	/// </summary>
	void Update() {
		
	}
}
