/*
 * Tracks the single item being dragged under the pointer. The panel's active state is the
 * "holding" flag, and Data records the owner, its container and the slot. Dispatch hides the panel
 * and returns the owner's id and the slot as an ObjectSlot.
 */
using UnityEngine;
using UnityEngine.UI;

internal sealed class HeldItemHandler : MonoBehaviour {
    internal struct HeldItemData {
        internal SimpleEntity owner;
        internal IContainer inventory;
        internal byte slotId;
    }

    static GameObject self;
    static Image icon;
    internal static HeldItemData Data { get; private set; }

    void Start() {
        icon = GetComponent<Image>();
        self = gameObject;
        self.SetActive(false);
    }

    void Update() {
        GameObjectUtils.Move(self, Input.mousePosition);
    }

    internal static bool HasItem() {
        return self.activeSelf;
    }

    internal static bool SetItem(SimpleEntity owner, byte slotId, Sprite image) {
        // Refuses a second pickup while one is held, and refuses owners that are not IContainer,
        // because GetItem reads through the container.
        if (HasItem() || !(owner is IContainer))
            return false;
        Data = new HeldItemData {
            owner = owner,
            inventory = owner as IContainer,
            slotId = slotId
        };
        icon.sprite = image;
        self.SetActive(true);
        GameObjectUtils.Move(self, Input.mousePosition);
        return true;
    }

    internal static Item GetItem() {
        // Reads the container's current contents rather than a copy taken at pickup. Data is not
        // reset by Dispatch, so calling this afterwards reads the last slot.
        return Data.inventory.Inventory[Data.slotId];
    }

    internal static ObjectSlot Dispatch() {
        self.SetActive(false);
        return new ObjectSlot {
            ObjectId = Data.owner.Id,
            SlotId = Data.slotId
        };
    }
}
