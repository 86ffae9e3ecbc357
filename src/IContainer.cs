/// <summary>
/// A container pairs its item array with the description that defines it.
/// </summary>
interface IContainer
{
    /// <summary>
    /// Item array that has the size 0-n articles correspondingly.
    /// </summary>
    global::Item[] Inventory { get; set; }
    /// <summary>
    /// Container description ( slots, name, etc )
    /// </summary>
    global::ObjectDescription ObjectDesc { get; set; }
}
