namespace Infrastructure.Enums
{
    /// <summary>
    /// Says which kind of app logo is in use: the default one, none, or a custom bitmap.
    /// </summary>
    public enum AppLogoType
    {
        Default,
        None,
        Custom
    }
}
