namespace Ixrono.MvvmcrossEx.Models
{
    /// <summary>
    /// A language the app can show: Id names its text resources and translations, Code is its culture.
    /// </summary>
    public class AppLanguage
    {
        public string Id { get; set; }
        public string Code { get; set; }
    }
}
