/*
 * Shows the player's four equipment slots, which are inventory indices 0 to 3, and drives the
 * prompt for whatever the player is standing near. OnUpdate sets each slot's sprite from the
 * inventory, or a blank outline picked by the class's slot type when the slot is empty. Tick moves
 * the slot images between the inventory panel and the equipment bar depending on
 * InventoryDisplay.Open. It also resizes the background for a nearby container, portal or
 * blacksmith prompt, and handles hover and click on a slot. Clicks go through HeldItemHandler: the
 * first click picks an item up, and a later click sends an InvSwap once both ItemUtils.AuditItem
 * checks pass.
 */
using Networking;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

class EquipmentDisplay : IDisposable
{
    private readonly Player self;
    private readonly Image background;
    private readonly Image weaponSlot;
    private readonly Image garmentSlot;
    private readonly Image ringSlot;
    private readonly Image otherSlot;

    /// <summary>
    /// Member values are used as the index passed to GetSprite("BlankEquipment", ...), and member
    /// names must match the SlotTypes strings given to Enum.Parse. Bow is 0 and Leather is set to
    /// 2, so 1 has no name and the later members run from 3 (Ring) to 11 (Katana).
    /// </summary>
    private enum EquipmentOutlines
    {
        Bow,
        Leather = 2,
        Ring,
        Other,
        Sword,
        Wand,
        Dagger,
        Staff,
        Robe,
        Armor,
        Katana
    }

    private const int PORTAL_MOVE_DISTANCE = 100;
    private const int CONTAINER_MOVE_DISTANCE = 235;

    /// <summary>
    /// Each slot is found by scene object name; a missing object makes GameObject.Find return null,
    /// and the GetComponent call that follows then throws.
    /// </summary>
    internal EquipmentDisplay(Player self)
    {
        this.self = self;
        background = GameObject.Find("Equipment").GetComponent<Image>();
        weaponSlot = GameObject.Find("WeaponSlot").GetComponent<Image>();
        garmentSlot = GameObject.Find("GarmentSlot").GetComponent<Image>();
        ringSlot = GameObject.Find("RingSlot").GetComponent<Image>();
        otherSlot = GameObject.Find("OtherSlot").GetComponent<Image>();
        // All four slots start untinted, so the sprites show in their own colors.
        weaponSlot.color = garmentSlot.color = ringSlot.color = otherSlot.color = Color.white;
    }

    /// <summary>
    /// With a null portal, the first Portal within distance 1 of the player is used; if there is
    /// none, nothing is sent.
    /// </summary>
    private void EnterWorld(SimpleEntity portal)
    {
        if (portal == null)
        {
            var portals = self.Manager.Map.GetNearbyEntities(self, 1).Where(entity => entity is Portal);

            if (portals.Count() == 0) return;

            portal = portals.First();
        }

        CameraScript.CurrentNetwork.SendMessage(new UsePortal
        {
            ObjectId = portal.Id
        });
    }

