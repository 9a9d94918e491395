/*
 * Answers relation queries by filtering a fixed list by kind (embedding or reference) and by exact
 * parent or child type. Each query is a lazy Where over the list. When no relations are passed, as
 * in the example program, every query is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivivik.DomainRelations
{
    /// <summary>
    /// The relations of the application's model, handed in by the application.
    /// </summary>
    public class ModelRelations : IModelRelations
    {
        private readonly List<IModelRelation> _relations;

        public ModelRelations(params IModelRelation[] relations)
        {
            // ToList copies the params array into a new list, so later changes to that array do
            // not change the relations.
            _relations = relations.ToList();
        }

        public IEnumerable<IModelRelation> GetEmbeedingsAsParent(Type parentType)
        {
            // Types are compared with ==, so a relation declared for a base type does not match
            // its subclasses.
            return _relations.Where(r => r.RelationType == RelationType.Embeeding && r.ParentType == parentType);
        }

        public IEnumerable<IModelRelation> GetEmbeedingsAsChild(Type childType)
        {
            return _relations.Where(r => r.RelationType == RelationType.Embeeding && r.ChildType == childType);
        }

        public IEnumerable<IModelRelation> GetRelationsAsParent(Type parentType)
        {
            return _relations.Where(r => r.RelationType == RelationType.Reference && r.ParentType == parentType);
        }

        public IEnumerable<IModelRelation> GetRelationsAsChild(Type childType)
        {
            return _relations.Where(r => r.RelationType == RelationType.Reference && r.ChildType == childType);
        }
    }
}
