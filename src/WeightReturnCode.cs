/*
 * Names the numeric error codes; IT1000 casts the COM LastError to this type and uses 9999 for an
 * "error" reply that carries no code.
 */
namespace Indicators
{
    public enum WeightReturnCode
    {
        Succes = 0,
        GeneralScaleError = 11,
        ScaleOverloadError = 12,
        ScaleInMotionError = 13,
        TareOrZeroSettingError = 15,
        TransmissionError = 31,
        InvalidCommandError = 32,
        InvalidParameterError = 33,

        TimeOutError = 512,
        UnknownStatus = 9999
    }
}
