/// <summary>
/// The saved progress: whether the tutorial was played, the equipped rope and sword, and the best
/// height.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public bool HaveTutorial;
    public int RopeIndex;
    public int SwordIndex;
    public int HeightRecord;
}