    /// <summary>
    /// Each slot follows the same rule. If it holds an item, it shows the item's first texture with
    /// _Outline set to 1; otherwise it shows the blank outline whose index is the enum value of the
    /// class's slot type, with _Outline 0. For example, SlotTypes[0] = "Sword" parses to 5, so
    /// GetSprite("BlankEquipment", 5) is shown. A slot type name not in EquipmentOutlines makes
    /// Enum.Parse throw.
    /// </summary>
    internal void OnUpdate()
    {
        weaponSlot.sprite = self.Inventory[0] != null ? self.Inventory[0].BaseItem.Textures[0] :
            self.Manager.GameData.GetSprite("BlankEquipment",
            (int)Enum.Parse(typeof(EquipmentOutlines), self.ObjectDesc.SlotTypes[0])); //0
        weaponSlot.material.SetFloat("_Outline", self.Inventory[0] == null ? 0 : 1);

        garmentSlot.sprite = self.Inventory[1] != null ? self.Inventory[1].BaseItem.Textures[0] :
            self.Manager.GameData.GetSprite("BlankEquipment",
            (int)Enum.Parse(typeof(EquipmentOutlines), self.ObjectDesc.SlotTypes[1])); //1
        garmentSlot.material.SetFloat("_Outline", self.Inventory[1] == null ? 0 : 1);

        ringSlot.sprite = self.Inventory[2] != null ? self.Inventory[2].BaseItem.Textures[0] :
            self.Manager.GameData.GetSprite("BlankEquipment",
            (int)Enum.Parse(typeof(EquipmentOutlines), self.ObjectDesc.SlotTypes[2])); //2
        ringSlot.material.SetFloat("_Outline", self.Inventory[2] == null ? 0 : 1);

        otherSlot.sprite = self.Inventory[3] != null ? self.Inventory[3].BaseItem.Textures[0] :
            self.Manager.GameData.GetSprite("BlankEquipment",
            (int)Enum.Parse(typeof(EquipmentOutlines), self.ObjectDesc.SlotTypes[3])); //3
        otherSlot.material.SetFloat("_Outline", self.Inventory[3] == null ? 0 : 1);
    }

