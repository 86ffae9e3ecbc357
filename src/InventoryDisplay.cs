/*
 * Builds a 7-by-4 grid of 28 slot backgrounds, each holding an item image, where grid cell i shows
 * inventory index i + 4. Each cell is named by its number, and Tick and ValidForClass parse that
 * name back into the index. Toggle flips the static Open flag and moves input focus, and
 * EquipmentDisplay reads Open and Self too. While the panel is open, Tick tints slots, handles the
 * hovered slot's drop (X), vault (C) and tooltip, and picks up or swaps items through
 * HeldItemHandler.
 */
using Networking;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class InventoryDisplay : IDisposable
{
    internal const int INVENTORY_SIZE = 28; //7*4
    /// <summary>
    /// Open and Self are static, so each instance shares them, and constructing another instance
    /// replaces Self.
    /// </summary>
    internal static bool Open { get; private set; }
    internal static GameObject Self { get; private set; }
    private readonly Player owner;
    private readonly GameObject keybindTip;

    private readonly List<GameObject> backgrounds;
    private readonly GameObject[] items;

    internal InventoryDisplay(Player owner)
    {
        this.owner = owner;
        backgrounds = new List<GameObject>(INVENTORY_SIZE);
        items = new GameObject[INVENTORY_SIZE];
        Self = GameObject.Find("Inventory");
        for (int i = 0; i < INVENTORY_SIZE; i++)
        {
            GameObject bg = UnityEngine.Object.Instantiate(GamePrefabs.ItemBackground);
            bg.transform.SetParent(Self.transform);
            // The cell name is its grid number, parsed back to find the inventory slot.
            bg.name = i.ToString();
            bg.SetScale(1, 1, 0);
            // x = -300 + column × 110 and y = prefab y − row × 110. For example, i = 9 is column
            // 2, row 1, giving x = -80 and a y 110 below the prefab's.
            bg.MoveLocal(-300 + ((i % 7) * 110), GamePrefabs.ItemBackground.transform.localPosition.y + (int)Math.Floor((double)(i / 7)) * -110, 0);
            backgrounds.Add(bg);

            GameObject item = UnityEngine.Object.Instantiate(GamePrefabs.BaseItem);
            item.transform.SetParent(bg.transform);
            item.MoveLocal(Vector3.zero);
            item.SetScale(75, 75, 0);
            items[i] = item;
        }
        keybindTip = GameObject.Find("TipText");
    }

    internal void OnUpdate()
    {
        for (int i = 0; i < INVENTORY_SIZE; i++)
        {
            // An empty slot hides its image and clears its sprite.
            items[i].SetActive(owner.Inventory[i + 4] != null);
            items[i].GetComponent<Image>().sprite = owner.Inventory[i + 4]?.BaseItem.Textures.First();
        }
    }

    /// <summary>
    /// Opening snaps the panel to y -1000 so that Tick animates it up to 325; closing hands focus
    /// back to Map.
    /// </summary>
    internal static void Toggle()
    {
        Open = !Open;
        if (Open)
        {
            InputHandler.Focus = typeof(InventoryDisplay);
            Self.MoveLocal(0, -1000, 0);
        }
        else
            InputHandler.Focus = typeof(Map);
    }

    internal void Tick()
    {
        // When closed, the panel slides to y 1325 and the rest of Tick is skipped.
        if (Open)
            Self.AnimateMoveLocal(new Vector2(0, 325));
        else
        {
            Self.AnimateMoveLocal(new Vector2(0, 1325));
            return;
        }
        // The tip is hidden each frame and shown again only while a filled slot is hovered with
        // nothing held.
        keybindTip.SetActive(false);

        // Slots whose item type matches none of the class's first three slot types get the
        // GameColors.HIT tint.
        backgrounds.ForEach(x => x.GetComponent<Image>().color = ValidForClass(x) ? Color.white : GameColors.HIT);

        PointerEventData pointerData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };

        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointerData, results);

        foreach (var result in results.Where(x => backgrounds.Contains(x.gameObject) && x.gameObject.GetComponent<Image>() != null))
        {
            // The cell name plus 4 gives the inventory index; for example, cell "0" is index 4.
            byte index = (byte)(Utils.IntParseFast(result.gameObject.name) + 4);
            if (!HeldItemHandler.HasItem())
            {
                // With nothing held, an empty slot is skipped entirely: no highlight and no click
                // handling.
                if (owner.Inventory[index] == null)
                    continue;

                keybindTip.SetActive(true);

                if (Input.GetKeyDown(KeyCode.X))
                {
                    CameraScript.CurrentNetwork.SendMessage(new InvDrop
                    {
                        SlotId = index
                    });
                }

                if (Input.GetKeyDown(KeyCode.C))
                {
                    CameraScript.CurrentNetwork.SendMessage(new InvVault
                    {
                        SlotId = index
                    });
                }

                EquipmentTooltipHandler.SetItem(owner.Inventory[index], result.gameObject.GetComponentsInChildren<Image>().First(x => x.name == "BaseItem(Clone)").sprite);
            }

            // The highlight overrides this frame's ValidForClass tint for the hovered cell.
            result.gameObject.GetComponent<Image>().color = GameColors.INVENTORY_HIGHLIGHT;
            if (Input.GetMouseButtonDown(0))
            {
                if (!HeldItemHandler.HasItem())
                {
                    Image img = result.gameObject.GetComponentsInChildren<Image>().First(x => x.name == "BaseItem(Clone)");
                    if (img != null)
                        HeldItemHandler.SetItem(owner, index, img.sprite);
                }
                else if (ItemUtils.AuditItem(owner, HeldItemHandler.GetItem(), index))
                {
                    // Like the equipment slots, the swap needs both audits: the held item into
                    // this slot, and this slot's item back into the held item's source slot.
                    if (ItemUtils.AuditItem(HeldItemHandler.Data.inventory, owner.Inventory[index], HeldItemHandler.Data.slotId))
                        CameraScript.CurrentNetwork.SendMessage(new InvSwap
                        {
                            SlotObject1 = HeldItemHandler.Dispatch(),
                            SlotObject2 = new ObjectSlot { ObjectId = owner.Id, SlotId = index }
                        });
                }
            }
        }
    }

    /// <summary>
    /// An empty slot counts as valid. Otherwise the item's type is compared with SlotTypes 0 to 2
    /// only, so slot type 3 is never consulted.
    /// </summary>
    private bool ValidForClass(GameObject bg)
    {
        byte index = (byte)(Utils.IntParseFast((bg.gameObject).name) + 4);
        if (owner.Inventory[index] == null)
            return true;
        for (int i = 0; i < 3; i++)
        {
            if (owner.ObjectDesc.SlotTypes[i] == owner.Inventory[index].BaseItem.Type)
                return true;
        }
        return false;
    }

    public void Dispose()
    {
        // The tip is shown again and the backgrounds are destroyed, taking their child item images
        // with them; Self itself is left in place.
        keybindTip.SetActive(true);
        foreach (GameObject bg in backgrounds)
            UnityEngine.Object.Destroy(bg);
    }
}
