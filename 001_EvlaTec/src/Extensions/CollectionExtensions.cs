/*
 * Caps collections per NavigationAction at a fixed size, with 100 for any action without a case,
 * keeping the last items. One method trims a sequence and the other evicts before adding.
 */
using System.Collections.Generic;
using System.Linq;
using EvlaTec.Core.Common.Enumes;

namespace EvlaTec.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<T> RestrictCollectionSize<T>(this IEnumerable<T> collection, NavigationAction actionType)
        {
            var collectionRestrictionSize = GetCollectionRestrictionSize(actionType);
            // Count() and Skip enumerate the source twice, and Skip is deferred. With 30 items and
            // History's limit of 25, 5 are skipped; below the limit the negative count skips
            // nothing.
            collection = collection.Skip(collection.Count() - collectionRestrictionSize);
            return collection;
        }
        public static void AddToRestrictedCollection<T>(this ICollection<T> collection,T item, NavigationAction actionType)
        {
            var collectionRestrictionSize = GetCollectionRestrictionSize(actionType);
            // Only one item is removed per add, so a collection already over its limit keeps its
            // size instead of shrinking to the limit.
            if (collection.Count() >= collectionRestrictionSize)
            {
               collection.Remove(collection.FirstOrDefault());
            }
            collection.Add(item);
        }
        private static int GetCollectionRestrictionSize(NavigationAction actionType)
        {
            var collectionRestrictionSize = 0;
            switch (actionType)
            {
                case NavigationAction.Overview: collectionRestrictionSize = 25; break;
                case NavigationAction.Chat: collectionRestrictionSize = 100; break;
                case NavigationAction.ChatDetails: collectionRestrictionSize = 250; break;
                case NavigationAction.Pending: collectionRestrictionSize = 500; break;
                case NavigationAction.History: collectionRestrictionSize = 25; break;
                case NavigationAction.EventsGroups: collectionRestrictionSize = 100; break;
                case NavigationAction.Events: collectionRestrictionSize = 200; break;
                default: collectionRestrictionSize = 100;break;
            }
           return collectionRestrictionSize;
        }
    }
}
