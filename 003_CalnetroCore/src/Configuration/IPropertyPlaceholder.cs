namespace Calnetro.Core.Configuration
{
    /***************************************************************************/

    public interface IPropertyPlaceholder
    {
        /// <summary>
        /// Processes the property.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="strVal">String value.</param>
        string ProcessProperty(string strVal);
    }
}
