/// <summary>
/// Plain data record of levels completed plus device and date strings.
/// </summary>
public class SaveNiceDescription
{
    public int LevelsCompleted;
    public string Device;
    public string DateTime;
}
