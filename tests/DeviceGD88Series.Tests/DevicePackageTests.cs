/*
 * Builds a GD88 client device through DeviceFactory on top of a started frame, then checks which
 * controls its widgets show and which strings its resource provider gives. The device model is
 * written into the frame before the device exists, so the device can pick the model up during
 * Initialize. xUnit makes a new instance of this class for each test, so every test gets its own
 * frame.
 */
using System.IO;
using DeviceGD88Series.UI;
using uDPI.Common;
using uDPI.Device;
using uDPI.Log;
using uDTM.DataTypes;
using uDTMBase.Common;
using Xunit;

namespace DeviceGD88Series.Tests
{
    public class DevicePackageTests
    {
        /// <summary>
        /// The frame gets empty input and an output nobody reads, so these tests judge only what
        /// the device reports, not the frame's text.
        /// </summary>
        private readonly FdtFrame.FdtFrame _Frame = new FdtFrame.FdtFrame(new StringReader(string.Empty), new StringWriter());

        /// <summary>
        /// The order matters: Start must come before the write and before GetDtmInfo. The model
        /// must be in the frame before the device is built, or the header image and layout checks
        /// would see no model.
        /// </summary>
        private IClientDevice CreateDevice(string model)
        {
            _Frame.Start(UserLevel.Maintenance);
            // The frame's write command takes id, type and value in that order, as one triple or
            // several.
            _Frame.Execute("write Model String " + model);
            // Serializer gives null for empty or unparsable XML, so a bad GetDtmInfo answer
            // surfaces here as a NullReferenceException on dtmInfo.Path.
            DtmInfo dtmInfo = Serializer<DtmInfo>.Deserialize(_Frame.Dtm.GetDtmInfo());
            AssemblyPackageInformation package = new AssemblyPackageInformation("DeviceGD88Series.Package", "1.0.0.0", "FA0B4E829BD7C69C", dtmInfo.Path);
            IClientDevice device = DeviceFactory.CreateDevice(dtmInfo.LanguageID, dtmInfo.Name, package, new DeviceGD88FrameUi(_Frame.Dtm, new Logger("Tests", Path.GetTempPath())));
            Assert.True(device.Initialize());
            return device;
        }

        private static bool Visible(IClientDevice device, string widget, string control)
        {
            return device.GetWidgetController(widget).GetControl(control).Visible;
        }

        /// <summary>
        /// For each model, exactly its own image must be visible, the other model's image hidden,
        /// and the default image hidden as well.
        /// </summary>
        [Theory]
        [InlineData("TELRANOR-F88", "ModelFImage", "ModelKImage")]
        [InlineData("TELRANOR-K88", "ModelKImage", "ModelFImage")]
        public void HeaderImage_FollowsDeviceModel(string model, string shown, string hidden)
        {
            IClientDevice device = CreateDevice(model);

            Assert.True(Visible(device, "Device", shown));
            Assert.False(Visible(device, "Device", hidden));
            Assert.False(Visible(device, "Device", "DefaultImage"));
        }

        /// <summary>
        /// The order is part of the check: offline, the K88 still shows the default layout. Only
        /// after going online does it switch to the K layout, and never to the F layout.
        /// </summary>
        [Fact]
        public void BasicSetupLayout_SwitchesOnceReadOnline_StaysDefaultOffline()
        {
            IClientDevice device = CreateDevice("TELRANOR-K88");

            device.OnOnlineStateChange(false);
            Assert.True(Visible(device, "BasicSetup", "GDDefaultLayout"));
            Assert.False(Visible(device, "BasicSetup", "GDKLayout"));

            device.OnOnlineStateChange(true);
            Assert.False(Visible(device, "BasicSetup", "GDDefaultLayout"));
            Assert.True(Visible(device, "BasicSetup", "GDKLayout"));
            Assert.False(Visible(device, "BasicSetup", "GDFLayout"));
        }

        /// <summary>
        /// The default culture gives the English string. Find looks up the language whose Code is
        /// "1031", and after loading its culture the header comes back in German. If no language
        /// had that code, Find would give null and .Culture would throw.
        /// </summary>
        [Fact]
        public void AboutStrings_FollowLanguage()
        {
            IClientDevice device = CreateDevice("TELRANOR-F88");
            Assert.Equal("Device version 1.0", device.ResourceProvider.GetString("res_headerDeviceVersion"));

            device.ResourceProvider.LoadLanguageCulture(device.DeviceDefinition.SupportedLanguages.Lanuguages.Find(L => L.Code == "1031").Culture);
            Assert.Equal("TELRANOR GD88 Serie", device.ResourceProvider.GetString("res_headerDevice"));
        }
    }
}
