using System;
using System.Globalization;
using Indicators;
using Online;
using Xunit;

namespace Indicators.Tests
{
    /// <summary>
    /// One class, so the tests run one at a time: the Online stand-in's terminal state is shared.
    /// </summary>
    public class IT1000Tests
    {
        private readonly IT1000 scale;

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test. It sets
        /// the culture to nl-NL, as the example does.
        /// </summary>
        public IT1000Tests()
        {
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("nl-NL");
            scale = new IT1000();
            // The loop counts down so that scale 1 is the one left selected, which the tests rely
            // on unless they select scale 2. With a uint counter, the loop ends because 1 becomes
            // 0, which fails the test. A load of 0 followed by SetScaleZero moves the zero point
            // back to 0, undoing any zeroing from an earlier test.
            for (uint number = 2; number >= 1; number--)
            {
                Applikation.PlaceLoad(number, 0);
                scale.SelectScale(number);
                scale.SetScaleZero();
                scale.ClearTare();
            }
        }

        [Fact]
        public void RegisteredWeighingIsParsedAndNumbered()
        {
            Applikation.PlaceLoad(1, 1250.5);

            WeightResponse first = scale.GetRegisteredWeight();
            Assert.Equal("00", first.ErrorCode);
            Assert.Equal(1250.5, first.Gross);
            Assert.Equal(0, first.Tare);
            Assert.Equal(1250.5, first.Net);
            Assert.Equal("kg", first.Unit);
            Assert.Equal(1, first.ScaleNumber);
            // The reply gives only day, month, year, hour and minute, so the parsed moment drops
            // the seconds. It can therefore be up to a minute before Now, and the window allows
            // for that.
            Assert.InRange(first.WeighingMoment, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));

            Assert.Equal(first.IdentificationNumber + 1, scale.GetRegisteredWeight().IdentificationNumber);
            WeightResponse live = scale.GetUnregisteredWeight();
            Assert.Equal(0, live.IdentificationNumber);
            Assert.Equal(1250.5, live.Gross);

            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            WeightResponse dotDecimal = scale.GetRegisteredWeight();
            Assert.Equal(1250.5, dotDecimal.Gross);
            Assert.Equal(first.WeighingMoment.Date, dotDecimal.WeighingMoment.Date);
        }

        [Fact]
        public void TareIsSetAutomaticallyManuallyAndCleared()
        {
            Applikation.PlaceLoad(1, 80);

            // Auto tare stores the current gross as the tare, so with 80 kg the net is 0. The
            // manual tare then replaces it, giving a net of 80 - 12.5 = 67.5.
            scale.SetAutoTare();
            WeightResponse auto = scale.GetUnregisteredWeight();
            Assert.Equal(80, auto.Tare);
            Assert.Equal(0, auto.Net);
            Assert.Equal(" T", auto.TareCode);

            scale.SetManualTare(12.5);
            WeightResponse manual = scale.GetRegisteredWeight();
            Assert.Equal(12.5, manual.Tare);
            Assert.Equal(67.5, manual.Net);
            Assert.Equal("PT", manual.TareCode);

            scale.ClearTare();
            Assert.Equal(0, scale.GetUnregisteredWeight().Tare);
        }

        [Fact]
        public void ZeroMakesMoreLoadReadAsTheIncrement()
        {
            // Zeroing at 100 makes the zero point 100. Raising the load to 130 then reads as a
            // gross of 130 - 100 = 30.
            Applikation.PlaceLoad(1, 100);
            scale.SetScaleZero();
            Applikation.PlaceLoad(1, 130);

            Assert.Equal(30, scale.GetUnregisteredWeight().Gross);
        }

        [Fact]
        public void SelectedScaleReadsItsOwnLoadAndAnUnknownScaleIsAnError()
        {
            Applikation.PlaceLoad(2, 40);

            scale.SelectScale(2);
            WeightResponse reading = scale.GetUnregisteredWeight();
            Assert.Equal(40, reading.Gross);
            Assert.Equal(2, reading.ScaleNumber);

            scale.SelectScale(3);
            Assert.Equal(WeightReturnCode.InvalidParameterError, scale.LastError);
        }

        [Fact]
        public void OverloadGivesAnErrorResponse()
        {
            Applikation.PlaceLoad(1, 100000);

            WeightResponse reading = scale.GetUnregisteredWeight();
            Assert.Equal("12", reading.ErrorCode);
            Assert.Equal("error", reading.Raw);
            Assert.Equal(double.MinValue, reading.Gross);
            Assert.Equal(WeightReturnCode.ScaleOverloadError, scale.LastError);
        }

        [Fact]
        public void MotionRefusesRegisteredWeighingAndTare()
        {
            // A platform in motion refuses RN and TA with 13, but RM still answers. That is why
            // the unregistered reading can show that the tare stayed at 0.
            Applikation.PlaceLoad(1, 50, inMotion: true);

            Assert.Equal("13", scale.GetRegisteredWeight().ErrorCode);

            scale.SetAutoTare();
            Assert.Equal(WeightReturnCode.ScaleInMotionError, scale.LastError);
            Assert.Equal(0, scale.GetUnregisteredWeight().Tare);
        }
    }
}
