/*
 * A mutable value type holding one scale reply. IT1000 fills its fields from fixed-width slices of
 * the reply, and MinValue or empty strings mark fields that were never set.
 */
using System;

namespace Indicators
{
    public struct WeightResponse
    {
        public string ErrorCode;
        public string ScaleStatus;
        public System.DateTime WeighingMoment;
        public int IdentificationNumber;
        public int ScaleNumber;
        public double Gross;
        public double Tare;
        public double Net;
        public string Unit;
        public string TareCode;
        public int WeighingRange;
        public string TerminalNumber;
        public int Checksum;
        public string Raw;
        /// <summary>
        /// Set only when parsing threw, in which case ErrorCode is "EX".
        /// </summary>
        public Exception LastException;
    }
}
