using System;
using System.Globalization;
using Indicators;

namespace Example
{
    /// <summary>
    /// Usage: dotnet run --project example -- LOAD TARE (kilograms, with a dot decimal).
    /// Puts LOAD on scale 1 of the Online stand-in and reads it through IT1000.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            double load = double.Parse(args[0], CultureInfo.InvariantCulture);
            double tare = double.Parse(args[1], CultureInfo.InvariantCulture);
            // Prints the readings in nl-NL, as on the library's users' machines.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("nl-NL");

            Online.Applikation.PlaceLoad(1, load);
            IT1000 scale = new IT1000();
            scale.SelectScale(1);

            Print("RM", scale.GetUnregisteredWeight());
            scale.SetAutoTare();
            Print("TA, RN", scale.GetRegisteredWeight());
            scale.SetManualTare(tare);
            Print("TM, RN", scale.GetRegisteredWeight());
            scale.ClearTare();
            scale.SetScaleZero();
            Print("TC, SZ, RM", scale.GetUnregisteredWeight());

            scale.SelectScale(3);
            Console.WriteLine("SelectScale(3): LastError " + scale.LastError);
        }

        private static void Print(string commands, WeightResponse r)
        {
            Console.WriteLine($"{commands}: Raw \"{r.Raw}\" ErrorCode {r.ErrorCode} ScaleStatus {r.ScaleStatus} " +
                $"WeighingMoment {r.WeighingMoment} IdentificationNumber {r.IdentificationNumber} ScaleNumber {r.ScaleNumber} " +
                $"Gross {r.Gross} Tare {r.Tare} Net {r.Net} Unit {r.Unit} TareCode \"{r.TareCode}\" " +
                $"WeighingRange {r.WeighingRange} TerminalNumber \"{r.TerminalNumber}\" Checksum {r.Checksum}");
        }
    }
}
