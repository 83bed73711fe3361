/*
 * Keeps one game-wide controller alive across scenes. At startup it registers or logs in the user,
 * turns on Firebase analytics and starts in-app purchase setup. After that it handles loading
 * overlays, maintenance checks, currency purchases and local notifications. When register or login
 * answers, SetUserData stores the profile and calls InitPurchase, and PurchaseManager reports back
 * through the IPurchaseListener callbacks. UpdateLoading reads, every frame, the request counters
 * that OpenCommunication raises and CloseCommunication lowers, and fades the loading screen from
 * them.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using JALNEDOR;
using JALNEDOR.Purchase;
using JALNEDOR.Json;
using Object = UnityEngine.Object;

public class MainManager : MonoBehaviour, IPurchaseListener
{
	/// <summary>
	/// このゲームのマネージャー
	/// </summary>
	public static MainManager Instance = null;

	/// <summary>
	/// Error panel that OpenCommunicationError shows and Retry hides.
	/// </summary>
	[SerializeField]
	GameObject communicationError;

	/// <summary>
	/// 通信中に出す画面
	/// </summary>
	public SceneChangeEffect.Loading loading;

	/// <summary>
	/// 通信中に出す画面
	/// </summary>
	[SerializeField]
	private GameObject loadingTransparent;

	/// <summary>
	/// 今通信中の数
	/// </summary>
	private int communicationCount;
	/// <summary>
	/// Counts transparent requests on their own, so they show loadingTransparent at once with no
	/// fade and never touch the faded loading screen.
	/// </summary>
	private int communicationCountTransparent;

	[SerializeField]
	MaintenanceManager maintenanceManager;

	/// <summary>
	/// Set by MaintenanceCheck: true while the maintenance screen is open.
	/// </summary>
	[HideInInspector]
	public bool maintenance = false;

	/// <summary>
	/// 60 * 60 * 24 = 86400 seconds.
	/// </summary>
	private const int OneDay = 60 * 60 * 24; // 一日
	private const int Day1  = 1; // 一日目
	private const int Day2  = 3; // 二日目

	/// <summary>
	/// ユーザーの通信用データ
	/// </summary>
	public static User User { get; private set; }

	//ゲーム起動前に呼び出される
	//シーンの再読込で必要
	[RuntimeInitializeOnLoadMethod()]
	public static void RuntimeInitializeOnLoadMethod()
	{
		Scene scene = SceneManager.GetActiveScene();

		// Starting play from scene 0 jumps to scene 1. Starting from any other scene, for example
		// buildIndex 3, loads scene 0 first and then queues scene 3 again.
		if (scene.buildIndex == 0)
		{
			SceneManager.LoadScene(1);
		}
		else
		{
			SceneManager.LoadScene(0);
			SceneManager.LoadScene(scene.buildIndex);
		}
	}
	void Awake()
	{
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;

		// Keeps this object, and the state held in its fields, through every later scene load.
		DontDestroyOnLoad(gameObject);

		// Only the first instance becomes Instance. A later one is not destroyed and still runs
		// the rest of Awake, which replaces the static User.
		if (Instance == null)
		{
			Instance = this;
		}
		User = new User();
		JALNEDOR.Referrer referrer = new Referrer();

		// An empty GenerateId means no stored account. For a new user, the referrer and Firebase
		// calls must wait for the Register response, because the id only exists after it. With a
		// stored id they run at once, without waiting for Login.
		if (string.IsNullOrEmpty(User.GenerateId))
		{
			User.Register(json =>
			{
				//ユーザーが新規登録された時のみ行う処理
				referrer.SendReferrerTypeUser(json.user.generateId);
				InitializeFirebase(json.user.generateId);

				SetUserData(json);
			}, null);
		}
		else
		{
			User.Login(json =>
			{
				SetUserData(json);
			}, null);

			referrer.SendReferrerTypeUser(User.GenerateId);
			InitializeFirebase(User.GenerateId);
		}

		SaveData.SetLanguage();

		// Passing true registers for notifications before cancelling any pending ones.
		InitNotification(true);
	}

	void Update()
	{
		UpdateLoading();
	}

	private void InitializeFirebase(string userId)
	{
		// at game start, initialize the firebase SDK
		System.Action initialize = () => {
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
			FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
			FirebaseAnalytics.SetUserId(userId);
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
		};

		// If dependencies are ready, analytics is set up right away. Otherwise setup is retried
		// once after FixDependenciesAsync, and only an error is logged if they are still missing.
		DependencyStatus dependencyStatus = Firebase.FirebaseApp.CheckDependencies();

		if (dependencyStatus == DependencyStatus.Available)
		{
			initialize();
		}
		else
		{
			Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
				dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
				if (dependencyStatus == DependencyStatus.Available)
				{
					initialize();
				}
				else
				{
					Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
				}
			});
		}
	}

	private void SetUserData(UserJson json)
	{
		// With no user in the response, SetUserData returns early, so purchase setup is not
		// started from this path.
		if (json == null || json.user == null)
			return;

		SaveData.PublicId = json.user.publicId;
		SaveData.Name = json.user.name;

		// 課金周りの初期化
		InitPurchase(null);
	}

	#region 通信に関するメソッド

	/// <summary>
	/// API通信を開始！
	/// </summary>
	public void OpenCommunication(bool transparent)
	{
		Debug.Log("通信開始したよー");
		if (transparent)
		{
			communicationCountTransparent++;
			loadingTransparent.SetActive(true);
		}
		else
		{
			communicationCount++;
			loading.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// API通信が成功したら呼ぶ！
	/// </summary>
	public void CloseCommunication<T>(T r, bool transparent)
	{
		Debug.Log("通信終了したよー");
		if (transparent)
		{
			communicationCountTransparent--;
			// Clamped at zero, so a close with no matching open (0 - 1 = -1) resets to 0 instead
			// of going negative.
			if (communicationCountTransparent <= 0)
			{
				communicationCountTransparent = 0;
			}
		}
		else
		{
			communicationCount--;
			if (communicationCount <= 0)
			{
				communicationCount = 0;
			}
		}
	}

	/// <summary>
	/// メンテナンスチェック
	/// </summary>
	public bool MaintenanceCheck<T>(T r)
	{
		// メンテナンスJsonのため処理を終了
		if (r is MaintenanceManager.MaintenanceJson)
		{
			return true;
		}

		// Results that are not JsonBase also pass, and they clear the maintenance flag.
		var j = r as JsonBase;

		if (j != null)
		{
			// A result of 1 from comparing the server's version with Application.version is
			// handled like maintenance: the screen opens and the caller gets false.
			if (j.maintenance || ApplicationExtensions.CompareVersion(j.version, Application.version) == 1)
			{
				// メンテ中
				maintenanceManager.gameObject.SetActive(true);
				maintenanceManager.Open();
				maintenance = true;
				return false;
			}
		}

		maintenance = false;
		maintenanceManager.gameObject.SetActive(false);
		return true;
	}

	/// <summary>
	/// 画面操作しても大丈夫か確認するメソッド
	/// 通信が完了したら画面操作可能状態に
	/// しなかったら画面操作不可能状態に
	/// </summary>
	float speed = 0.04f;
	/// <summary>
	/// Runs each frame. At 0.04 per frame and the 60 fps target, a full fade in or out takes 25
	/// frames, about 0.42 seconds. The overlay stays up while any normal request is open or
	/// JsonController.FailedProcess is set.
	/// </summary>
	void UpdateLoading()
	{
		if (communicationCount <= 0 && JsonController.FailedProcess == null)
		{
			if (loading.canvasGroup.alpha > 0)
			{
				loading.canvasGroup.alpha -= speed;
				if (loading.canvasGroup.alpha < 0)
				{
					loading.canvasGroup.alpha = 0;
				}
			}
		}
		else
		{
			if (loading.canvasGroup.alpha < 1)
			{
				loading.canvasGroup.alpha += speed;
				if (loading.canvasGroup.alpha > 1)
				{
					loading.canvasGroup.alpha = 1;
				}
			}
		}

		// The object is disabled only after alpha reaches 0, so the fade-out stays visible.
		loading.gameObject.SetActive(loading.canvasGroup.alpha > 0);
		loadingTransparent.SetActive(communicationCountTransparent > 0);
	}

	/// <summary>
	/// 通信が失敗したとき
	/// </summary>
	public void OpenCommunicationError(bool transparent)
	{
		// Passes false only as a placeholder result, so the request's counter goes down before the
		// error panel opens.
		this.CloseCommunication(false, transparent);
		Debug.Log("通信失敗したよー");
		communicationError.SetActive(true);
	}

	/// <summary>
	/// 通信が失敗したときのリトライボタンを押す！
	/// </summary>
	public void Retry()
	{
		ButtonSound.PlayStatic(false);
		communicationError.SetActive(false);
		JsonController.RetryAll();
	}

	#endregion

	#region 通貨購入関連

	/// <summary>
	/// Runs once after product initialization succeeds, then is cleared.
	/// </summary>
	public System.Action purchaseAction;

	public System.Action buySuccessAction;

	private ProductJson productJson;

	/// <summary>
	/// Replaces any pending action that has not run yet.
	/// </summary>
	public void InitPurchase(System.Action action)
	{
		purchaseAction = null;

		purchaseAction = action;

		PurchaseManager.Initialize(this, User.GenerateId);
	}

	/// <summary>
	/// Ids not in the loaded product list are ignored. Every known product is sent to analytics.
	/// Diamond products also go through BuySuccessDiamond first.
	/// </summary>
	public void OnPurchaseSeccess(PurchaseJson purchaseJson)
	{
		if (purchaseJson == null)
		{
			return;
		}

		var productDto = GetProductDto(purchaseJson.productId);

		if (productDto == null)
		{
			return;
		}

		// ダイヤならダイヤ購入成功時の処理
		if (CheckProductDiamond(purchaseJson.productId))
		{
			this.BuySuccessDiamond(productDto);
		}

		//GoogleAnalyticsに送る
		GoogleAnalytics.LogPurchase(
			productDto.id,
			productDto.productId,
			productDto.spriteName,
			productDto.price.ToString(),
			productDto.volume.ToString(),
			purchaseJson.transactionId);

		// Any exception from AppsFlyerCustom.Purchase is caught and dropped, so it does not escape
		// this callback.
		try
		{
			AppsFlyerCustom.Purchase(productDto.price);
		}
		catch 
		{
		}
	}

	public void SetBuySuccessAction(System.Action action)
	{
		buySuccessAction = null;

		buySuccessAction = action;
	}

	/// <summary>
	/// ダイヤを使った購入が成功したらここ
	/// </summary>
	private void BuySuccessDiamond(ProductDto p)
	{
		// 課金履歴を保存しておく
		SaveData.PurchaseNum++;

		// ヒスログにも入れる
		DataManager.InsertHstItem(
			DataManager.GetType.Purchase,
			Category.Item,
			2,
			DataManager.GetCurrencyValue(Currency.Diamond),
			DataManager.GetCurrencyValue(Currency.Diamond) + p.volume,
			Currency.None,
			0);


		// 所持金同期
		GetUserUnitItem();

		// ここで呼び出し
		if (buySuccessAction != null)
		{
			// The one-shot callback fires right away, not after GetUserUnitItem's response.
			buySuccessAction();
			buySuccessAction = null;
		}
	}

	public static bool HasProductJson()
	{
		if (Instance == null)
		{
			return false;
		}

		return Instance.productJson != null
			&& Instance.productJson.productList != null
			&& Instance.productJson.productList.Length > 0;
	}

	public static ProductDto[] GetProductList()
	{
		if (Instance != null
			&& Instance.productJson != null
			&& Instance.productJson.productList != null
			&& Instance.productJson.productList.Length > 0)
		{
			return Instance.productJson.productList;
		}

		return null;
	}

	public static bool CheckProductDiamond(ProductDto p)
	{
		if (p == null)
		{
			return false;
		}

		return CheckProductDiamond(p.productId);
	}

	public static bool CheckProductDiamond(string productId)
	{
		// A case-sensitive substring match, so any product id containing "diamond" counts.
		return productId.Contains("diamond");
	}

	public void OnInitializeSeccess(ProductJson json)
	{
		// Keeps the product list that Purchase and GetProductDto search later.
		productJson = json;

		// 初期化処理でここ呼び出し
		if (purchaseAction != null)
		{
			purchaseAction();
			purchaseAction = null;
		}
	}

	/// <summary>
	/// Holds the requested id while products initialize, so the parameterless Purchase can carry it
	/// forward.
	/// </summary>
	private string productIdWork = string.Empty;

	public void Purchase()
	{
		Purchase(productIdWork, false, null);
	}

	public void Purchase(string productId, bool init = true, System.Action buySuccessAction = null)
	{
		int index = -1;

		if (productJson == null || productJson.productList == null || productJson.productList.Length <= 0)
		{
			//課金アイテムが存在しない場合
			if (init)
			{
				//課金アイテムがまだ初期化されていない場合
				productIdWork = productId;
				// If products are not loaded, the id is stored and initialization is started with
				// the parameterless overload as its callback. That overload calls back with init
				// false, so a second empty list cannot start another loop. The buySuccessAction
				// from the first call is not carried over.
				InitPurchase(Purchase);
			}

			return;
		}

		for (int ii = 0, length = productJson.productList.Length; ii < length; ii++)
		{
			if (productJson.productList[ii] == null)
			{
				continue;
			}

			if (productJson.productList[ii].productId == productId)
			{
				// PurchaseManager takes a 1-based index: a match at position 0 sends 1. An index
				// of 0 or less means no match, and nothing is bought.
				index = ii + 1;
				break;
			}
		}

		if (index > 0)
		{
			SetBuySuccessAction(buySuccessAction);
			PurchaseManager.Purchase(index);
		}
	}

	/// <summary>
	/// Linear search that skips null entries. It returns null when the list is missing or has no
	/// matching id.
	/// </summary>
	private ProductDto GetProductDto(string productId)
	{
		if (productJson == null || productJson.productList == null || productJson.productList.Length <= 0)
		{
			return null;
		}

		ProductDto p = null;

		for (int ii = 0, length = productJson.productList.Length; ii < length; ii++)
		{
			p = productJson.productList[ii];

			if (p == null)
			{
				continue;
			}

			if (p.productId == productId)
			{
				return p;
			}
		}

		return null;
	}

	public void OnInitializeFailed(string error)
	{
		// 初期化失敗
	}

	public void OnPurchaseFailed(string error)
	{
		// 購入失敗
		// 通信などでクライアント側から無視できるエラー時もここ
	}

	public void OnRegisterPurchaseDeferred(UnityEngine.Purchasing.Product product)
	{
		// 保留中
	}

	public void OnRestoreTransactionsSuccess(bool result)
	{
		// 購入リストア成功
	}

	public void OnRestoreTransactionsFailed(string error)
	{
		// 購入リストア失敗
	}

	#endregion
	#region Json通信処理/Success/Failedメソッド

	public void GetUserUnitItem(System.Action success = null)
	{
		new JsonController<DataJson>(
			Url.Data("GetUserUnitItem"),
			j => {
				// The data is applied before the optional callback, so the callback sees the
				// refreshed units, items and data.
				Success(j);

				if (success != null)
				{
					success();
				}
			},
			args: new object[]
			{
				"generate_id", User.GenerateId
			});
	}

	private void Success(DataJson j)
	{
		// Apiから正常に結果が返ってきた場合の処理。

		if (j == null)
		{
			return;
		}

		if (j.userUnit != null)
		{
			// The old list is emptied before it is replaced, so any code still holding it sees it
			// empty.
			DataManager.UserUnit.Clear();
			DataManager.UserUnit = j.userUnit;
		}

		if (j.userItem != null)
		{
			DataManager.UserItem.Clear();
			DataManager.UserItem = j.userItem;
		}

		if (j.dataDto != null)
		{
			DataManager.Data = j.dataDto;
		}
	}

	public class DataJson : JsonBase
	{
		public System.Collections.Generic.List<UserUnitDto> userUnit;
		public System.Collections.Generic.List<UserItemDto> userItem;
		public DataDto dataDto;
	}

	public void TutorialProgressUpdate(int progress, System.Action success = null)
	{
		new JsonController<DataJson>(
			Url.Data("TutorialProgressUpdate"),
			j => {
				// The local tutorial progress changes only after a non-null response, and so does
				// the callback.
				if (j == null)
				{
					return;
				}

				DataManager.Data.tutorial_progress = progress;

				if (success != null)
				{
					success();
				}
			},
			args: new object[]
			{
				"generate_id", User.GenerateId,
				"progress", progress
			});
	}

	#endregion
	#region ローカル通知

	private void OnApplicationPause(bool pause)
	{
		// Pausing schedules reminders. Resuming, or coming back to the app, cancels them, so they
		// only go off while the app is in the background.
		if (pause)
		{
			//アプリが閉じられたとき
			this.SetNotification();
		}
		else
		{
			//アプリ起動または復帰時
			InitNotification(false);
		}
	}

	private void OnApplicationQuit()
	{
	}

	private void InitNotification(bool start)
	{
		if (start)
		{
			LocalNotification.RegisterForNotifications();
		}

		LocalNotification.CancelAllLocalNotifications();
	}

	/// <summary>
	/// 通知セット
	/// </summary>
	private void SetNotification()
	{
		// Nothing is scheduled when the player has turned notifications off.
		if (!SaveData.Notification)
		{
			return;
		}

		string title = Localization.GetText("t220");
		string message1 = Localization.GetText("t221");
		string message2 = Localization.GetText("t222");
		string message3 = Localization.GetText("t223");

		int timeRewardTime = TimeRewardManager.GetRestTime();

		if (timeRewardTime > 0)
		{
			// Notification 1 is set only while a time reward is still pending, using its remaining
			// time.
			LocalNotification.SetNotificationAndroid(1, title, message1, "", "", timeRewardTime, true);
		}

		if (LoginBonusManager.loginTime > 0)
		{
			// Seconds since the login bonus time. If that was 3600 seconds ago, the two reminders
			// are set at 86400 - 3600 = 82800 and 3 * 86400 - 3600 = 255600.
			int time = (int)(Time.realtimeSinceStartup - LoginBonusManager.loginTime);
			LocalNotification.SetNotificationAndroid(2, title, message2, "", "", OneDay - time, true);
			LocalNotification.SetNotificationAndroid(3, title, message3, "", "", Day2 * OneDay - time, true);
		}
	}
	#endregion
}