    /// <summary>
    /// Called every frame, and reads the current open state of the inventory each time it runs.
    /// </summary>
    internal void Tick()
    {
        if (InventoryDisplay.Open)
        {
            // While the inventory is open, the slots are reparented to the inventory panel and
            // stacked in a column at x -425, from y -160 down to -400 in steps of 80.
            weaponSlot.transform.SetParent(InventoryDisplay.Self.transform);
            garmentSlot.transform.SetParent(InventoryDisplay.Self.transform);
            ringSlot.transform.SetParent(InventoryDisplay.Self.transform);
            otherSlot.transform.SetParent(InventoryDisplay.Self.transform);
            weaponSlot.AnimateMoveLocal(new Vector2(-425, -160));
            garmentSlot.AnimateMoveLocal(new Vector2(-425, -240));
            ringSlot.AnimateMoveLocal(new Vector2(-425, -320));
            otherSlot.AnimateMoveLocal(new Vector2(-425, -400));

            // In this state only containers within distance 1 are looked for; the background is
            // resized only when one is found.
            var containers = self.Manager.Map.GetNearbyEntities(self, 1).Where(entity => entity is Container);

            if (containers.Count() > 0)
            {
                background.gameObject.AnimateSizeDelta(new Vector2(370, 335));
                PartyManager.TryContainer(containers.First());
            }
        }
        else
        {
            // When the inventory is closed, the slots return to the equipment background as a row
            // at y -50, from x -120 to 120 in steps of 80.
            weaponSlot.transform.SetParent(background.gameObject.transform);
            garmentSlot.transform.SetParent(background.gameObject.transform);
            ringSlot.transform.SetParent(background.gameObject.transform);
            otherSlot.transform.SetParent(background.gameObject.transform);
            weaponSlot.AnimateMoveLocal(new Vector2(-120, -50));
            garmentSlot.AnimateMoveLocal(new Vector2(-40, -50));
            ringSlot.AnimateMoveLocal(new Vector2(40, -50));
            otherSlot.AnimateMoveLocal(new Vector2(120, -50));

            var containers = self.Manager.Map.GetNearbyEntities(self, 1).Where(entity => entity is Container);
            var portals = self.Manager.Map.GetNearbyEntities(self, 1).Where(entity => entity is Portal);
            var blacksmiths = self.Manager.Map.GetNearbyEntities(self, 2).Where(entity => entity.ObjectDesc.Name == "Old Blacksmith");

            // The checks run in priority order: container, then portal, then the blacksmith found
            // by display name within distance 2, then nothing. Only the first match prompts, and
            // the background height follows: 335, 200, 200 or 100.
            if (containers.Count() > 0)
            { 
                background.gameObject.AnimateSizeDelta(new Vector2(370, 335));
                PartyManager.TryContainer(containers.First());
            }
            else if (portals.Count() > 0)
            {
                background.gameObject.AnimateSizeDelta(new Vector2(370, 200));
                SimpleEntity portal = portals.First();
                // TryPortal receives the portal's dungeon name and a callback; the callback sends
                // UsePortal for the portal captured here.
                PartyManager.TryPortal(portal.ObjectDesc.DungeonName, () => CameraScript.CurrentNetwork.SendMessage(new UsePortal
                {
                    ObjectId = portal.Id
                }));
            }
            else if (blacksmiths.Count() > 0)
            {
                background.gameObject.AnimateSizeDelta(new Vector2(370, 200));
                SimpleEntity blacksmith = blacksmiths.First();
                // The callback opens a dialog whose button sends PolishItems with this
                // blacksmith's id; DialogResultConversions.OldBlacksmithConversion is passed along
                // to the dialog.
                PartyManager.TryNPC(blacksmith, () => {
                    QuickDialog.GetInstance.Open(blacksmith.ObjectDesc.Name, "Greetings Traveler! I hear you've been collecting broken equipment from around the Realm... Although they may look dull, they hold immense power. For 10 <sprite=6> I will polish all of your equipment for you.",
                      "Polish 10 <sprite=6>", () => { 
                          CameraScript.CurrentNetwork.SendMessage(new PolishItems
                          {
                              BlacksmithId = blacksmith.Id
                          });
                      }, DialogResultConversions.OldBlacksmithConversion);
                });
            }
            else
            {
                background.gameObject.AnimateSizeDelta(new Vector2(370, 100));
            }
        }

        // Raycasts every UI element under the mouse, in the order EventSystem returns them.
        PointerEventData pointerData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };

        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointerData, results);

        // A value of 255 means no slot is hovered. Otherwise the first slot found in the raycast
        // results sets an index from 0 to 3 and the matching sprite.
        byte index = 255;
        Sprite toolSprite = null;
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject == weaponSlot.gameObject)
            {
                index = 0;
                toolSprite = weaponSlot.sprite;
                break;
            }
            else if (results[i].gameObject == garmentSlot.gameObject)
            {
                index = 1;
                toolSprite = garmentSlot.sprite;
                break;
            }
            else if (results[i].gameObject == ringSlot.gameObject)
            {
                index = 2;
                toolSprite = ringSlot.sprite;
                break;
            }
            else if (results[i].gameObject == otherSlot.gameObject)
            {
                index = 3;
                toolSprite = otherSlot.sprite;
                break;
            }
        }

        if (index != 255)
        {
            // Clicks act only while the inventory is open; hovering alone still shows the tooltip.
            if (InventoryDisplay.Open && Input.GetMouseButtonDown(0))
            {
                if (!HeldItemHandler.HasItem())
                {
                    // An empty slot cannot be picked up, so the click does nothing in that case.
                    if (toolSprite != null && self.Inventory[index] != null)
                        HeldItemHandler.SetItem(self, index, toolSprite);

                }
                else if (ItemUtils.AuditItem(self, HeldItemHandler.GetItem(), index))
                {
                    // Both directions are audited before swapping: the held item must fit this
                    // slot, and this slot's item, which may be null, must fit the slot the held
                    // item came from. Dispatch supplies that source slot.
                    if (ItemUtils.AuditItem(HeldItemHandler.Data.inventory, self.Inventory[index], HeldItemHandler.Data.slotId))
                        CameraScript.CurrentNetwork.SendMessage(new InvSwap
                        {
                            SlotObject1 = HeldItemHandler.Dispatch(),
                            SlotObject2 = new ObjectSlot { ObjectId = self.Id, SlotId = index }
                        });
                }
            }
            // The tooltip is set for the hovered slot each frame while it holds an item.
            if (self.Inventory[index] != null)
                EquipmentTooltipHandler.SetItem(self.Inventory[index], toolSprite);
        }

    }

    public void Dispose()
    {
    }
}
