/*
 * Runs a PlayFab client session from one Unity object that persists across scene loads. It logs
 * players in or registers them by email, by anonymous custom ID, or by an anonymous login followed
 * by registration. It shows progress and error panels, and it loads the interface scene once a
 * profile arrives. After login it requests the inventory and three catalogs at once, then polls
 * every half second until all four answers are in. It tags inventory items with their catalog
 * class and runs a stored callback. Cloud Script calls that change items end by refetching
 * inventory, and several failures retry after two seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using dalvinia;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FriendInfo = PlayFab.ClientModels.FriendInfo;

/// <summary>
/// Other scripts reach it through the static instance; Awake keeps the first live copy across scene
/// loads.
/// </summary>
public class PlayFabTesting : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake when no live copy exists yet.
	/// </summary>
	public static PlayFabTesting instance = null;

	/// <summary>
	/// Paired with the instance check in Awake, so a copy can take over when the earlier one was
	/// destroyed.
	/// </summary>
	private static bool created;

	public string playerName = "noname";

	public InputField nameField_Register;
	public InputField emailField_Register;
	public InputField passwordField_Register;
	public InputField emailField_Login;
	public InputField passwordField_Login;

	public Text nameText;
	public Text idText;

	public GameObject uiConnectingCenter;
	public GameObject uiLoadingCorner;
	public GameObject uiLoadingCenter;
	public GameObject uiRegistration;
	public GameObject uiLogin;
	public GameObject uiError;
	public GameObject uiButtonMenu;

	public GameObject autentificationCanvas;
	public GameObject autentificationCamera;

	public Text textErrorInfo;
	public Text textErrorId;
	public UnityEvent eventUIUsageEffect;

	/// <summary>
	/// Holds the email typed for registration or login. The success callbacks receive no email, so
	/// they read it from here to save it to PlayerPrefs.
	/// </summary>
	private string cachedEmail;

	public GetUserInventoryResult playerInventory;
	public GetCatalogItemsResult catalogCards;
	public GetCatalogItemsResult catalogWeapons;
	public GetCatalogItemsResult catalogResources;
	/// <summary>
	/// Each flag is set by one of the four responses that GetInventory requests and cleared by
	/// ReloadInventory. WaitingForCatalogs merges only when all four are true.
	/// </summary>
	bool gotInventory = false;
	bool gotCatalogCards=false;
	bool gotCatalogWeapons = false;
	bool gotCatalogResources = false;

	/// <summary>
	/// Runs after the inventory and catalogs are merged, and after UpdateInventorySuccess. It stays
	/// set between calls because a null argument never replaces it.
	/// </summary>
	private D_GetUserInventory d_getInventoryRequest;
	/// <summary>
	/// Shared by card insertion, card ejection and color changes. The last non-null callback passed
	/// in is the one their result handlers invoke.
	/// </summary>
	private D_GetUserInventory d_InsertCardsRequest;

	public LoginResult loginResult;

	public GameObject menuMusicObject;

	/// <summary>
	/// True from AnonymousRegistrationLogin until RegisterUser clears it. OnLoginFailure reads it
	/// to decide whether an unmapped error retries.
	/// </summary>
	private bool AnonymousRegistrationLoginStarted = false;

	/// <summary>
	/// The most recent full user-data read. SetPlayerChoosenWeapons patches it locally, and
	/// GetPlayerChoosenWeapons reads it instead of the server when it is set.
	/// </summary>
	public Dictionary<string, UserDataRecord> userData;

	private void Awake()
	{
		// A login screen loaded again after the demo level takes over from the one the demo destroyed.
		if (!created || !instance)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			created = true;
		}

		// The 30 fps cap is honored only because vSync is switched off on the next line.
		Application.targetFrameRate = 30;
		QualitySettings.vSyncCount = 0;
	}

	private void Start()
	{
		eventUIUsageEffect.Invoke();
		// The saved name picks the first panel. An empty or one-character name shows the button
		// menu; a longer one prefills the saved email and opens the login panel.
		playerName = PlayerPrefs.GetString ("PlayerName", string.Empty);

		nameText.text = playerName;

		if (playerName.Length < 2)
		{
			nameText.text = "noname";
			uiButtonMenu.SetActive(true);
		}
		else
		{
			nameText.text = playerName;
			emailField_Login.text = PlayerPrefs.GetString ("PlayerEmail", string.Empty);
			uiButtonMenu.SetActive(false);
			uiLogin.SetActive(true);
		}
	}

	/// <summary>
	/// Attaches a username, email and password to the account that is already logged in. In the
	/// anonymous flow that is the fresh custom-ID account.
	/// </summary>
	public void RegisterUser()
	{
		// Cleared so that a failure here shows an error instead of looping back into a new
		// anonymous login.
		AnonymousRegistrationLoginStarted = false;

		uiLoadingCenter.SetActive(true);
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();

		var request = new AddUsernamePasswordRequest
		{
			Email = emailField_Register.text,
			Username = nameField_Register.text,
			Password = passwordField_Register.text
		};

		cachedEmail = emailField_Register.text;
		
		PlayFabClientAPI.AddUsernamePassword(request, OnRegisterSuccess, OnLoginFailure);
	}

	string SavedPlayFabId = "";

	/// <summary>
	/// Each call, including every retry from Relogin, logs in with a new random GUID and
	/// CreateAccount set. Each attempt therefore creates a separate account before RegisterUser
	/// runs with the register fields.
	/// </summary>
	public void AnonymousRegistrationLogin()
	{
		AnonymousRegistrationLoginStarted = true;

		uiError.SetActive(false);

        uiLoadingCenter.SetActive(true);

		var request = new LoginWithCustomIDRequest
        {
            CustomId = Guid.NewGuid().ToString(),
            CreateAccount = true
        };
		PlayFabClientAPI.LoginWithCustomID(request, AnonymousRegistrationLoginSuccess, OnLoginFailure);
	}

	void AnonymousRegistrationLoginSuccess(LoginResult result)
	{
		eventUIUsageEffect.Invoke();
		uiLoadingCenter.SetActive(false);
		Debug.Log("[PlayFab] AnonymousRegistrationLoginSuccess");

		RegisterUser ();
	}

	/// <summary>
	/// Creates an account the same way, but its success handler only hides the spinner; it does not
	/// store the login result or load a scene.
	/// </summary>
	public void AnonymousLogin()
	{
		uiLoadingCenter.SetActive(true);

		var request = new LoginWithCustomIDRequest
		{
			CustomId = Guid.NewGuid().ToString(),
			CreateAccount = true
		};
		PlayFabClientAPI.LoginWithCustomID(request, OnAnonimousLoginSuccess, OnLoginFailure);
	}

	/// <summary>
	/// Email login. On success the chain is OnLoginSuccess, then the profile request, then
	/// OnLoadProfileSuccess, which loads the scene.
	/// </summary>
	public void Login()
	{
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();
        uiLoadingCenter.SetActive(true);
		cachedEmail = emailField_Login.text;
		var request = new LoginWithEmailAddressRequest { Email = emailField_Login.text, Password = passwordField_Login.text};
		PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginSuccess, OnLoginFailure);
	}

	/// <summary>
	/// The display-name update has no success handler, but its failure still reaches
	/// OnLoginFailure. FirstLoginAward and LoadGameScene run at once without waiting for either
	/// request.
	/// </summary>
	private void OnRegisterSuccess(AddUsernamePasswordResult result)
	{

		uiLoadingCenter.SetActive(false);
		nameText.text = result.Username;
		var request = new UpdateUserTitleDisplayNameRequest { DisplayName = result.Username};
		PlayFabClientAPI.UpdateUserTitleDisplayName(request, null, OnLoginFailure);

		playerName = result.Username;
		nameText.text = playerName;
		PlayerPrefs.SetString ("PlayerName", playerName);
		PlayerPrefs.SetString ("PlayerEmail", cachedEmail);

		uiRegistration.SetActive (false);
		uiLoadingCorner.SetActive (true);

		Debug.Log("[PlayFab] OnRegisterSuccess for" + playerName + " " + cachedEmail);

		FirstLoginAward ();

		LoadGameScene ();
	}

	private void OnAnonimousLoginSuccess(LoginResult result)
	{
		eventUIUsageEffect.Invoke();
		uiLoadingCenter.SetActive(false);
		Debug.Log("[PlayFab] OnAnonimousLoginSuccess");
	}

	/// <summary>
	/// The scene load waits for the profile request. SavedPlayFabId is kept because every later
	/// GetUserData call uses it.
	/// </summary>
	private void OnLoginSuccess(LoginResult result)
	{
		eventUIUsageEffect.Invoke();
		uiError.SetActive(false);
		uiLoadingCenter.SetActive(false);

		var request = new GetPlayerProfileRequest {PlayFabId = result.PlayFabId};
		SavedPlayFabId = result.PlayFabId;
		PlayFabClientAPI.GetPlayerProfile(request, OnLoadProfileSuccess, OnLoginFailure);

		PlayerPrefs.SetString ("PlayerEmail", cachedEmail);
		idText.text = result.PlayFabId;

		Debug.Log("[PlayFab] OnLoginSuccess for:" + result.PlayFabId);

		uiLogin.SetActive(false);
		uiLoadingCorner.SetActive (true);

		loginResult = result;
	}

	/// <summary>
	/// The display name becomes the saved PlayerName. On the next launch Start then opens the login
	/// panel, provided the name has at least two characters.
	/// </summary>
	private void OnLoadProfileSuccess(GetPlayerProfileResult result)
	{
		eventUIUsageEffect.Invoke();
		nameText.text = result.PlayerProfile.DisplayName;

		playerName = result.PlayerProfile.DisplayName;
		PlayerPrefs.SetString ("PlayerName", playerName);

		Debug.Log("[PlayFab] OnLoadProfileSuccess for:" + result.PlayerProfile.DisplayName);

		LoadGameScene ();
    }

	/// <summary>
	/// Shared failure handler for login, registration, the display-name update and the profile
	/// load. Four error codes get their own message and code. Any other error counts as a lost
	/// connection. For example, a network error during AnonymousRegistrationLogin shows the
	/// retrying text and starts Relogin, which begins again with a new GUID.
	/// </summary>
	private void OnLoginFailure(PlayFabError error)
	{
		eventUIUsageEffect.Invoke();

		uiLoadingCenter.SetActive(false);

		Debug.LogError("[PlayFab] OnLoginFailure:" + error.GenerateErrorReport());

		uiError.SetActive(true);

		if (error.Error == PlayFabErrorCode.InvalidParams)
		{
			textErrorInfo.text = "ERROR: invalid username (2-20 characters) or password (6-100 characters)";
			textErrorId.text = "000-01";
		}
		else if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
		{
			textErrorInfo.text = "ERROR: username or email already in use";
			textErrorId.text = "000-02";
		}
		else if (error.Error == PlayFabErrorCode.InvalidEmailOrPassword)
		{
			textErrorInfo.text = "ERROR: invalid email or password.";
			textErrorId.text = "000-04";
		}
		else if (error.Error == PlayFabErrorCode.UnableToConnectToDatabase)
		{
			textErrorInfo.text = "ERROR:  unable to connect to database. Retry later.";
			textErrorId.text = "000-03";
		}
		else
		{
			if (AnonymousRegistrationLoginStarted == true) {
				textErrorInfo.text = "ERROR:  no connection. Retrying after 2 seconds...";
			} else {
				textErrorInfo.text = "ERROR:  no connection. Retry later.";
			}
			textErrorId.text = "000-00";

			if (AnonymousRegistrationLoginStarted == true) {
				StartCoroutine (Relogin ());
			}
		}
	}
		
	/// <summary>
	/// Hides the error panel and restarts the whole anonymous registration flow after the delay.
	/// </summary>
	private IEnumerator Relogin()
	{
		yield return new WaitForSeconds(2.0f);
		uiError.SetActive(false);
		AnonymousRegistrationLogin ();
	}

	/// <summary>
	/// The camera and canvas belong to this persistent object, so they are hidden by hand; loading
	/// the scene by name does not remove them.
	/// </summary>
	public void LoadGameScene()
	{
		autentificationCamera.SetActive(false);
		autentificationCanvas.SetActive(false);

		SceneManager.LoadScene("_BASE_INTERFACES_SCENE");
	}

	////////////////////// CATALOGS

	public void GetInventory(D_GetUserInventory d_getinv)
	{
		// The four requests are independent and may answer in any order. A failure of any of them
		// schedules a full retry through GetInventoryFailure.
		GetUserInventoryRequest getInventoryRequest = new GetUserInventoryRequest();
		PlayFabClientAPI.GetUserInventory(getInventoryRequest, 
			(result) => { GetInventorySuccess(result); },
			(error) => { GetInventoryFailure(error); });

		GetCatalogItemsRequest getCardsRequest = new GetCatalogItemsRequest();
		getCardsRequest.CatalogVersion = "cards";
		PlayFabClientAPI.GetCatalogItems (getCardsRequest, 
			(result) => { GetCatalogCards(result); },
			(error) => { GetInventoryFailure(error); });

		GetCatalogItemsRequest getWeaponsRequest = new GetCatalogItemsRequest();
		getWeaponsRequest.CatalogVersion = "weapons";
		PlayFabClientAPI.GetCatalogItems (getWeaponsRequest, 
			(result)=>{ GetCatalogWeapons(result); },
			(error) => { GetInventoryFailure(error); });

		GetCatalogItemsRequest getResourcesRequest = new GetCatalogItemsRequest();
		getResourcesRequest.CatalogVersion = "resources";
		PlayFabClientAPI.GetCatalogItems (getResourcesRequest, 
			(result)=>{ GetCatalogResources(result); },
			(error) => { GetInventoryFailure(error); });

		// Passing null keeps the earlier callback, so ReloadInventory() reruns whatever callback
		// was stored last.
		if (d_getinv != null) {
			d_getInventoryRequest = d_getinv;
		}
		// Each call starts its own polling coroutine, which keeps polling until all four flags are
		// set.
		StartCoroutine (WaitingForCatalogs ());
	}

	/// <summary>
	/// Uses PlayFabServerAPI rather than the client API. The tables dictionary is passed to
	/// outMethod, and its int result is ignored.
	/// </summary>
	public void GetLootTable(string tableId, Func<Dictionary<string, PlayFab.ServerModels.RandomResultTableListing>, int> outMethod, string catalog )
	{
		var request = new PlayFab.ServerModels.GetRandomResultTablesRequest
		{
			CatalogVersion = catalog,
			TableIDs = new List<string>{tableId},
		};
		PlayFabServerAPI.GetRandomResultTables(request
			, (result) => { outMethod(result.Tables); },
			(error) => { Debug.LogError(error.GenerateErrorReport()); });
	}

	private void GetCatalogCards(GetCatalogItemsResult result)
	{
		catalogCards = result;
		gotCatalogCards = true;
	}

	private void GetCatalogResources(GetCatalogItemsResult result)
	{
		catalogResources = result;
		gotCatalogResources = true;
	}

	private void GetCatalogWeapons(GetCatalogItemsResult result)
	{
		catalogWeapons = result;
		gotCatalogWeapons = true;
	}

	/// <summary>
	/// Weapons with null or empty custom data get Level 1 and Quality 1 in the local copy only;
	/// nothing is sent back to the server.
	/// </summary>
	private void GetInventorySuccess (GetUserInventoryResult result)
	{
		playerInventory = result;

		foreach (var ii in playerInventory.Inventory) {
			if (ii.CatalogVersion.Equals ("weapons")) {
				if (ii.CustomData == null || ii.CustomData.Count == 0) {
					Dictionary<string,string> parametrs = new Dictionary<string, string>();
					parametrs.Add("Level","1");
					parametrs.Add("Quality","1");
					ii.CustomData = parametrs;
				}
			}
		}
		gotInventory = true;
	}

	/// <summary>
	/// Checks again every 0.5 s by starting a fresh coroutine. If one request failed, its flag
	/// stays false and polling continues while GetInventoryDelayed retries.
	/// </summary>
	IEnumerator WaitingForCatalogs()
	{
		yield return new WaitForSeconds (0.5f);
		if (gotCatalogCards && gotCatalogResources && gotCatalogWeapons && gotInventory) {
			// Each item takes ItemClass from the weapon catalog entry with the same ItemId, or
			// failing that from the card catalog. The resources catalog is waited for but not used
			// here.
			foreach (var item in playerInventory.Inventory) {
				bool flag = false;
				foreach (var weapon in catalogWeapons.Catalog) {
					if (item.ItemId.Equals (weapon.ItemId)) {
						item.ItemClass = weapon.ItemClass;
						// Only null is filled in here; empty weapon data was already given
						// defaults in GetInventorySuccess.
						if (item.CustomData == null) {
							Dictionary<string,string> parametrs = new Dictionary<string, string>();
							parametrs.Add("Level","1");
							parametrs.Add("Quality","1");
							item.CustomData = parametrs;
						}
						flag = true;
						break;
					}
				}
				if (!flag) {
					foreach (var card in catalogCards.Catalog) {
						if (item.ItemId.Equals (card.ItemId)) {
							item.ItemClass = card.ItemClass;
							flag = true;
							break;
						}
					}
				}
			}
			// Runs the stored callback only after every item has been tagged.
			d_getInventoryRequest.Invoke ();
			Debug.Log("[Playfab] Inventory loaded.");

			// Pairs with the SyncUIShow call in ReloadInventory().
			if (PhotonGameManager.instance) {
				PhotonGameManager.instance.SyncUIHide ();
			}
		} else {
			StartCoroutine (WaitingForCatalogs ());
		}
	}

	/// <summary>
	/// Stops any pending retry before starting a new one, so several failures collapse into one
	/// retry. If the cards and weapons requests both fail, the second stops the first coroutine,
	/// and one GetInventory call runs 2 s later.
	/// </summary>
	private void GetInventoryFailure(PlayFabError error)
	{
		Debug.LogError ("[Playfab] Failed to load inventory: " + error.GenerateErrorReport());

		if (getInventoryDelayedCoroutine != null) {
			StopCoroutine (getInventoryDelayedCoroutine);
		}

		getInventoryDelayedCoroutine = StartCoroutine (GetInventoryDelayed ());
	}

	private Coroutine getInventoryDelayedCoroutine;

	private IEnumerator GetInventoryDelayed()
	{
		yield return new WaitForSeconds (2.0f);
		GetInventory (d_getInventoryRequest);
	}


	/// <summary>
	/// After this Cloud Script call succeeds, UpdateCardDataResult refetches only the inventory,
	/// not the catalogs.
	/// </summary>
	public void UpdateCardData (string card_ID, string exp_Was, string exp_Add, string a_cr, string a_cb)
	{
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "UpdateCardExp",
			FunctionParameter = new{card = card_ID, expWas = exp_Was, expAdd = exp_Add, cr = a_cr, cb = a_cb},
			GeneratePlayStreamEvent = true,
		}, UpdateCardDataResult, UpdateCardDataError);
	}

	public void UpdateWeaponData (string weapon_ID, string exp_Add)
	{
		Debug.Log ("update data for " + weapon_ID + " with " + exp_Add);

		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "UpdateWeaponExp",
			FunctionParameter = new{ weapon = weapon_ID, expAdd = exp_Add },
			GeneratePlayStreamEvent = true,
		}, UpdateCardDataResult, UpdateCardDataError);
	}

	/// <summary>
	/// Shared success handler for the experience updates, AddResource, AddWeaponBox and AddCard. A
	/// failed refetch goes to GetInventoryFailure, which schedules a full reload with catalogs.
	/// </summary>
	public void UpdateCardDataResult(ExecuteCloudScriptResult result)
	{
		Debug.Log("[PlayFab] UpdateCardDataResult:" + result.Logs);

		GetUserInventoryRequest getInventoryRequest = new GetUserInventoryRequest();
		PlayFabClientAPI.GetUserInventory(getInventoryRequest, 
			UpdateInventorySuccess, GetInventoryFailure);

	}

	/// <summary>
	/// Used when in_NoUpdate is true; it only logs, so the local inventory is left unchanged.
	/// </summary>
	public void UpdateItemDataResult_NoUpdate(ExecuteCloudScriptResult result)
	{
		Debug.Log("[PlayFab] UpdateItemDataResult_NoUpdate:" + result.Logs);

	}

	/// <summary>
	/// Replaces playerInventory without the ItemClass tagging or weapon defaults that
	/// WaitingForCatalogs applies.
	/// </summary>
	private void UpdateInventorySuccess(GetUserInventoryResult result)
	{
		playerInventory = result;
		gotInventory = true;
		d_getInventoryRequest.Invoke ();
	}

	public void UpdateCardDataError(PlayFabError error)
	{
		Debug.LogError("[PlayFab] UpdateCardDataError:" + error.GenerateErrorReport());
	}

	/// <summary>
	/// in_NoUpdate chooses between refetching inventory and only logging. Each failure schedules
	/// another attempt with the same arguments after 2 s, so attempts continue until one succeeds.
	/// </summary>
	public void AddResourceToInventory (int count, string in_resourceID, bool in_NoUpdate = false)
	{
		if (in_NoUpdate == false) {
			PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest () {
				FunctionName = "AddResource",
				FunctionParameter = new{resourceId = in_resourceID, count = count},
				GeneratePlayStreamEvent = true,
			}, UpdateCardDataResult, (PlayFabError error) => {
				Debug.LogError("[PlayFab] AddResourceToInventoryError" + error.GenerateErrorReport());

				StartCoroutine(AddResourceToInventoryEnumerator(count, in_resourceID, in_NoUpdate));
			});
		} else {
			PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest () {
				FunctionName = "AddResource",
				FunctionParameter = new{resourceId = in_resourceID, count = count},
				GeneratePlayStreamEvent = true,
			}, UpdateItemDataResult_NoUpdate, (PlayFabError error) => {
				Debug.LogError("[PlayFab] AddResourceToInventoryError" + error.GenerateErrorReport());

				StartCoroutine(AddResourceToInventoryEnumerator(count, in_resourceID, in_NoUpdate));
			});
		}
	}

	private IEnumerator AddResourceToInventoryEnumerator (int count, string in_resourceID, bool in_NoUpdate = false)
	{
		yield return new WaitForSeconds (2.0f);
		AddResourceToInventory (count, in_resourceID, in_NoUpdate);
	}

	/// <summary>
	/// Unlike AddResourceToInventory, a failure here is only logged and not retried.
	/// </summary>
	public void AddWeaponBoxToInventory (int count, string in_resourceID, int in_levelMax, string in_catalog, bool in_NoUpdate=false)
	{
		if (in_NoUpdate == false) {
			PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest () {
				FunctionName = "AddWeaponBox",
				FunctionParameter = new { weaponId = in_resourceID, count = count, levelMax = in_levelMax, catalog = in_catalog },
				GeneratePlayStreamEvent = true,
			}, UpdateCardDataResult, UpdateCardDataError);
		} else {
			PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest () {
				FunctionName = "AddWeaponBox",
				FunctionParameter = new { weaponId = in_resourceID, count = count, levelMax = in_levelMax, catalog = in_catalog },
				GeneratePlayStreamEvent = true,
			}, UpdateItemDataResult_NoUpdate, UpdateCardDataError);
		}
	}

	public void AddCardToInventory(string in_cardID, bool in_NoUpdate=false)
	{
		if (in_NoUpdate == false) {
			PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest () {
				FunctionName = "AddCard",
				FunctionParameter = new {cardId = in_cardID},
				GeneratePlayStreamEvent = true,
			}, UpdateCardDataResult, UpdateCardDataError);
		} else {
			PlayFabClientAPI.ExecuteCloudScript (new ExecuteCloudScriptRequest () {
				FunctionName = "AddCard",
				FunctionParameter = new {cardId = in_cardID},
				GeneratePlayStreamEvent = true,
			}, UpdateItemDataResult_NoUpdate, UpdateCardDataError);

		}
	}

	/// <summary>
	/// Called from OnRegisterSuccess; both outcomes are only logged.
	/// </summary>
	public void FirstLoginAward()
	{
		var request = new ExecuteCloudScriptRequest () {
			FunctionName = "AddStarterWeapons",
			FunctionParameter = new {weaponId = "rifle_01"},
			GeneratePlayStreamEvent = true,
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result => {
			Debug.Log("FirstLoginAward");
		}, result => {
			Debug.LogError("FirstLoginAward");
		});
	}

	/// <summary>
	/// Fixed-account login shortcut sharing OnLoginSuccess. It shows no spinner and does not set
	/// cachedEmail, so OnLoginSuccess saves whatever email was cached before.
	/// </summary>
	public void LoginAs_dalvinia ()
	{
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();
		var request = new LoginWithEmailAddressRequest { Email = "dev1@accounts.example", Password = "PASSWORD_PLACEHOLDER"};
		PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginSuccess, OnLoginFailure);
	}

	public void LoginAs_tester ()
	{
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();
		var request = new LoginWithEmailAddressRequest { Email = "dev2@accounts.example", Password = "PASSWORD_PLACEHOLDER"};
		PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginSuccess, OnLoginFailure);
	}

	public void LoginAs_noname ()
	{
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();
		var request = new LoginWithEmailAddressRequest { Email = "dev3@accounts.example", Password = "PASSWORD_PLACEHOLDER"};
		PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginSuccess, OnLoginFailure);
	}

	public void LoginAs_Cookie ()
	{
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();
		var request = new LoginWithEmailAddressRequest { Email = "dev4@accounts.example", Password = "PASSWORD_PLACEHOLDER"};
		PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginSuccess, OnLoginFailure);
	}
	public void LoginAs_Cat ()
	{
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();
		var request = new LoginWithEmailAddressRequest { Email = "dev5@accounts.example", Password = "PASSWORD_PLACEHOLDER"};
		PlayFabClientAPI.LoginWithEmailAddress(request, OnLoginSuccess, OnLoginFailure);
	}

	/// <summary>
	/// On success the Cloud Script result goes to OnOpenContainerSuccess; errors are only logged.
	/// </summary>
	public void OpenContainerItem(string itemID, string catalog)
	{
		uiError.SetActive(false);
		eventUIUsageEffect.Invoke();
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "UnlockContainer",
			FunctionParameter = new{itemId = itemID, catalog = catalog },
			GeneratePlayStreamEvent = true,
		}, OnOpenContainerSuccess, OnOpenContainerError);

	}

	/// <summary>
	/// The function result, converted to a string, goes to PhotonGameManager.LootBoxOpened and the
	/// inventory panel is hidden. Inventory then reloads even when there is no result.
	/// </summary>
	public void OnOpenContainerSuccess(ExecuteCloudScriptResult res)
	{
		Debug.Log("[PlayFab] OnOpenContainerSuccess");
		if (res.FunctionResult != null) {
			PhotonGameManager.instance.LootBoxOpened (res.FunctionResult.ToString());
			if (UIMenuSingleton.instance && UIMenuSingleton.instance.uiInventory) {
				UIMenuSingleton.instance.uiInventory.gameObject.SetActive (false);
			}
		}
		ReloadInventory ();
	}

	public void OnOpenContainerError(PlayFabError error)
	{
		Debug.LogError("[PlayFab] OnOpenContainerError:" + error.ErrorDetails);
	}

	/// <summary>
	/// Both sell calls end in ReloadInventory(), which reruns the last stored inventory callback.
	/// </summary>
	public void SellInventoryItem (string itemInstanceId)
	{
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "SellItem",
			FunctionParameter = new {itemInstanceId = itemInstanceId},
			GeneratePlayStreamEvent = true,
		}, SellInventoryResult, SellInventoryError);
	}
	/// <summary>
	/// The instance ids are passed as one string, unchanged, to the SellItems function.
	/// </summary>
	public void SellInventoryItems (string itemInstancesId)
	{
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "SellItems",
			FunctionParameter = new {itemInstancesId = itemInstancesId},
			GeneratePlayStreamEvent = true,
		}, SellInventoryResult, SellInventoryError);
	}

	public void SellInventoryResult(ExecuteCloudScriptResult res)
	{
		Debug.Log("[PlayFab] SellInventoryResult");
		ReloadInventory ();
	}

	public void SellInventoryError(PlayFabError error)
	{
		Debug.LogError("[PlayFab] SellInventoryError" + error.ErrorDetails);
	}

	/// <summary>
	/// Clearing the flags makes the poll wait for fresh answers. Otherwise flags left true by the
	/// previous load would let the first 0.5 s tick merge old data.
	/// </summary>
	public void ReloadInventory()
	{
		if (PhotonGameManager.instance) {
			PhotonGameManager.instance.SyncUIShow ();
		}
		gotInventory = false;
		gotCatalogCards=false;
		gotCatalogWeapons = false;
		gotCatalogResources = false;
		GetInventory (null);
	}

	/// <summary>
	/// Unlike the overload without arguments, this one does not call SyncUIShow, though
	/// WaitingForCatalogs still calls SyncUIHide.
	/// </summary>
	public void ReloadInventory(D_GetUserInventory d_getinv)
	{
		gotInventory = false;
		gotCatalogCards=false;
		gotCatalogWeapons = false;
		gotCatalogResources = false;
		GetInventory (d_getinv);
	}

	/// <summary>
	/// The callback is stored in the shared d_InsertCardsRequest field, so a later call with
	/// another callback replaces it before this result arrives.
	/// </summary>
	public void InsertCardsInWeapon(string in_WeaponInstanceId, string in_CardInstanceIds, D_GetUserInventory d_insertCards)
	{
		if (d_insertCards != null) {
			d_InsertCardsRequest = d_insertCards;
		}

		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "InsertCardsInWeapon",
			FunctionParameter = new{ itemInstanceId = in_CardInstanceIds, weaponItemInstanceId = in_WeaponInstanceId },
			GeneratePlayStreamEvent = true,
		}, InsertCardInWeaponResult, InsertCardInWeaponError);
	}

	/// <summary>
	/// The stored callback runs before the reload starts, so it sees the old playerInventory. The
	/// reload then reruns d_getInventoryRequest after the merge.
	/// </summary>
	public void InsertCardInWeaponResult(ExecuteCloudScriptResult res)
	{
		if (d_InsertCardsRequest != null) {
			d_InsertCardsRequest.Invoke ();
		}
		ReloadInventory ();
	}

	/// <summary>
	/// Shares the callback field and the error handler with InsertCardsInWeapon.
	/// </summary>
	public void EjectCardFromWeapon (string in_WeaponInstanceId, string in_CardId, D_GetUserInventory d_ejectCards)
	{
		if (d_ejectCards != null) {
			d_InsertCardsRequest = d_ejectCards;
		}
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "EjectCardFromWeapon",
			FunctionParameter = new{ cardId = in_CardId, weaponInstanceId = in_WeaponInstanceId },
			GeneratePlayStreamEvent = true,
		},  EjectCardInWeaponResult, InsertCardInWeaponError);
	}

	public void EjectCardInWeaponResult(ExecuteCloudScriptResult res)
	{
		if (d_InsertCardsRequest != null) {
			d_InsertCardsRequest.Invoke ();
		}
		ReloadInventory ();
	}

	public void InsertCardInWeaponError(PlayFabError error)
	{
		Debug.LogError("[PlayFab] InsertCardInWeaponError" + error.GenerateErrorReport());
	}


	/// ====== OTHER METHODS ======

	public delegate void D_IntIn(int _in);

	public delegate void D_StrIn (string _in);
	public delegate void D_3StrIn (string _in1, string _in2, string _in3);
	public delegate void D_6StrIn (string _in1, string _in2, string _in3, string _in4, string _in5, string _in6);
	public delegate void D_GetFriendsList (List<FriendInfo> _friends);
	/// <summary>
	/// Parameterless callback type used for most completion hooks in this class, not only for
	/// inventory.
	/// </summary>
	public delegate void D_GetUserInventory ();



	/// <summary>
	/// Chooses which AddFriendRequest field receives the id in AddFriend.
	/// </summary>
	public enum FriendIdType { PlayFabId, Username, Email, DisplayName };

	List<FriendInfo> _friends = null;
	/// <summary>
	/// On failure it retries every 2 s with the same callback until the list arrives.
	/// </summary>
	public void GetFriends(D_GetFriendsList _GetFriendsList)
	{
		PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest { IncludeSteamFriends = false, IncludeFacebookFriends = false},
			(result) =>
			{
				_friends = result.Friends;
				_GetFriendsList(_friends);
			}, 
			(error) => { 
				Debug.LogError("[PlayFab] GetFriendsError" + error.GenerateErrorReport());
				StartCoroutine(GetFriendsEnumerator(_GetFriendsList));
			});
	}

	private IEnumerator GetFriendsEnumerator(D_GetFriendsList _GetFriendsList)
	{
		yield return new WaitForSeconds (2.0f);
		GetFriends (_GetFriendsList);
	}

	/// <summary>
	/// Sets exactly one identifier field according to idType. _runAfter runs only on success;
	/// errors go to DisplayPlayFabError.
	/// </summary>
	public void AddFriend(FriendIdType idType, string friendId, D_GetUserInventory _runAfter)
	{
		var request = new AddFriendRequest();
		switch (idType)
		{
		case FriendIdType.PlayFabId:
			request.FriendPlayFabId = friendId;
			break;
		case FriendIdType.Username:
			request.FriendUsername = friendId;
			break;
		case FriendIdType.Email:
			request.FriendEmail = friendId;
			break;
		case FriendIdType.DisplayName:
			request.FriendTitleDisplayName = friendId;
			break;
		}

		PlayFabClientAPI.AddFriend(request, result => {
			Debug.Log("Friend added successfully!");
			_runAfter();
		}, DisplayPlayFabError);
	}

	public void DisplayPlayFabError(PlayFabError error)
	{
		Debug.LogError("[PlayFab] DisplayPlayFabError" + error.GenerateErrorReport());
	}

	/// <summary>
	/// A null d_after keeps the previously stored shared callback.
	/// </summary>
	public void ChangeWeaponColors (string in_WeaponInstanceId, string colorsString, D_GetUserInventory d_after = null)
	{
		if (d_after != null) {
			d_InsertCardsRequest = d_after;
		}

		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
			{
				FunctionName = "UpdateWeaponColors",
				FunctionParameter = new{ ColorsString = colorsString, weaponItemInstanceId = in_WeaponInstanceId },
				GeneratePlayStreamEvent = true,
			}, ChangeWeaponColorsResult, ChangeWeaponColorsError);
	}

	public void ChangeWeaponColorsResult(ExecuteCloudScriptResult res)
	{
		if (d_InsertCardsRequest != null) {
			d_InsertCardsRequest.Invoke ();
		}
		ReloadInventory ();
	}

	public void ChangeWeaponColorsError(PlayFabError error)
	{
		Debug.LogError("[PlayFab] ChangeWeaponColorsError" + error.GenerateErrorReport());
	}

	/// <summary>
	/// Writes only the IconId key and leaves the userData cache as it is; GetPlayerIcon always
	/// reads from the server.
	/// </summary>
	public void SetPlayerIcon (string iconID, D_GetUserInventory delegateAfter)
	{
		var request = new UpdateUserDataRequest
		{
			Data = new Dictionary<string, string>
			{
				{"IconId", iconID}
			}
		};

		PlayFabClientAPI.UpdateUserData(request, (result)=>{
			delegateAfter();
		}, (error)=>{
			Debug.Log("Got error setting user icon");
			Debug.Log(error.GenerateErrorReport());
		});
	}

	/// <summary>
	/// Reads every key for SavedPlayFabId and replaces the userData cache. A missing IconId is
	/// reported as "0".
	/// </summary>
	public void GetPlayerIcon(D_StrIn _delegateInString)
	{
		var request = new GetUserDataRequest
		{
			PlayFabId = SavedPlayFabId,
			Keys = null
		};

		PlayFabClientAPI.GetUserData(request, (result) => {
			Debug.Log("Got user data:");
			userData = result.Data;
			if (result.Data == null || !result.Data.ContainsKey("IconId")) {
				_delegateInString ("0");
			} else {
				_delegateInString (result.Data["IconId"].Value);
			}
		}, (error) => {
			Debug.LogError("[PlayFab] GetPlayerIconError" + error.GenerateErrorReport());
		});
	}

	/// <summary>
	/// Stores the value under CharacterColors; the parameter keeps the name iconID.
	/// </summary>
	public void SetPlayerCharacterColors (string iconID, D_GetUserInventory delegateAfter)
	{
		var request = new UpdateUserDataRequest
		{
			Data = new Dictionary<string, string>
			{
				{"CharacterColors", iconID}
			}
		};

		PlayFabClientAPI.UpdateUserData(request, (result)=>{
			delegateAfter();
		}, (error)=>{
			Debug.LogError("[PlayFab] SetPlayerCharacterColorsError" + error.GenerateErrorReport());
		});
	}

	public void GetPlayerCharacterColors(D_StrIn _delegateInString)
	{
		var request = new GetUserDataRequest
		{
			PlayFabId = SavedPlayFabId,
			Keys = null
		};

		PlayFabClientAPI.GetUserData(request, (result) => {
			Debug.Log("Got user data:");
			userData = result.Data;
			if (result.Data == null || !result.Data.ContainsKey("CharacterColors")) {
				_delegateInString ("0");
			} else {
				_delegateInString (result.Data["CharacterColors"].Value);
			}
		}, (error) => {
			Debug.LogError("[PlayFab] GetPlayerCharacterColorsError" + error.GenerateErrorReport());
		});
	}

	/// <summary>
	/// Writes all six equipment keys in one request.
	/// </summary>
	public void SetPlayerChoosenWeapons (string primaryWeapon, string secondaryWeapon, string meleeWeapon, string headArmor, string bodyArmor, string legsArmor, D_6StrIn delegateAfter)
	{
		var request = new UpdateUserDataRequest
		{
			Data = new Dictionary<string, string>
			{
				{"weapon_primary", primaryWeapon},
				{"weapon_secondary", secondaryWeapon},
				{"weapon_melee", meleeWeapon},
				{"armor_head", headArmor},
				{"armor_body", bodyArmor},
				{"armor_legs", legsArmor}
			}
		};

		PlayFabClientAPI.UpdateUserData(request, (result)=>{
			if (userData != null) {
				// Missing keys are added as empty records first, so every ContainsKey check below
				// passes and the cache matches what was written. If the cache is null, nothing is
				// mirrored and the next read goes to the server.
				foreach (string key in request.Data.Keys) if (!userData.ContainsKey(key)) userData[key] = new UserDataRecord();
				if (userData.ContainsKey ("weapon_primary")) {
					userData ["weapon_primary"].Value = primaryWeapon;
				}
				if (userData.ContainsKey ("weapon_secondary")) {
					userData ["weapon_secondary"].Value = secondaryWeapon;
				}
				if (userData.ContainsKey ("weapon_melee")) {
					userData ["weapon_melee"].Value = meleeWeapon;
				}
				if (userData.ContainsKey ("armor_head")) {
					userData ["armor_head"].Value = headArmor;
				}
				if (userData.ContainsKey ("armor_body")) {
					userData ["armor_body"].Value = bodyArmor;
				}
				if (userData.ContainsKey ("armor_legs")) {
					userData ["armor_legs"].Value = legsArmor;
				}
			}
			delegateAfter(primaryWeapon, secondaryWeapon, meleeWeapon, headArmor, bodyArmor, legsArmor);
		}, (error)=>{
			Debug.LogError("[PlayFab] SetPlayerChoosenWeaponsError" + error.GenerateErrorReport());
		});
	}

	/// <summary>
	/// Uses the cache when present and otherwise fetches all user data for SavedPlayFabId. A
	/// missing key yields an empty string; for example, a cache holding only weapon_primary
	/// "rifle_01" yields ("rifle_01", "", "", "", "", "").
	/// </summary>
	public void GetPlayerChoosenWeapons(D_6StrIn _delegateIn6String)
	{

		string primaryWeapon = string.Empty;
		string secondaryWeapon = string.Empty;
		string meleeWeapon = string.Empty;
		string headArmor = string.Empty;
		string bodyArmor = string.Empty;
		string legsArmor = string.Empty;

		if (userData == null) {
			Debug.Log ("no user data to load");
			var request = new GetUserDataRequest
			{
				PlayFabId = SavedPlayFabId,
				Keys = null
			};

			PlayFabClientAPI.GetUserData(request, (result) => {
				Debug.Log("Got user data:");
				userData = result.Data;
				if (userData.ContainsKey ("weapon_primary")) {
					primaryWeapon = userData["weapon_primary"].Value;
				}

				if (userData.ContainsKey ("weapon_secondary")) {
					secondaryWeapon = userData ["weapon_secondary"].Value;
				}

				if (userData.ContainsKey ("weapon_melee")) {
					meleeWeapon = userData ["weapon_melee"].Value;
				}

				if (userData.ContainsKey ("armor_head")) {
					headArmor = userData ["armor_head"].Value;
				}

				if (userData.ContainsKey ("armor_body")) {
					bodyArmor = userData ["armor_body"].Value;
				}

				if (userData.ContainsKey ("armor_legs")) {
					legsArmor = userData ["armor_legs"].Value;
				}

				_delegateIn6String (primaryWeapon, secondaryWeapon, meleeWeapon, headArmor, bodyArmor, legsArmor);

			}, (error) => {
				Debug.LogError("[PlayFab] GetPlayerChoosenWeaponsError" + error.GenerateErrorReport());
			});
		}
		else {
			if (userData.ContainsKey ("weapon_primary")) {
				primaryWeapon = userData["weapon_primary"].Value;
			}

			if (userData.ContainsKey ("weapon_secondary")) {
				secondaryWeapon = userData ["weapon_secondary"].Value;
			}

			if (userData.ContainsKey ("weapon_melee")) {
				meleeWeapon = userData ["weapon_melee"].Value;
			}

			if (userData.ContainsKey ("armor_head")) {
				headArmor = userData ["armor_head"].Value;
			}

			if (userData.ContainsKey ("armor_body")) {
				bodyArmor = userData ["armor_body"].Value;
			}

			if (userData.ContainsKey ("armor_legs")) {
				legsArmor = userData ["armor_legs"].Value;
			}

			_delegateIn6String (primaryWeapon, secondaryWeapon, meleeWeapon, headArmor, bodyArmor, legsArmor);
		}
	}

	public void SetRegisteredTag()
	{

	}

	public void Test(D_GetUserInventory someDelegate)
	{
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
			{
				FunctionName = "BlaBlabla",
			}, UpdateCardDataResult, (error) => {
				someDelegate();
			});
	}
		
	/// <summary>
	/// On success the string form of the first Cloud Script log entry goes to delegateOK; on
	/// failure the full error report goes to delegateERROR.
	/// </summary>
	public void UpgradeUserWeaponQuality(string itemInstanceID, D_StrIn delegateOK, D_StrIn delegateERROR)
	{
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
			{
				FunctionName = "UpgradeUserWeaponQuality",
				FunctionParameter = new{itemInstanceId = itemInstanceID },
			}, (result) => {
				delegateOK(result.Logs[0].ToString());
			}, (error) => {
				delegateERROR(error.GenerateErrorReport());
			});
	}
}
