/*
 * Exposes three role ids as static Guid fields, each parsed from its string literal when the class
 * is initialized.
 */
using System;
namespace MelneTix.Core.ViewModels.Common
{
    public static class RoleHelper
    {
        public static Guid ContractorRoleId = Guid.Parse("0411faf9-f204-411c-b162-be595a042eeb");
        public static Guid UserRoleId = Guid.Parse("7b5bd894-5582-465c-ae0c-2f1d519b083d");
        public static Guid AdminRoleId = Guid.Parse("CC9158C0-37C5-4F82-BCE8-51656796E77D");
    }
}
