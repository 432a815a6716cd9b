using System;

namespace Calnetro.Core.Core.Dto
{
    public class ObjectWithIdDto
    {
        public virtual Guid Id { get; set; }
    }

    /// <summary>
    /// Lookup item: key, display name and sort order.
    /// </summary>
    public class OrderedKeyNameDto : ObjectWithIdDto
    {
        public virtual string Key { get; set; }

        public virtual string Name { get; set; }

        public virtual int Order { get; set; }
    }

    /// <summary>
    /// Lookup item with the id it has in an external system.
    /// </summary>
    public class OrderedKeyNameWithExtIdDto : OrderedKeyNameDto
    {
        public virtual string ExtId { get; set; }
    }
}
