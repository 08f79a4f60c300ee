namespace Infrastructure.Enums
{
    /// <summary>
    /// Says which kind of app logo is in use: the default one, none, a custom bitmap, or the
    /// program's own logo.
    /// </summary>
    public enum AppLogoType
    {
        Default,
        None,
        Custom,
        Nuc
    }
}
