using UnityEngine;

/// <summary>
/// One language's labels for the map's settings and shop panels; UIMapScript picks the RUS or ENG
/// table by the saved "Language".
/// </summary>
[CreateAssetMenu(fileName = "CONST_STRING_MANAGER", menuName = "CONST_STRING_MANAGER")]
public class CONST_STRING_MANAGER : ScriptableObject
{
    public string NAME_ENERGY;
    public string FULL_RECOVERY_ENERGY;
    public string INF_ENERGY;
    public string NAME_BANK;
    public string BEST_OFFER;
    public string WRITE_TO_US;
    public string SOUND;
    public string MUSIC;
}
