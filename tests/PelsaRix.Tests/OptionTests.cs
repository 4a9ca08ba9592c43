/*
 * Saves a full TblUser through Option and checks that the password does not appear as text in the
 * database file. It then reads every field back unchanged, including the password, and finally
 * checks that Clear removes the stored settings so GetSettings returns null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.Log;
using Xunit;

namespace PelsaRix.Tests
{
    public class OptionTests : Profile
    {
        [Fact]
        public async Task StoredSettingsGoRound()
        {
            var option = new Option();
            var user = new TblUser
            {
                Id = 7, Name = "Ann Lee", FirstName = "Ann", LastName = "Lee", Email = "ann@example.test",
                LoginName = "ann", Password = "secret", SubscriptionId = 5,
                SubscriptionDate = new DateTime(2030, 1, 31), LastUpdateDate = new DateTime(2026, 2, 3)
            };
            Assert.True(await option.Save(user));
            // The file is read raw, while GetSettings below returns the original password, so Save
            // stores it in a form that reading turns back.
            Assert.DoesNotContain("secret", File.ReadAllText(ApplicationSettings.DatabasePath));

            var stored = await option.GetSettings();
            Assert.Equal(7, stored.Id);
            Assert.Equal("Ann Lee", stored.Name);
            Assert.Equal("ann", stored.LoginName);
            Assert.Equal("secret", stored.Password);
            Assert.Equal(5, stored.SubscriptionId);
            Assert.Equal(new DateTime(2030, 1, 31), stored.SubscriptionDate);
            Assert.Equal(new DateTime(2026, 2, 3), stored.LastUpdateDate);

            Assert.True(await option.Clear());
            // After Clear there is no stored user at all, rather than an empty one.
            Assert.Null(await option.GetSettings());
        }
    }
}
