/// <summary>
/// Kind of bio message a node shows; NA for none.
/// </summary>
public enum BioType
{
    NA,
    Death,
}
