/*
 * Stateless class whose Version1 method does nothing and always returns true.
 */
using Realms;

namespace MelneTix.Core.Core.DbSupport
{
    public class Schema
    {
        public Schema()
        {
        }

        public bool Version1()
        {
            return true;
        }
    }
}
