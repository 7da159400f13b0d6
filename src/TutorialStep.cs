using Boomlagoon.JSON;

[System.Serializable]
public class TutorialStep
{
    public static TutorialStep DeserializeJson(JsonObject source)
    {
        if (source == null)
        {
            return null;
        }
        return new TutorialStep();
    }

    public JsonObject SerializeJson()
    {
        var s15 = new JsonObject();
        s15.Add("_t", "TutorialStep");

        return s15;
    }
}
