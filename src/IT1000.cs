/*
 * Wraps a COM scale object, created once in the constructor, and talks to it by sending short
 * command strings through Execute. The two read methods hand the reply text to ProcessResponse,
 * which checks the COM error code first and then slices the text into fixed-width fields by moving
 * an offset forward. Failures come back as an ErrorCode string in the WeightResponse rather than
 * as exceptions. Fields that were never parsed keep the sentinel values set by
 * CreateNewWeightResponse. The commands that return nothing report failure only through LastError.
 */
using System;
using System.Linq;
using Online;
using System.Globalization;

namespace Indicators
{
    public class IT1000
    {
        #region Private Constants

        /// <summary>
        /// Widths in characters of each field of a weight reply, in the order ProcessResponse reads
        /// them; changing one width shifts every field after it.
        /// </summary>
        private const int L_ERRORCODE = 2;
        private const int L_SCALESTATUS = 2;
        private const int L_DATE = 8;
        private const int L_TIME = 5;
        private const int L_IDENTNO = 4;
        private const int L_SCALENO = 1;
        private const int L_GROSS = 8;
        private const int L_TARE = 8;
        private const int L_NET = 8;
        private const int L_UNIT = 2;
        private const int L_TARECODE = 2;
        private const int L_WEIGHINGRANGE = 1;
        private const int L_TERMINALNO = 3;
        private const int L_CHECKSUM = 8;

        #endregion

        #region Private Fields

        /// <summary>
        /// Assigned only in the constructor and shared by every method; its LastError reflects the
        /// most recent call on it.
        /// </summary>
        private Online.IApplikation oScale;

        #endregion

        #region Public Properties

        public WeightReturnCode LastError
        {
            get
            {
                // Reads the COM object's error code anew on each access, so it describes whatever
                // command ran last.
                return ConvertToWeightReturnCode(oScale.LastError);
            }
        }

        #endregion


        # region Constructor

        /// <summary>
        /// Only the COM error with HRESULT -2147024156 (0x800702E4) becomes a SecurityException;
        /// every other COMException is rethrown.
        /// </summary>
        public IT1000()
        {
            try
            {
                oScale = new Online.Applikation();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // String.Contains is case-sensitive, so the lowercase hex text and the numeric
                // HRESULT must both match.
                if (ex.Message.Contains("800702e4") && ex.ErrorCode == -2147024156)
                {
                    throw new System.Security.SecurityException("Voor deze actie zijn administrator rechten nodig.", ex);
                }
                throw;
            }
        }
        # endregion


        #region Private Methods

        /// <summary>
        /// Sentinels mark fields not yet filled; LastException is left at its default of null.
        /// </summary>
        private WeightResponse CreateNewWeightResponse()
        {
            WeightResponse response = new WeightResponse();
            response.ErrorCode = "";
            response.ScaleStatus = "";
            response.WeighingMoment = DateTime.MinValue;
            response.IdentificationNumber = int.MinValue;
            response.ScaleNumber = int.MinValue;
            response.Gross = double.MinValue;
            response.Tare = double.MinValue;
            response.Net = double.MinValue;
            response.Unit = "";
            response.TareCode = "";
            response.WeighingRange = int.MinValue;
            response.TerminalNumber = "";
            response.Checksum = int.MinValue;
            response.Raw = "";
            return response;
        }

