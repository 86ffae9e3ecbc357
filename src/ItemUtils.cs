/*
 * Decides whether an item may go in a container slot: it is accepted unless the slot type list
 * names a different type, other than "All", for that slot.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;

internal static class ItemUtils
{
    internal static bool AuditItem(this IContainer container, Item item, int slot)
    {
        if (item == null)
            return true;
        if (container.ObjectDesc.SlotTypes == null)
            return true;
        // A null item, no slot type list, or a slot past the end of the list puts no restriction
        // on the slot.
        if (slot >= container.ObjectDesc.SlotTypes.Count)
            return true;
        if (container.ObjectDesc.SlotTypes[slot] == "All")
            return true;
        if (item.BaseItem.Type == container.ObjectDesc.SlotTypes[slot])
            return true;
        return false;
    }
}
