// Stand-in for the IT1000 terminal's "Online" COM server and its scales, a device these machines
// lack. The terminal's state is shared by every instance (static), as there is one device; each
// instance holds its selected scale and its LastError. PlaceLoad is the only way a load reaches a
// platform. Every reply is computed from that state and the clock.
using System;
using System.Globalization;
using System.Linq;

namespace Online
{
    public class Applikation : IApplikation
    {
        private class Platform
        {
            public double Load;
            public bool InMotion;
            public double ZeroPoint;
            public double Tare;
            public string TareCode = "  ";
        }

        private const int TerminalNumber = 1;

        private static readonly Platform[] platforms = { new Platform(), new Platform() };
        private static int registeredWeighings;

        private uint selectedScale = 1;

        public int LastError { get; private set; }

        public static void PlaceLoad(uint scale, double kg, bool inMotion = false)
        {
            platforms[scale - 1].Load = kg;
            platforms[scale - 1].InMotion = inMotion;
        }

        public void Select(uint scaleNumber)
        {
            if (scaleNumber == 1 || scaleNumber == 2)
            {
                selectedScale = scaleNumber;
                LastError = 0;
            }
            else
            {
                LastError = 33;
            }
        }

        public string Execute(string command)
        {
            LastError = 0;
            Platform platform = platforms[selectedScale - 1];
            double gross = platform.Load - platform.ZeroPoint;

            if (command == "RM" || command == "RN")
            {
                if (gross > 99999.99)
                {
                    return Fail(12);
                }
                int identNumber = 0;
                if (command == "RN")
                {
                    if (platform.InMotion)
                    {
                        return "13";
                    }
                    identNumber = ++registeredWeighings;
                }
                return Reading(platform, gross, identNumber);
            }
            if (command == "TA" || command == "SZ")
            {
                if (platform.InMotion)
                {
                    LastError = 13;
                    return "13";
                }
                if (command == "TA")
                {
                    platform.Tare = gross;
                    platform.TareCode = " T";
                }
                else
                {
                    platform.ZeroPoint = platform.Load;
                }
                return "00";
            }
            if (command == "TC")
            {
                platform.Tare = 0;
                platform.TareCode = "  ";
                return "00";
            }
            if (command.StartsWith("TM"))
            {
                double tare;
                if (!double.TryParse(command.Substring(2), NumberStyles.Float, CultureInfo.GetCultureInfo("nl-NL"), out tare))
                {
                    return Fail(33);
                }
                platform.Tare = tare;
                platform.TareCode = "PT";
                return "00";
            }
            return Fail(32);
        }

        private string Fail(int errorCode)
        {
            LastError = errorCode;
            return "error";
        }

        private string Reading(Platform platform, double gross, int identNumber)
        {
            DateTime now = DateTime.Now;
            string reply = "00" + (platform.InMotion ? "10" : "00")
                + now.ToString("dd.MM.yy", CultureInfo.InvariantCulture)
                + now.ToString("HH:mm", CultureInfo.InvariantCulture)
                + identNumber.ToString(CultureInfo.InvariantCulture).PadLeft(4)
                + selectedScale
                + Weight(gross) + Weight(platform.Tare) + Weight(gross - platform.Tare)
                + "kg" + platform.TareCode + "1"
                + TerminalNumber.ToString(CultureInfo.InvariantCulture).PadLeft(3);
            int checksum = reply.Sum(c => (int)c);
            return reply + checksum.ToString(CultureInfo.InvariantCulture).PadLeft(8);
        }

        private static string Weight(double kg)
        {
            return kg.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(8);
        }
    }
}
