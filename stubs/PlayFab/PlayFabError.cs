// Stand-in for PlayFab's PlayFabError and PlayFabErrorCode: the failure answer of the in-process title.
using System.Collections.Generic;
using System.Text;

namespace PlayFab
{
    // The codes that the game checks and the ones that the in-process title answers with.
    public enum PlayFabErrorCode
    {
        Unknown,
        InvalidParams,
        AccountAlreadyLinked,
        InvalidEmailOrPassword,
        UnableToConnectToDatabase,
        AccountNotFound,
        EmailAddressNotAvailable,
        UsernameNotAvailable,
        NameNotAvailable,
        NotAuthenticated,
        UsersAlreadyFriends,
        InvalidDropTable
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public int HttpCode;
        internal string Api;

        public string GenerateErrorReport()
        {
            var report = new StringBuilder();
            report.Append(Api).Append(": ").Append(ErrorMessage);
            if (ErrorDetails != null)
            {
                foreach (var detail in ErrorDetails)
                    report.Append("\n").Append(detail.Key).Append(": ").Append(string.Join(", ", detail.Value));
            }
            return report.ToString();
        }
    }
}
