/// <summary>
/// A data set of levels (its postfix name) and its share of players in an A/B test.
/// </summary>
[System.Serializable]
public class LevelSetInfo
{
    public string name;
    public int portion;
}
