namespace Calnetro.Core.Configuration
{
    /***************************************************************************/

    public interface IPropertyReader
    {
        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="strVal">String value.</param>
        string GetProperty(string strVal);
    }
}
