/*
 * Numbers sound effects in groups starting at multiples of a hundred.
 */
namespace SollaVik.Audio
{
    public enum SoundEffectsEnum
    {
        None,
        /// <summary>
        /// Unvalued members count up from the last one, so Autoblip_storage_Full is 12.
        /// </summary>
        Autoblip = 10, Autoblip_hitStorage, Autoblip_storage_Full,
        Blip_Button = 100, Empty_Storage, Error, Logo, mus_menu,
        New_game_Glint = 200, New_Game_Pop,
        Purchase = 300, Purchase_Finish,
        ResourcehitBlop_01 = 400, ResourcehitBlop_02, ResourcehitBlop_03, ResourcehitBlop_04, ResourcehitBlop_05, 
        /// <summary>
        /// This line continues from 405, so ResourcehitBlop_final_5 is 407, and inserting a member
        /// shifts every later one.
        /// </summary>
        ResourcehitBlop_06, ResourcehitBlop_final_1, ResourcehitBlop_final_5,
        Start_Game = 500, StorageFull, Store_Appear, Store_open
    }
}
