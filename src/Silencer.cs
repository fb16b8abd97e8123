/// <summary>
/// Only its IsEnabled counts: WeaponManager plays the silencer sound while it is on.
/// </summary>
public class Silencer : Attachment
{
}
