/*
 * Runs in-app purchases through the payment kit and the game server, and listens for both payment
 * and account events. StartBuyDia or StartBuyPackage stores the product, its price and two
 * delegates, then checks the user's age and charge limit with the server. The payment starts only
 * if the server allows the charge, and a matching purchase's receipt then goes back to the server
 * through the stored delegate. Purchases that arrive with no buy in progress are queued and
 * replayed one at a time from Update. Only the first instance registers as listener, and product
 * details are requested once setup has succeeded and product ids are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using brameren.SendLog;
using brameren.Payment;
using brameren.gacct;

public class PaymentKitManager : MonoBehaviour, IPaymentListener, IGacctListener
{
	/// <summary>
	/// Sent as the signature on iOS, where only the stored receipt is passed.
	/// </summary>
	private const string NO_SIGNATURE = "None";
	/// <summary>
	/// Static and shared; OnUpdateProductDetails clears it and refills it keyed by product id.
	/// </summary>
	public static Dictionary<string, Product> m_Products;

	private List<string> m_ProductIdList = new List<string>();
	private bool m_bSetupSuccess = false;
	public delegate void PaymentFunction();
	/// <summary>
	/// Set by StartBuyDia or StartBuyPackage and run at most once by OnRecvGAcctLimit, which then
	/// nulls it.
	/// </summary>
	private PaymentFunction m_StartPaymentDelegate;
	public delegate void SendApiFunction(string receipt, string orderId, string signature);
	/// <summary>
	/// When this is non-null a buy was started. OnPurchaseSucceeded then sends the matching receipt
	/// through it instead of queuing everything for restore.
	/// </summary>
	private SendApiFunction m_SendApiDelegate;
	/// <summary>
	/// First-in, first-out queue of purchases waiting to be replayed; Update removes the head.
	/// </summary>
	private List<PurchaseDetail> m_PurchaseProcessList = new List<PurchaseDetail>();
	private string m_CurrentCurrency;
	private string m_currentProductName;
	private bool m_processingPayment = false;
	private long m_currntBuyPrice;
	/// <summary>
	/// True while a replayed purchase waits for its server reply, which holds the queue in Update.
	/// </summary>
	private bool m_processingRestorePurchase = false;
	/// <summary>
	/// Set 0.1 s after a batch is queued and cleared when the queue empties; Update replays nothing
	/// while it is false.
	/// </summary>
	private bool m_confirmedProcessPurchase = false;

	private static PaymentKitManager _instance;

	/// <summary>
	/// Does nothing until EnableLog swaps in Debug.Log.
	/// </summary>
	private static GameLogHandler.LogFunction Log = (string a) => { };
	/// <summary>
	/// FinishPaymentTransaction ignores calls until EnableFinish sets this. Because it is static,
	/// the setting holds for every instance.
	/// </summary>
	private static bool m_finishTransaction = false;

	public class PurchaseDetail // 미처리된 결제건
	{
		public Purchase p;
		public string iOSStoreReceipt;
	}

	/// <summary>
	/// Set to false on a second instance, so its Start ends without registering any listener.
	/// </summary>
	private bool m_isValidInstance = true;

	private static void PaymentKit_requestProductDetails2(string[] productIds, int length)
	{
	}

	public static PaymentKitManager instance
	{
		get
		{
			return _instance;
		}
	}

	public static void EnableLog()
	{
		Log = Debug.Log;
	}

	static PaymentKitManager()
	{
		m_Products = new Dictionary<string, Product>();
	}

	public void OnSetupSucceeded(string message)
	{
		PaymentKitManager.Log("gacct: OnSetupSucceeded");
		m_bSetupSuccess = true;

		// Product details are sent from here or from SetProductIdList, whichever of the two runs
		// second.
		RequestProductDetails();
	}

	private void RequestProductDetails()
	{
		PaymentKitManager.Log("TryToRequestProductDetails");

		// Both are required, so an early call simply returns and the request is sent later.
		if (m_bSetupSuccess == true && m_ProductIdList.Count > 0)
		{
			string infoString = "product id : ";

			for (var i = 0; i < m_ProductIdList.Count; i++)
			{
				infoString += m_ProductIdList[i] + ", ";
			}

			PaymentKitManager.Log(infoString);

            PaymentKit.RequestProductDetails(m_ProductIdList.ToArray());
        }
	}

	public void SetProductIdList(List<string> list)
	{
		PaymentKitManager.Log("*** SetProductIdList ***");
		// Duplicates are dropped and order is kept: ["a","b","a"] becomes ["a","b"].
		m_ProductIdList.Clear();

		for (int i = 0 ; i < list.Count ; ++i)
		{
			string item = list[i];
			if (m_ProductIdList.Contains(item) == false)
			{
				m_ProductIdList.Add(item);
			}
		}

		RequestProductDetails();
	}

	public void OnSetupFailed(string message)
	{
		GLog.Debug.LogError("** OnSetupFailed(" + message + ")");
	}

	public void OnUpdateProductDetails(ProductContainer products)
	{
		PaymentKitManager.Log("*** OnUpdateProductDetails ***");

		m_Products.Clear();

		foreach (Product product in products.Contents)
		{
			// The indexer is used, so when an id appears twice the later product is kept.
			m_Products[product.id] = product;
		}
	}

	public void OnQueryInventoryFailed(string message)
	{
		PaymentKitManager.Log("*** OnQueryInventoryFailed ***");

		// Runs the setup-success path again, which sends the product details request a second
		// time.
		OnSetupSucceeded(message);
	}

	private void RecvRestoreBuyDiaShop(object req, ApiClient client)
	{
		DiaShop.RecvBuyDiaShop(req, client);

		// Clearing the flag lets Update take the next queued purchase on a later frame.
		ClearProcessingRestorePurchase();
	}

	private void RecvRestoreBuyPackageItem(object req, ApiClient client)
	{
		PackageShop.RecvBuyPackageItem(req, client);

		ClearProcessingRestorePurchase();
	}

	private void ClearProcessingRestorePurchase()
	{
		m_processingRestorePurchase = false;
	}

	void Update()
	{
		if (m_PurchaseProcessList.Count > 0)
		{
			// Only one replay is in flight at a time. The next one waits until the server reply
			// clears the flag.
			if( m_processingRestorePurchase == false && m_confirmedProcessPurchase)
			{
				PurchaseDetail purchaseDetail = m_PurchaseProcessList[0];
				Purchase p = purchaseDetail.p;
				// The purchase is removed before sending. If no shop table matches, it is only
				// logged and the flag stays false, so the next entry goes on the next frame.
				m_PurchaseProcessList.RemoveAt(0);

				PaymentKitManager.Log(string.Format("restoring: {0}", p.productId));

				// find unfinished dia shop productId
				DiaShopTable diaShopTable = null;
				PackageShopTable packageShopTable = null;
				// The dia shop table is checked first, and the package table is looked up only
				// when no dia entry matches.
				diaShopTable = DiaShop.GetDiaShopTableByProductId(p.productId);
				if (diaShopTable == null)
				{
					packageShopTable = PackageShop.GetPackageShopTableByProductId(p.productId);
				}

				if (diaShopTable != null)
				{
					PaymentKitManager.Log("restoring dia");
					m_processingRestorePurchase = true;
					// On iPhone the stored receipt is sent with NO_SIGNATURE; elsewhere the
					// purchase data is sent with its Android signature.
					if (Application.platform == RuntimePlatform.IPhonePlayer)
					{
						MetaNetworkManager.SendBuyDiaShop(RecvRestoreBuyDiaShop, diaShopTable, purchaseDetail.iOSStoreReceipt, p.orderId, NO_SIGNATURE, 1);
					}
					else
					{
						MetaNetworkManager.SendBuyDiaShop(RecvRestoreBuyDiaShop, diaShopTable, p.data, p.orderId, p.androidSignature, 1);
					}
				}
				else if (packageShopTable != null)
				{
					PaymentKitManager.Log("restoring package");
					m_processingRestorePurchase = true;
					if (Application.platform == RuntimePlatform.IPhonePlayer)
					{
						MetaNetworkManager.SendBuyPackageShop(RecvRestoreBuyPackageItem, packageShopTable, purchaseDetail.iOSStoreReceipt, p.orderId, NO_SIGNATURE, 1);
					}
					else
					{
						MetaNetworkManager.SendBuyPackageShop(RecvRestoreBuyPackageItem, packageShopTable, p.data, p.orderId, p.androidSignature, 1);
					}
				}
				else
				{
					PaymentKitManager.Log("shop table was not found. " + p.productId);
				}
			}
			// Resetting here means a later batch needs a fresh 0.1 s confirmation before it is
			// replayed.
			if (m_PurchaseProcessList.Count == 0)
			{
				m_confirmedProcessPurchase = false;
			}
		}
	}

	public void OnPurchaseSucceeded(PurchaseContainer purchases)
	{
		PaymentKitManager.Log("*** OnPurchaseSucceeded ***");

		List<brameren.Payment.Product> productInfos = new List<brameren.Payment.Product>();
		foreach (brameren.Payment.Product product in m_Products.Values)
		{
			productInfos.Add(product);
		}

		foreach (Purchase purchase in purchases.Contents)
		{
			PaymentKitManager.Log(string.Format("orderId = {0}, productId = {1}, data={2}", purchase.orderId, purchase.productId, purchase.data));
		}
		if (m_SendApiDelegate != null)
		{
			Overlay.instance.DeactivateLoadingIndicator_All();

			int targetIndex = 0;
			// A buy or replay is active, so only the purchase whose productId equals
			// m_currentProductName is used. The first match wins.
			if (m_processingRestorePurchase || m_processingPayment)
			{
				bool error = true;
				// receipt 정보 중 productName을 기준으로 처리되지 않음
				// 다른 productName의 purchase를 받았는지를 형식적으로 확인만 한다
				// 목적 productName의 purchase가 없을 경우 처리 안된 거라고 판단
				for (int i = 0; i < purchases.Contents.Length; i++)
				{
					if (purchases.Contents[i].productId == m_currentProductName)
					{
						targetIndex = i;
						error = false;
						break;
					}
				}
				if (error)
				{
					PopupManager.instance.ClearAll();
					PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "IAP_Error_Product_Not_Found", "GameUI_Common_Ok", null);
					ResetPendingPayments();
					ClearProcessingRestorePurchase();
					return;
				}
			}
			else
			{
				// A buy delegate exists but neither flag is set, as after OnPurchaseAlreadyOwned
				// cleared m_processingPayment. The pending buy is dropped and every purchase is
				// queued for restore.
				ResetPendingPayments();
				ClearProcessingRestorePurchase();
				StartRestorePurchase(purchases);
				return;
			}
			// Only the matched purchase is sent to the server; any others in the container are not
			// sent on this path.
			m_SendApiDelegate(purchases.Contents[targetIndex].data, purchases.Contents[targetIndex].orderId, purchases.Contents[targetIndex].androidSignature);

			ResetPendingPayments();
		}
		else
		{
			// No buy is pending, so every purchase received is queued for restore.
			StartRestorePurchase(purchases);
		}
	}

	private void StartRestorePurchase(PurchaseContainer purchases)
	{
		PaymentKitManager.Log("### restoring unfinished payments....");
		foreach (Purchase item in purchases.Contents)
		{
			PurchaseDetail purchaseDetail = new PurchaseDetail();
			purchaseDetail.p = item;
			// The data is kept as the iOS receipt, and Update sends it in that role only on
			// iPhone.
			purchaseDetail.iOSStoreReceipt = item.data;
			m_PurchaseProcessList.Add(purchaseDetail);
		}

		// Update holds the queue until this Invoke sets m_confirmedProcessPurchase 0.1 s later.
		Invoke("OnConfirmRestorePurchases", 0.1f);
	}

	private void OnConfirmRestorePurchases()
	{
		m_confirmedProcessPurchase = true;
	}

	public void OnPurchaseFailed(string message)
	{
		PaymentKitManager.Log("*** OnPurchaseFailed : " + message);

		PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "IAP_Payment_Failed", "GameUI_Common_Ok", null);

		Overlay.instance.DeactivateLoadingIndicator_All();

		ResetPendingPayments();
	}

	public void OnPurchaseCanceled(string message)
	{
		PaymentKitManager.Log("*** OnPurchaseCanceled : " + message);

		PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "IAP_Payment_Canceled", "GameUI_Common_Ok", null);

		Overlay.instance.DeactivateLoadingIndicator_All();

		ResetPendingPayments();
	}

	public void OnPurchaseAlreadyOwned(string message)
	{
		PaymentKitManager.Log("*** OnPurchaseAlreadyOwned : " + message);

		if (m_processingRestorePurchase)
		{
		}

		if (m_processingPayment)
		{
			m_processingPayment = false;
		}

		// Clearing m_processingPayment above means the resumed purchase reaches
		// OnPurchaseSucceeded and goes down the restore path, unless a replay is in flight.
		Overlay.instance.ActivateLoadingIndicator(true, "PurchaseAlreadyOwned");
		// 실패했었던 receipt인 경우 처리하도록 돌아감...
		StartResumePayment();
	}

	public void OnPurchaseDeferred(string message)
	{
		PaymentKitManager.Log("*** OnPurchaseDeferred : " + message);

		Overlay.instance.DeactivateLoadingIndicator_All();
	}

	public void OnPurchaseFinished(bool isSuccess)
	{
		PaymentKitManager.Log("*** OnPurchaseFinished: " + isSuccess + " ***");
	}

	public void OnAgeResponse(brameren.gacct.AgeResponse response)
	{
	}

	public void OnChargeLimitResponse(brameren.gacct.ChargeLimitResponse response)
	{
	}

	public void OnVerifyResponse(brameren.gacct.VerifyResponse response)
	{
	}

    public void OnApplicationPause(bool pauseState)
    {
        PaymentKitManager.Log("*** OnApplicationPause : " + pauseState);

        if (m_bSetupSuccess == false)
        {
            // Not yet SetupSucceeded.
            // We have unfinished payments until paymentkit be setup successfully
            return;
        }

        // Payments are resumed only when the app returns from pause, not when it is paused.
        if (pauseState == false)
        {
            PaymentKit.ResumePayment();
        }
    }

	void Awake()
    {
        // The first instance wins; later ones are marked invalid, and the static reference is left
        // as it is.
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            m_isValidInstance = false;
        }
    }

	void OnDestroy()
	{
		// Only the registered instance clears the static reference, so destroying a duplicate
		// leaves it untouched.
		if (_instance == this)
        {
            _instance = null;
        }
	}

	private IEnumerator Start()
    {
        // Everything below runs one second after start.
        yield return new WaitForSeconds(1f);

        if (m_isValidInstance == false)
        {
            // A duplicate waits two more seconds and then ends without registering anything.
            yield return new WaitForSeconds(2f);
            yield break;
        }

        brameren.SendLog.SendLogKit.Initialize(string.Empty, string.Empty, string.Empty);
        PaymentKit.EventListener = this;
        Client.Listener = this;

        string userAgent = brameren.Device.System.GetUserAgent();
        if (!string.IsNullOrEmpty(userAgent))
		{
			brameren.gacct.Client.SetUserAgent(userAgent);
		}
		PaymentKitManager.Log("gacct user agent = " + userAgent);

        PaymentKitManager.Log("Wait initAndroid");
        // Checked every frame until PlatformManager has the key. m_bSetupSuccess stays false, so
        // StartPayment only logs, until OnSetupSucceeded is called.
        yield return new WaitUntil(delegate() { return PlatformManager.Instance.gotGooglePlayKey; });

        string googleKey = PlatformManager.Instance.GetGooglePlayPublicKey();
        PaymentKitManager.Log("Call initAndroid: " + googleKey);

        // It need set public-key before start payment work.
        PaymentKit.InitAndroid(googleKey);
    }

	public void StartPayment(string productId)
	{
		PaymentKitManager.Log("StartPayment");
		// Without setup this only logs; no loading indicator is shown and no payment starts.
		if (m_bSetupSuccess)
		{
			Overlay.instance.ActivateLoadingIndicator(true, "StartPayment");
			PaymentKit.StartPayment(productId);
		}
		else
		{
			PaymentKitManager.Log("Error start payment.. setup was not successful");
		}
	}

	public void StartResumePayment()
	{
		// Only iPhone and Android resume payments; other platforms do nothing.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			CallResumePayment();
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			CallResumePayment();
		}
	}

	private void CallResumePayment()
	{        
		PaymentKitManager.Log("ResumePayment");
		PaymentKit.ResumePayment();
	}

	public void FinishPaymentTransaction(string transactionId)
	{
		PaymentKitManager.Log("FinishPaymentTransaction: " + transactionId);
		if( m_finishTransaction )
			PaymentKit.FinishPaymentTransaction(transactionId);
	}

	public void StartBuyDia(ApiClient.OnRecvHandler onReceiveBuyDia, DiaShopTable diaTable)
    {
        // This stored state drives the later steps. Currency and price feed the limit check, and
        // the product id is used to match the receipt.
        m_CurrentCurrency = diaTable.MoneyType.ToString();
        TryGetUserAge();
		m_processingPayment = true;
		m_currentProductName = diaTable.ProductId;
		// The dia price is cast to long, while the package price is assigned directly.
		m_currntBuyPrice = (long)diaTable.BuyPrice;
        m_StartPaymentDelegate = () =>
        {
            PaymentKitManager.Log("### call payment delegate, productId = " + diaTable.ProductId);
            StartPayment(diaTable.ProductId);
        };

        // Captures the table and handler. OnPurchaseSucceeded later passes in the receipt, order
        // id and signature.
        m_SendApiDelegate = (string receiptInfo, string orderId, string signature) =>
        {
            MetaNetworkManager.SendBuyDiaShop(onReceiveBuyDia, diaTable, receiptInfo, orderId, signature, 1);
        };
    }

	public void StartBuyPackage(ApiClient.OnRecvHandler onReceiveBuyPackage, PackageShopTable pkgTable)
	{
		m_CurrentCurrency = pkgTable.MoneyType.ToString();
        TryGetUserAge();
		m_processingPayment = true;
		m_currentProductName = pkgTable.ProductId;
		m_currntBuyPrice = pkgTable.BuyPrice;
		m_StartPaymentDelegate = () =>
		{
			PaymentKitManager.Log("### call payment delegate, productId = " + pkgTable.ProductId);
			StartPayment(pkgTable.ProductId);
		};
		m_SendApiDelegate = (string receiptInfo, string orderId, string signature) =>
		{
			MetaNetworkManager.SendBuyPackageShop(onReceiveBuyPackage, pkgTable, receiptInfo, orderId, signature, 1);
		};
	}

	public void TryGetUserAge()
	{
		// The age is stored as "year/month"; an empty value means it was never entered, so the
		// popup asks for it.
		var ageStr = PlayerPrefs.GetString("PaymentUserAge", string.Empty);
		if (string.IsNullOrEmpty(ageStr))
		{
			PopupManager.instance.ShowPaymentPopup(OnClickOkPaymentSetAge, OnClickCancelPaymentSetAge);
		}
		else
		{
			var strTable = ageStr.Split('/');
			int year = int.Parse(strTable[0]);
			int month = int.Parse(strTable[1]);

			var deltaYear = DateTime.Now.Year - year;
			var deltaMonth = DateTime.Now.Month - month;
			// For example, 15 years and a month delta of -2 give 15 * 12 - 2 = 178 months. That is
			// under 240, so the monthly recheck applies.
			var totalMonth = deltaYear * 12 + deltaMonth;

			// 나이 변경 체크 1개월마다 1번 실행
			bool isMonthChanged = false;
			if (totalMonth < 240) // 20살 이상인 경우에는 나이 변경 체크를 하지 않음
			{
				var tempAgreeDate = PlayerPrefs.GetString("PaymentAgreeDate", string.Empty);
				DateTime agreeDateTime;
				// A missing or unreadable agree date counts as now, so it never triggers the popup
				// by itself.
				if (!string.IsNullOrEmpty(tempAgreeDate))
				{
					if (DateTime.TryParse(tempAgreeDate, out agreeDateTime) == false)
					{
						agreeDateTime = DateTime.Now;
					}
				}
				else
				{
					agreeDateTime = DateTime.Now;
				}

				// Any change in calendar month triggers the popup, even if the last agreement was
				// only a day earlier in the previous month.
				if (DateTime.Now.Month != agreeDateTime.Month || DateTime.Now.Year != agreeDateTime.Year)
				{
					isMonthChanged = true;
				}
			}

			if (isMonthChanged)
			{
				PopupManager.instance.ShowPaymentPopup(OnClickOkPaymentSetAge, OnClickCancelPaymentSetAge);
			}
			else
			{
				SendGAcctAgeByString(ageStr);
			}
		}
	}

	private void OnClickOkPaymentSetAge()
	{
		// An age already stored is kept, and the popup input is read only when none exists.
		// Confirming again just refreshes the agree date.
		var result = PlayerPrefs.GetString("PaymentUserAge", string.Empty);
		if (string.IsNullOrEmpty(result))
		{
			result = PopupManager.instance.GetPopupInputResult();
			PlayerPrefs.SetString("PaymentUserAge", result);
		}

		// Stored in UTC, in ISO 8601 form with milliseconds, and read back with DateTime.TryParse
		// in TryGetUserAge.
		string utcNowString = System.DateTime.UtcNow.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
		PlayerPrefs.SetString("PaymentAgreeDate", utcNowString);

		SendGAcctAgeByString(result);
	}

	private void OnClickCancelPaymentSetAge()
	{
		// Cancelling the age popup drops the pending buy, so no payment starts.
		ResetPendingPayments();
	}

	private void SendGAcctAgeByString(string ageStr)
	{
		// Expects "year/month"; int.Parse throws if either part is missing or not a number.
		var strTable = ageStr.Split('/');
		int year = int.Parse(strTable[0]);
		int month = int.Parse(strTable[1]);
		// The same handler is passed for both callbacks, and it tells them apart with IsError on
		// the request.
		MetaNetworkManager.Send_gAcctSetAge(OnRecvGAcctSetAge, OnRecvGAcctSetAge, year, month);
	}

	private void OnRecvGAcctSetAge(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktGAcctSetAge senseGAcctSetAge = (PktGAcctSetAge)req;
		if (senseGAcctSetAge.IsError() == false)
		{
			string deviceID = PlatformManager.Instance.GetDeviceAccountID();
			// Next step is the charge limit check, using the currency and price stored by
			// StartBuyDia or StartBuyPackage.
			MetaNetworkManager.Send_gAcctLimit(OnRecvGAcctLimit, OnRecvGAcctLimit, deviceID, m_CurrentCurrency, m_currntBuyPrice);
		}
		else
		{
			PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "IAP_Error_Set_Age", "GameUI_Common_Ok", null);
			ResetPendingPayments();
		}
	}

	private void OnRecvGAcctLimit(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktGAcctLimit senseGAcctLimit = (PktGAcctLimit)req;
		if (senseGAcctLimit.IsError() == false)
		{
			// A missing response or empty CanCharge counts as "false". ToLower makes the check
			// case-insensitive, so "True" passes.
			var canCharge = ((senseGAcctLimit.response == null || string.IsNullOrEmpty(senseGAcctLimit.response.CanCharge)) ? "false" : senseGAcctLimit.response.CanCharge.ToLower());
			if (canCharge == "true")
			{
				if (m_StartPaymentDelegate != null)
				{
					// The delegate is nulled after it runs, so a second limit reply cannot start
					// another payment.
					m_StartPaymentDelegate();
					m_StartPaymentDelegate = null;
				}
			}
			else
			{
				PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "IAP_Error_Payment_Limit", "GameUI_Common_Ok", null);
				ResetPendingPayments();
			}
		}
		else
		{
			// On a server error the pending buy is cleared without any popup.
			ResetPendingPayments();
		}
	}

	/// <summary>
	/// Clears the state StartBuyDia and StartBuyPackage set, except m_CurrentCurrency. The restore
	/// flag and queue are left alone.
	/// </summary>
	private void ResetPendingPayments()
	{
		m_StartPaymentDelegate = null;
		m_SendApiDelegate = null;
		m_currentProductName = string.Empty;
		m_currntBuyPrice = 0;
		m_processingPayment = false;
	}

	public static void EnableFinish()
	{
		m_finishTransaction = true;
	}
};
