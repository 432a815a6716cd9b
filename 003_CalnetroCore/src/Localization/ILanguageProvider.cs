/*
 * A language-provider interface and a class implementing it, both declaring no members.
 */
namespace Calnetro.Core.Localization
{
    public interface ILanguageProvider
    {
    }

    public class LanguageProvider : ILanguageProvider
    {
    }
}
