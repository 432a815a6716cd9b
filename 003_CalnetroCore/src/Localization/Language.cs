namespace Calnetro.Core.Localization
{
    /// <summary>
    /// A language the texts can be shown in; LangCode names its resource folder ("" is the
    /// default).
    /// </summary>
    public class Language
    {
        public string LangCode { get; set; }

        public string LangName { get; set; }
    }
}
