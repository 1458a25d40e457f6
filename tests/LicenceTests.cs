/*
 * Checks Licence's trial bookkeeping in the current user's registry. Each test uses a fresh GUID,
 * so it starts from an empty key. Each call to Launch stands for one program start: a new Licence
 * initialised with the same product.
 */
using System;
using FlashPlayerCommons;
using Microsoft.Win32;
using Xunit;

namespace TrialFlashPlayer.Tests
{
    public class LicenceTests
    {
        private readonly FlashProductInfo info = Movie.NewProduct();

        private Licence Launch()
        {
            Licence licence = new Licence("test.movie");
            licence.init(info);
            return licence;
        }

        [Fact]
        public void LaunchesCountDownRunsInAnEncodedStore()
        {
            Licence first = Launch();
            Assert.Equal(5, first.RunLeft);
            Assert.Equal(30, first.DaysLeft);
            // Each launch uses one run: the first reports 5, the second 4, and the store then
            // already holds 3 for the next launch.
            Assert.Equal(4, Launch().RunLeft);

            RegistryKey key = FlashRegistry.OpenRegistry(info);
            Assert.Equal("3", FlashRegistry.GetEncodedValue(info.GUID, key, FlashRegistry.RUN_COUNT_LEFT_DES3));
            foreach (string name in new[] { FlashRegistry.INSTALL_DATE_DES3, FlashRegistry.LAST_RUN_DATE_DES3, FlashRegistry.RUN_COUNT_LEFT_DES3 })
            {
                // The raw registry string differs from its decrypted value, which shows the dates
                // and count are stored encrypted.
                Assert.NotEqual(FlashRegistry.GetEncodedValue(info.GUID, key, name), key.GetValue(name));
            }
        }

        [Fact]
        public void ActivationLastsUntilTheSecurityHashChanges()
        {
            Launch().activate("KEY-1");
            Licence second = Launch();
            Assert.True(second.IsActivated);
            Assert.Equal("KEY-1", second.LicenceKey);

            // Overwriting the security hash with any other text ends the activation on the next
            // launch.
            FlashRegistry.OpenRegistry(info).SetValue(FlashRegistry.SECURITY_HASH, "changed");
            Assert.False(Launch().IsActivated);
        }

        [Fact]
        public void ALastRunAfterTodayEndsTheDaysLeft()
        {
            Launch();
            // A last-run date two days after now makes the next launch report 0 days left, and the
            // launch after that still reports 0.
            FlashRegistry.SetEncodedValue(info.GUID, FlashRegistry.OpenRegistry(info), FlashRegistry.LAST_RUN_DATE_DES3, DateTime.UtcNow.AddDays(2).ToString());
            Assert.Equal(0, Launch().DaysLeft);
            Assert.Equal(0, Launch().DaysLeft);
        }
    }
}
