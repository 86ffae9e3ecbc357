/// <summary>
/// Entity reporting no canvas and no minimap presence; construction is left entirely to
/// SimpleEntity.
/// </summary>
class Decor : SimpleEntity, System.IDisposable
{
    internal override bool HasCanvas()
    {
        return false;
    }

    internal override bool OnMinimap()
    {
        return false;
    }

    internal Decor(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : base(stats, objectDesc, manager) { }
}
