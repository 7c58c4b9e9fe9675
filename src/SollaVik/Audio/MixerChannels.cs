/*
 * Numbers mixer channels in blocks of a thousand, with unvalued members following the previous
 * one.
 */
namespace SollaVik.Audio
{
    public enum MixerChannels
    {
        Master, UI,
        /// <summary>
        /// SFX takes 1001 from Game, just as UI takes 1 from Master.
        /// </summary>
        Game = 1000, SFX,
        Music = 2000,
        Ambience = 3000,
    }
}
