/*
 * Enumerates shop item kinds; None is zero, the default value of an unset field.
 */
namespace Obvaria.BlipBlop.UI.Panels.Blip
{
    public enum ShopItemType
    {
        None,
        Multiplier,
        AutoBlipUnlock,
        VaultStorage,
        AutoBlipSpeed
    }
}
