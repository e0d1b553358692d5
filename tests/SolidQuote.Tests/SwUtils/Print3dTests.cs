/*
 * Builds 3D print part info for a sample rail and for small XML parts. It checks the measured size
 * and volume, and the single validation error each part gets, if any.
 */
using System.Linq;
using Interop.DocumentValidation;
using Shared.WcfTypes.Materials;
using SolidWorks.StandIn;
using SwUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S5: a part to 3D print - its size, volume and what stops printing it.
    public class Print3dTests
    {
        [Fact]
        public void RailLongerThanThePrinterIsTooBig()
        {
            var app = Host.Start();
            var info = new R3dPartInfo(Models.Open(app, "s7_print_big.xml"), app, new MaterialWCF(), null);

            Assert.Equal(0.45, info.SizeX, 9);
            // A 0.45 x 0.1 x 0.05 box minus a cylinder of radius 0.01 through the 0.05 depth.
            Assert.Equal(0.45 * 0.1 * 0.05 - System.Math.PI * 0.01 * 0.01 * 0.05, info.PartVolume, 12);
            Assert.Equal(ValidationErrorType.TOO_BIG, info.ParseErrors.Single().ErrorType);
        }

        [Theory]
        [InlineData("<box min='0 0 0' size='0.05 0.05 0.01'/>", null)]
        [InlineData("<box min='0 0 0' size='0.05 0.05 0.002'/>", ValidationErrorType.TOO_SMALL)]
        [InlineData("<box min='0 0 0' size='0.05 0.05 0.01'/><box min='0.1 0 0' size='0.05 0.05 0.01' body='Body2'/>", ValidationErrorType.NON_SINGLE_SOLID_BODIES)]
        public void SmallOrSeveralBodiesCannotBePrinted(string geometry, ValidationErrorType? error)
        {
            var app = Host.Start();
            var doc = MachinedPartTests.OpenXml(app, "s7_print", "<feature name='Boss-Extrude1' type='Extrusion'>" + geometry + "</feature>");

            var info = new R3dPartInfo(doc, app, new MaterialWCF(), null);

            // The cast to a nullable type lets SingleOrDefault give null for a part with no
            // errors; a second error would make it throw instead.
            Assert.Equal(error, info.ParseErrors.Select(e => (ValidationErrorType?)e.ErrorType).SingleOrDefault());
        }
    }
}
