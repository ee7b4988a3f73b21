// Stand-in for PlayFab's server API models: the random result tables request and its answer.
using System.Collections.Generic;

namespace PlayFab.ServerModels
{
    public class GetRandomResultTablesRequest
    {
        public string CatalogVersion;
        public List<string> TableIDs;
    }

    public class GetRandomResultTablesResult
    {
        public Dictionary<string, RandomResultTableListing> Tables;
    }

    public class RandomResultTableListing
    {
        public List<ResultTableNode> Nodes;
    }

    public class ResultTableNode
    {
        public string ResultItem;
        public int Weight;
    }
}
