using System;

namespace Mivivik.DomainModel
{
    /// <summary>
    /// A referenced type with the name of its reference.
    /// </summary>
    public class NamedType
    {
        public Type Type { get; private set; }
        public string Name { get; private set; }

        public NamedType(Type type, string name)
        {
            Type = type;
            Name = name;
        }
    }

    /// <summary>
    /// A referenced collection with the name of its reference.
    /// </summary>
    public class NamedEntityCollection
    {
        public string Name { get; private set; }
        public IEntityCollection Collection { get; private set; }

        public NamedEntityCollection(string name, IEntityCollection collection)
        {
            Name = name;
            Collection = collection;
        }
    }
}
