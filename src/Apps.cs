/*
 * Lists the applications the reporting code distinguishes: PIMS, Athena and Command.
 */
namespace PimsReporting
{
    public enum Apps
    {
        PIMS,
        Athena,
        Command,
    }
}