        private WeightResponse ProcessResponse(string ResponseString)
        {
            // The COM LastError is checked before the text, so a nonzero error code always wins
            // even when a reply string came back; an "error" reply without one is UnknownStatus.
            if ((oScale.LastError != 0) || ResponseString.StartsWith("error", StringComparison.CurrentCultureIgnoreCase))
            {
                WeightResponse response = CreateNewWeightResponse();
                response.Raw = ResponseString;
                // With LastError 0 and a reply starting with "error", ErrorCode becomes "9999";
                // with LastError 32 it becomes "32".
                response.ErrorCode = (oScale.LastError != 0 ? oScale.LastError : (int)WeightReturnCode.UnknownStatus).ToString();
                return response;
            }

            // The exact reply "13", the same number as ScaleInMotionError, is returned as an error
            // without parsing any field.
            if (ResponseString == "13")
            {
                WeightResponse response = CreateNewWeightResponse();
                response.Raw = ResponseString;
                response.ErrorCode = "13";
                return response;
            }

            // Each field starts where the previous one ended: the error code is read at 0, the
            // status at 2, the date at 4, and so on up to the checksum at 54.
            int offset = 0;
            try
            {
                // A full reply needs at least 62 characters (2+2+8+5+4+1+8+8+8+2+2+1+3+8), so a
                // shorter string makes Substring throw and lands in the catch below.
                WeightResponse wr = CreateNewWeightResponse();
                wr.ErrorCode = ResponseString.Substring(offset, L_ERRORCODE);
                offset += L_ERRORCODE;

                wr.ScaleStatus = ResponseString.Substring(offset, L_SCALESTATUS);
                offset += L_SCALESTATUS;

                string sWeighingMoment = ResponseString.Substring(offset, L_DATE);
                offset += L_DATE;

                // The 8-character date and 5-character time are joined with one space and parsed
                // together.
                sWeighingMoment = sWeighingMoment + " " + ResponseString.Substring(offset, L_TIME);
                offset += L_TIME;

                wr.WeighingMoment = ConvertToDateTime(sWeighingMoment);

                // When a slice is not a valid number, TryParse writes 0 to the output, so
                // unparsable numeric fields come back as 0, not as the int.MinValue sentinel.
                wr.IdentificationNumber = ConvertToInt(ResponseString.Substring(offset, L_IDENTNO));
                offset += L_IDENTNO;

                wr.ScaleNumber = ConvertToInt(ResponseString.Substring(offset, L_SCALENO));
                offset += L_SCALENO;

                // A slice such as " 1234.50" becomes "1234,50" and parses to 1234.5.
                wr.Gross = ConvertToDouble(ResponseString.Substring(offset, L_GROSS));
                offset += L_GROSS;

                wr.Tare = ConvertToDouble(ResponseString.Substring(offset, L_TARE));
                offset += L_TARE;

                wr.Net = ConvertToDouble(ResponseString.Substring(offset, L_NET));
                offset += L_NET;

                wr.Unit = ResponseString.Substring(offset, L_UNIT);
                offset += L_UNIT;

                wr.TareCode = ResponseString.Substring(offset, L_TARECODE);
                offset += L_TARECODE;

                wr.WeighingRange = ConvertToInt(ResponseString.Substring(offset, L_WEIGHINGRANGE));
                offset += L_WEIGHINGRANGE;

                wr.TerminalNumber = ResponseString.Substring(offset, L_TERMINALNO);
                offset += L_TERMINALNO;

                wr.Checksum = ConvertToInt(ResponseString.Substring(offset, L_CHECKSUM));
                offset += L_CHECKSUM;
                // Characters after position 62 are not parsed, but they are kept in Raw.
                wr.Raw = ResponseString;

                return wr;
            }
            catch (Exception ex)
            {
                // The converters never throw, so this branch catches failures from Substring,
                // which happens when the reply is too short.
                WeightResponse response = CreateNewWeightResponse();
                response.Raw = ResponseString;
                response.ErrorCode = "EX";
                response.LastException = ex;
                return response;
            }
        }

        #endregion

        #region Public Methods

        public WeightResponse GetRegisteredWeight()
        {
            // Both read commands go through the same fixed-width parsing.
            return ProcessResponse(oScale.Execute("RN"));
        }


        public WeightResponse GetUnregisteredWeight()
        {
            return ProcessResponse(oScale.Execute("RM"));
        }

        /// <summary>
        /// Weighs and sets Tare plus a Code.
        /// </summary>
        public void SetAutoTare()
        {
            // The reply is discarded; check LastError to see whether the command failed.
            oScale.Execute("TA");
        }

        /// <summary>
        /// Clears Tare and TareCode
        /// </summary>
        public void ClearTare()
        {
            oScale.Execute("TC");
        }

        /// <summary>
        /// Set the Tare that is displayed and used for the nett weight
        /// </summary>
        public void SetManualTare(double tare)
        {
            // Uses a comma as the decimal mark: 12.5 becomes "000012,50", so "TM000012,50" is
            // sent. Values of a million or more get more than six integer digits.
            string sTare = tare.ToString("000000.00", System.Globalization.CultureInfo.CreateSpecificCulture("nl-NL"));
            oScale.Execute("TM" + sTare);
        }


        /// <summary>
        /// Set Nullpoint
        /// </summary>
        public void SetScaleZero()
        {
            oScale.Execute("SZ");
        }

        public void SelectScale(uint scaleNumber)
        {
            // Passes the number straight to the COM object's Select.
            oScale.Select(scaleNumber);
        }


        #endregion

        #region Conversion Methods

        private double ConvertToDouble(string s)
        {
            // Stays double.MinValue only when s is null; a failed parse sets it to 0.
            double d = double.MinValue;
            if (s != null)
            {
                // The dot is swapped for a comma and parsed in nl-NL, whatever the current culture.
                double.TryParse(s.Trim().Replace('.', ','), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CreateSpecificCulture("nl-NL"), out d);
            }
            return d;
        }

        private int ConvertToInt(string s)
        {
            int i = int.MinValue;
            if (s != null)
            {
                int.TryParse(s.Trim(), out i);
            }
            return i;
        }

        private DateTime ConvertToDateTime(string s)
        {
            DateTime d = DateTime.MinValue;
            if (s != null)
            {
                // On a failed parse TryParse sets d to DateTime.MinValue, the same as the
                // sentinel.
                DateTime.TryParse(s.Trim(), CultureInfo.CreateSpecificCulture("nl-NL"), DateTimeStyles.None, out d);
            }
            return d;
        }

        private WeightReturnCode ConvertToWeightReturnCode(int i)
        {
            WeightReturnCode wrc = WeightReturnCode.UnknownStatus;
            try
            {
                // Casting an int to an enum does not check that the value is defined, so a code
                // such as 14 comes back as the number 14 instead of UnknownStatus.
                wrc = (WeightReturnCode)i;
            }
            catch
            { }
            return wrc;
        }

        #endregion
    }
}
