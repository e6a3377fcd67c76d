/*
 * Marks data as real-time or backfilled; Tpo and Append alias TpoBackFill.
 */
namespace Com.CalriNo.TickUpDownVolume
{
    internal enum DataType
    {
        RealTime = 0,

        SynchronousBackFill = 1,

        AsynchronousBackFill = 2,

        TpoBackFill = 3,

        Tpo = TpoBackFill,

        Append = TpoBackFill
    }
}
