/// <summary>
/// Store the build is made for (FeatureSet).
/// </summary>
public enum DistributionChannel
{
    Unknown,
    Alawar,
    Amazon,
    BigFishGames,
    GameHouse,
    Google,
    HumbleStore,
    Intenium,
    iWin,
    MyPlayCity,
    Nevosoft,
    Samsung,
    Steam,
    Tizen,
    WildTangent,
}
