/*
 * Shows an eight-slot item grid for a container entity and lets the mouse move items in and out.
 * Start builds the cells. Set copies the container's items in and tints those the map's player
 * class cannot equip. Tick does nothing until SetEnabled(true); after that it handles the interact
 * key, hover tooltips and clicks, sending claim and swap messages over the current network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//Literally just an inventory UI

internal sealed class GenericInventory : MonoBehaviour
{
    private const int SIZE = 8;

    private Color invalidColor = GameColors.HIT;

    private SimpleEntity owner;
    private List<GameObject> backgrounds;
    private GameObject[] itemsGO;
    private Item[] items;

    private bool ticking;

    private void Start()
    {
        backgrounds = new List<GameObject>(SIZE);
        itemsGO = new GameObject[SIZE];
        items = new Item[SIZE];

        for (int i = 0; i < SIZE; i++)
        {
            GameObject bckgrnd = Instantiate(GamePrefabs.ItemBackground);
            bckgrnd.transform.SetParent(gameObject.transform);
            // Tick reads this index back from the name to find the slot of a raycast hit.
            bckgrnd.name = i.ToString();
            GameObjectUtils.SetScale(bckgrnd, 0.8f, 0.8f, 0);
            // Four columns 80 units apart; i = 5 gives x = 80 and y = floor(1.25) * -80 = -80, the
            // second cell of the second row.
            GameObjectUtils.MoveLocal(bckgrnd, (i % 4) * 80, (int)Math.Floor((double)(i / 4f)) * -80, 0);
            bckgrnd.tag = "FixedAlpha";
            bckgrnd.GetComponent<Image>().color = Color.clear;

            backgrounds.Add(bckgrnd);

            GameObject im = Instantiate(GamePrefabs.BaseItem);
            im.transform.SetParent(bckgrnd.transform);
            GameObjectUtils.MoveLocal(im, Vector3.zero);
            GameObjectUtils.SetScale(im, 90, 90, 0);

            itemsGO[i] = im;
        }

        // Color is a struct, so this lowers alpha only on this copy, leaving GameColors.HIT
        // unchanged.
        invalidColor.a = 0.25f;
    }

    internal void SetEnabled(bool val)
    {
        ticking = val;

        if (val)
        {
            Tick();
        }
        else
        {
            // This also clears the invalid-class tint, which only Set applies again.
            for (int i = 0; i < backgrounds.Count; i++)
            {
                backgrounds[i].GetComponent<Image>().color = Color.clear;
            }
        }
    }

    internal void Set(SimpleEntity owner)
    {
        // A non-container owner is ignored and the previous owner stays.
        if (!(owner is IContainer c))
            return;

        this.owner = owner;

        for (int i = 0; i < SIZE; i++)
        {
            // Slots past the end of a shorter inventory are treated as empty.
            if (i > c.Inventory.Length - 1 || c.Inventory[i] == null)
            {
                itemsGO[i].SetActive(false);
                items[i] = null;
                backgrounds[i].GetComponent<Image>().color = Color.clear;
            }
            else
            {
                itemsGO[i].SetActive(true);
                itemsGO[i].GetComponent<Image>().sprite = c.Inventory[i].BaseItem.Textures.First();
                items[i] = c.Inventory[i];
                backgrounds[i].GetComponent<Image>().color = ValidForClass(c.Inventory[i].BaseItem) ? Color.clear : invalidColor;
            }
        }
    }

    private bool ValidForClass(JsonItem item)
    {
        // Checks the first three slot types of the map's player, not of the container.
        for (int i = 0; i < 3; i++)
        {
            if (owner.Manager.Map.Player.ObjectDesc.SlotTypes[i] == item.Type)
                return true;
        }

        return false;
    }

    internal void Tick()
    {
        if (!ticking)
            return;

        //interact key not properly working if i don't manually specify this?
        if (owner.Id != owner.Manager.Map.PlayerId
            && Input.GetKeyDown(OptionsHandler.GetKeyCode("interactKey")))
        {
            CameraScript.CurrentNetwork.SendMessage(
                new Networking.InvClaim()
                {
                    ContainerId = owner.Id
                });
            AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f);
            return;
        }

        PointerEventData pointerData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, raycastResults);

        // Only hits on this grid's background cells count.
        foreach (RaycastResult rc in raycastResults.Where(x => backgrounds.Contains(x.gameObject) && x.gameObject.GetComponent<Image>() != null))
        {
            byte slot = Utils.ByteParseFast(rc.gameObject.name);

            // With nothing held, hovering shows a tooltip and empty slots are skipped; with an
            // item held, empty slots stay clickable as drop targets.
            if (!HeldItemHandler.HasItem())
            {
                if (items[slot] == null) continue;
                else EquipmentTooltipHandler.SetItem(items[slot], rc.gameObject.GetComponentsInChildren<Image>().First(x => x.name.Equals("BaseItem(Clone)")).sprite);
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (!HeldItemHandler.HasItem())
                {
                    Image item = rc.gameObject.GetComponentsInChildren<Image>().First(x => x.name.Equals("BaseItem(Clone)"));
                    if (item != null)
                        HeldItemHandler.SetItem(owner, slot, item.sprite);
                }
                else
                {
                    // Sent only if the held item fits this slot and this slot's item fits back
                    // into the held item's source slot.
                    if (ItemUtils.AuditItem(owner as IContainer, HeldItemHandler.GetItem(), slot) &&
                        ItemUtils.AuditItem(HeldItemHandler.Data.inventory, (owner as IContainer).Inventory[slot], HeldItemHandler.Data.slotId))
                    {
                        CameraScript.CurrentNetwork.SendMessage(
                            new Networking.InvSwap()
                            {
                                SlotObject1 = HeldItemHandler.Dispatch(),
                                SlotObject2 = new ObjectSlot()
                                {
                                    ObjectId = owner.Id,
                                    SlotId = slot
                                }
                            });
                    }
                }
            }
        }
    }
}
