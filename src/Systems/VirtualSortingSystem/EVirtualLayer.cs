namespace Game.Systems.VirtualSortingSystem
{
    /// <summary>
    /// Depth layer of a map object. The value is the layer number: depth is worked out from
    /// (int)layer, and objects step down with Layer-- or Layer -= 2. Layer5 is the default and
    /// Layer10 lifts a dragged worker above the map.
    /// </summary>
    public enum EVirtualLayer
    {
        Layer0,
        Layer1,
        Layer2,
        Layer3,
        Layer4,
        Layer5,
        Layer6,
        Layer7,
        Layer8,
        Layer9,
        Layer10
    }
}
