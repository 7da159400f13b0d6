/*
 * Campaign helpers: CampaignToInt casts the enum to its underlying int, and both neighbour lookups
 * return Campaign.None for every input.
 */
using Boomlagoon.JSON;

public static class EnumHelper
{
    public static DictionaryFixed<Race, MonsterKind> RaceMonsterKinds = new DictionaryFixed<Race, MonsterKind>();

    public static int CampaignToInt(Campaign c)
    {
        return (int)c;
    }

    public static Campaign GetPrevCampaign(Campaign campaign)
    {
        return Campaign.None;
    }

    public static Campaign GetNextCampaign(Campaign campaign)
    {
        return Campaign.None;
    }
}
