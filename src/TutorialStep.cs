/*
 * A step with no data: any non-null JSON object reads back as a new empty step, and writing gives
 * only the _t entry.
 */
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
        var result = new JsonObject();
        result.Add("_t", "TutorialStep");

        return result;
    }
}
