// Stand-in for PlayFab's client API: the calls the game makes, answered on a later frame by the
// in-process title (Title.cs) from the accounts it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Each call here takes only the request and the two callbacks. The SDK's calls also take
    /// optional customData and extraHeaders arguments, and they send an HTTP request to the
    /// service, where this stub passes the work to Title.Answer.
    /// </summary>
    public static class PlayFabClientAPI
    {
        static TitleException Invalid(string field, string message)
        {
            var details = new Dictionary<string, List<string>> { { field, new List<string> { message } } };
            return new TitleException(PlayFabErrorCode.InvalidParams, "Invalid input parameters", 400, details);
        }

        static bool Empty(string s) { return string.IsNullOrEmpty(s); }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/LoginWithEmailAddress", () =>
            {
                if (Empty(request.Email)) throw Invalid("Email", "The Email field is required.");
                if (Empty(request.Password)) throw Invalid("Password", "The Password field is required.");
                Account account = Title.Find(a => Title.Same(a.Email, request.Email));
                if (account == null) throw new TitleException(PlayFabErrorCode.AccountNotFound, "User not found");
                if (account.Password != request.Password) throw new TitleException(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
                Title.LogIn(account);
                return new LoginResult { PlayFabId = account.PlayFabId };
            }, resultCallback, errorCallback);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/LoginWithCustomID", () =>
            {
                if (Empty(request.CustomId)) throw Invalid("CustomId", "The CustomId field is required.");
                Account account = Title.Find(a => a.CustomId == request.CustomId);
                if (account == null)
                {
                    if (request.CreateAccount != true) throw new TitleException(PlayFabErrorCode.AccountNotFound, "User not found");
                    account = Title.Create();
                    account.CustomId = request.CustomId;
                }
                Title.LogIn(account);
                return new LoginResult { PlayFabId = account.PlayFabId };
            }, resultCallback, errorCallback);
        }

        /// <summary>Gives the logged-in account (e.g. one made by custom id) an email, username and password.</summary>
        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/AddUsernamePassword", () =>
            {
                Account account = Title.Current;
                if (account.Username != null || account.Email != null) throw new TitleException(PlayFabErrorCode.AccountAlreadyLinked, "This account already has a username and password");
                if (Empty(request.Username) || request.Username.Length < 2 || request.Username.Length > 20) throw Invalid("Username", "The Username must be 2 to 20 characters.");
                if (Empty(request.Email) || request.Email.IndexOf('@') <= 0 || request.Email.IndexOf('@') == request.Email.Length - 1) throw Invalid("Email", "The Email is not a valid email address.");
                if (Empty(request.Password) || request.Password.Length < 6 || request.Password.Length > 100) throw Invalid("Password", "The Password must be 6 to 100 characters.");
                if (Title.Find(a => Title.Same(a.Email, request.Email)) != null) throw new TitleException(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
                if (Title.Find(a => Title.Same(a.Username, request.Username)) != null) throw new TitleException(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
                account.Email = request.Email;
                account.Username = request.Username;
                account.Password = request.Password;
                return new AddUsernamePasswordResult { Username = account.Username };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/UpdateUserTitleDisplayName", () =>
            {
                Account account = Title.Current;
                // Only emptiness is checked here. PlayFab also rejects a display name outside 3 to
                // 25 characters, so a one- or two-letter name that passes here fails against the
                // service.
                if (Empty(request.DisplayName)) throw Invalid("DisplayName", "The DisplayName field is required.");
                if (Title.Find(a => a != account && Title.Same(a.DisplayName, request.DisplayName)) != null)
                    throw new TitleException(PlayFabErrorCode.NameNotAvailable, "Name not available");
                account.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>The profile of the account with that PlayFabId (the caller's own when none is given).</summary>
        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/GetPlayerProfile", () =>
            {
                Account caller = Title.Current;
                Account account = Empty(request.PlayFabId) ? caller : Title.ById(request.PlayFabId);
                return new GetPlayerProfileResult { PlayerProfile = new PlayerProfileModel { DisplayName = account.DisplayName } };
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/GetUserInventory", () =>
            {
                Account account = Title.Current;
                return new GetUserInventoryResult
                {
                    Inventory = account.Inventory.Select(Title.Copy).ToList(),
                    VirtualCurrency = new Dictionary<string, int>(account.Currencies)
                };
            }, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/GetCatalogItems", () =>
            {
                Title.CheckLogin();
                return new GetCatalogItemsResult { Catalog = Title.Catalog(request.CatalogVersion) };
            }, resultCallback, errorCallback);
        }

        /// <summary>The title's CloudScript is the game server's own and is not rebuilt here: the call prints
        /// the function and its parameter and answers success with no FunctionResult and one log statement
        /// recording the call.</summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/ExecuteCloudScript", () =>
            {
                Title.CheckLogin();
                string call = "CloudScript " + request.FunctionName + " " + JsonConvert.SerializeObject(request.FunctionParameter);
                Debug.Log("[PlayFab] " + call);
                var log = new LogStatement { Level = "Info", Message = call, Data = request.FunctionParameter };
                return new ExecuteCloudScriptResult { FunctionResult = null, Logs = new List<LogStatement> { log } };
            }, resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/GetFriendsList", () =>
            {
                Account account = Title.Current;
                return new GetFriendsListResult
                {
                    Friends = account.Friends.Select(id => new FriendInfo { TitleDisplayName = Title.ById(id).DisplayName }).ToList()
                };
            }, resultCallback, errorCallback);
        }

        /// <summary>Adds the account named by one of the four ids to the caller's friends (one way).</summary>
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/AddFriend", () =>
            {
                Account account = Title.Current;
                Account friend;
                if (!Empty(request.FriendPlayFabId)) friend = Title.Find(a => a.PlayFabId == request.FriendPlayFabId);
                else if (!Empty(request.FriendUsername)) friend = Title.Find(a => Title.Same(a.Username, request.FriendUsername));
                else if (!Empty(request.FriendEmail)) friend = Title.Find(a => Title.Same(a.Email, request.FriendEmail));
                else if (!Empty(request.FriendTitleDisplayName)) friend = Title.Find(a => Title.Same(a.DisplayName, request.FriendTitleDisplayName));
                else throw Invalid("FriendPlayFabId", "One of the friend's ids is required.");
                if (friend == null) throw new TitleException(PlayFabErrorCode.AccountNotFound, "User not found");
                if (friend == account) throw Invalid("FriendPlayFabId", "A player cannot add themself as a friend.");
                if (account.Friends.Contains(friend.PlayFabId)) throw new TitleException(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
                account.Friends.Add(friend.PlayFabId);
                return new AddFriendResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>Writes the caller's user data; a null value removes its key.</summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/UpdateUserData", () =>
            {
                Account account = Title.Current;
                // Any number of keys is accepted here. PlayFab refuses a single call that sets or
                // removes more than ten keys, so a large Data dictionary that succeeds here would
                // fail against the service.
                if (request.Data == null) throw Invalid("Data", "The Data field is required.");
                DateTime now = DateTime.UtcNow;
                foreach (var entry in request.Data)
                {
                    if (entry.Value == null) account.Data.Remove(entry.Key);
                    else account.Data[entry.Key] = new UserDataRecord { Value = entry.Value, LastUpdated = now };
                }
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        /// <summary>Reads the user data of the account with that PlayFabId (the caller's own when none is
        /// given): the listed keys, or all when Keys is null.</summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Client/GetUserData", () =>
            {
                Account caller = Title.Current;
                Account account = Empty(request.PlayFabId) ? caller : Title.ById(request.PlayFabId);
                var data = new Dictionary<string, UserDataRecord>();
                foreach (var entry in account.Data)
                {
                    if (request.Keys == null || request.Keys.Contains(entry.Key)) data[entry.Key] = Title.Copy(entry.Value);
                }
                return new GetUserDataResult { Data = data };
            }, resultCallback, errorCallback);
        }
    }
}
