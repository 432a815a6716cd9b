using System;
using Calnetro.Core.Core;

namespace Calnetro.Core.Configuration
{
    /***************************************************************************/

    public interface IConfigurator
    {
        /// <summary>
        /// Bindings the specified App.
        /// </summary>
        void ConfigureBindings();

        /// <summary>
        /// Configure the specified obj.
        /// </summary>
        /// <param name="obj">Object.</param>
        void Configure(object obj);
    }
}
