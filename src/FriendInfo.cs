/// <summary>
/// A friend's scores, nested as response, then campaigns keyed by Campaign, then level scores keyed
/// by level index.
/// </summary>
public class FriendInfo
{
    public Response friendInfoResponse;

    public class Response
    {
        public CampaignsResponse campaigns;
    }

    public class CampaignsResponse
    {
        public DictionaryFixed<Campaign, LevelsResponse> levels;
    }

    public class LevelsResponse
    {
        public DictionaryFixed<int, int> levelScores;
    }
}
