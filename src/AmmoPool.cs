/// <summary>
/// Ammo shared by the weapons of one AmmoType; replaced as a whole, never edited.
/// </summary>
public struct AmmoPool
{
    public int total;
    public int max;

    public AmmoPool(int _total, int _max)
    {
        total = _total;
        max = _max;
    }
}
