/*
 * Lists speed-ball progress states, with Unknow as the zero default.
 */
namespace GarriTra.Plugin.Popups
{
    public enum SpeedBallStatue
    {
        Unknow = 0,
        Progress = 1,
        Completed = 2,
    }
}
