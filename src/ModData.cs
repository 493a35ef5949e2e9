/*
 * Holds a single integer high score that starts at zero.
 */
namespace NasuMod
{
    class ModData
    {
        public int HighScore { get; set; } = 0;
    }
}
