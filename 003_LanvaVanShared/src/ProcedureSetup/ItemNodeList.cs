/*
 * Child list for a tree node that rebuilds itself from the model's items, keeping existing nodes
 * whose Item is equal to the new item and creating nodes only for items that are new.
 */
using System;
using System.Collections.Generic;

using System.Collections;

namespace LanvaVan.Shared.ProcedureSetup
{
    class ItemNodeList : List<ItemNodeBase>
    {
        internal void SetParent(ItemNodeBase parent)
        {
            foreach (ItemNodeBase child in this)
            {
                if (child == null)
                {
                    // A null child stops the parent assignment with an ApplicationException, and
                    // children before it keep the new parent.
                    throw new ApplicationException("Kanniet");
                }
                child.Parent = parent;
            }
        }

        internal void UpdateList(IList items)
        {
            // Built before Clear because the lookup searches the old contents. Clearing first
            // would recreate every node.
            ItemNodeList updatedList = MakeNewUpdatedList(this, items);
            Clear();
            AddRange(updatedList);
        }

        internal ItemNodeBase GetNodeForItem(object item)
        {
            if (item == null)
                return null;
            foreach (ItemNodeBase node in this)
            {
                // Matching uses the item's Equals, and the first matching node wins, so duplicate
                // items map to the same existing node.
                if (node != null && item.Equals(node.Item))
                    return node;
            }
            return null;
        }


        private static ItemNodeList MakeNewUpdatedList(ItemNodeList sourceList, IList items)
        {
            ItemNodeList updatedItemNodes = new ItemNodeList();
            foreach (var item in items)
            {
                // Order follows the items list, and items for which the factory returns null are
                // left out.
                ItemNodeBase itemNode = sourceList.GetNodeForItem(item) ?? ItemNodeFactory.CreateNode(item);
                if (itemNode != null)
                {
                    updatedItemNodes.Add(itemNode);
                }
            }
            return updatedItemNodes;
        }
    }
}
