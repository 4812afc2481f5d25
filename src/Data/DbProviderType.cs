namespace Eltatra.Data
{
    /// <summary>
    /// Database products the data classes tell apart (see BaseData.DbProviderType).
    /// </summary>
    public enum DbProviderType
    {
        MsSql,
        Oracle
    }
}
