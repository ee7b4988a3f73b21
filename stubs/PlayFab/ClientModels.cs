// Stand-in for PlayFab's client API models: the requests and results of the calls the game makes,
// with the fields it reads or sets.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithEmailAddressRequest
    {
        public string Email;
        public string Password;
    }

    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool? CreateAccount;
    }

    /// <summary>
    /// PlayFab's LoginResult also carries a SessionTicket, a NewlyCreated flag and more, but this
    /// one has only PlayFabId, so code cannot learn from it whether LoginWithCustomID made a new
    /// account.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
    }

    public class AddUsernamePasswordRequest
    {
        public string Email;
        public string Username;
        public string Password;
    }

    public class AddUsernamePasswordResult
    {
        public string Username;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
    }

    public class GetPlayerProfileRequest
    {
        public string PlayFabId;
    }

    public class GetPlayerProfileResult
    {
        public PlayerProfileModel PlayerProfile;
    }

    public class PlayerProfileModel
    {
        public string DisplayName;
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public Dictionary<string, string> CustomData;
        public int? RemainingUses;
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemContainerInfo Container;
    }

    public class CatalogItemContainerInfo
    {
        public List<string> ResultTableContents;
    }

    // Only named by the game (an alias in UICardCollection).
    public class StoreItem
    {
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ExecuteCloudScriptResult
    {
        public object FunctionResult;
        public List<LogStatement> Logs;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
        public object Data;
    }

    public class GetFriendsListRequest
    {
        public bool? IncludeSteamFriends;
        public bool? IncludeFacebookFriends;
    }

    public class GetFriendsListResult
    {
        public List<FriendInfo> Friends;
    }

    /// <summary>
    /// PlayFab's FriendInfo also gives the friend's FriendPlayFabId and Username, but this one
    /// keeps only TitleDisplayName, so a friend listed here cannot be looked up again by id.
    /// </summary>
    public class FriendInfo
    {
        public string TitleDisplayName;
    }

    public class AddFriendRequest
    {
        public string FriendPlayFabId;
        public string FriendUsername;
        public string FriendEmail;
        public string FriendTitleDisplayName;
    }

    public class AddFriendResult
    {
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
    }
}
