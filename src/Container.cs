/*
 * Character that holds an item inventory. It plays a bag sound at normal pitch when created. On
 * each update, after the base has applied the common stats, it rebuilds Inventory from the
 * IdsItems_0 stat through Item.Read and ignores other keys.
 */
using UnityEngine;

internal sealed class Container : Character, System.IDisposable, IContainer
{
    internal Container(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : base(stats, objectDesc, manager)
    {
        AudioHandler.PlayPitchedSound("Fantasy/Bag 15", 1);
    }

    public Item[] Inventory { get; set; }

    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);
        for (int i = 0; i < stat.Stats.Length; i++)
        {
            object value = stat.Stats[i].Value;
            StatsType key = stat.Stats[i].Key;

            switch (key)
            {
                case StatsType.IdsItems_0:
                    Inventory = Item.Read(value, Manager.GameData);
                    break;
            }
        }
    }
}
