/// <summary>
/// How a guild takes new members; the server keeps it as this number ("Recrutation").
/// </summary>
public enum RecruitmentType
{
    OPEN = 0,
    REQUEST_ACCEPT = 1
}
