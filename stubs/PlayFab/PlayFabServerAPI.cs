// Stand-in for PlayFab's server API: the one call the game makes, answered on a later frame from the
// random result tables in title.json. No secret key is needed in-process.
using System;
using System.Collections.Generic;
using PlayFab.ServerModels;

namespace PlayFab
{
    public static class PlayFabServerAPI
    {
        public static void GetRandomResultTables(GetRandomResultTablesRequest request, Action<GetRandomResultTablesResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Title.Answer("/Server/GetRandomResultTables", () =>
            {
                if (request.TableIDs == null || request.TableIDs.Count == 0)
                {
                    var details = new Dictionary<string, List<string>> { { "TableIDs", new List<string> { "The TableIDs field is required." } } };
                    throw new TitleException(PlayFabErrorCode.InvalidParams, "Invalid input parameters", 400, details);
                }
                var tables = new Dictionary<string, RandomResultTableListing>();
                foreach (string id in request.TableIDs)
                {
                    RandomResultTableListing table = Title.Table(request.CatalogVersion, id);
                    if (table == null) throw new TitleException(PlayFabErrorCode.InvalidDropTable, "No random result table " + id + " in catalog " + request.CatalogVersion);
                    tables[id] = table;
                }
                return new GetRandomResultTablesResult { Tables = tables };
            }, resultCallback, errorCallback);
        }
    }
}
