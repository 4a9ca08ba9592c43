/*
 * Tests that AccountController.Login works against the account service. A granted account logs in
 * with its subscription id and expiry date, and after being saved through Option the way the login
 * form saves it, it reads back from the settings. A wrong password returns null and puts the
 * service's message in Error. An account with no grant still comes back, but its subscriptions is
 * null.
 */
using System;
using System.Threading.Tasks;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using Xunit;

namespace PelsaRix.Tests
{
    public class AccountTests : Profile
    {
        [Fact]
        public async Task GrantedAccountLogsInAndIsStored()
        {
            // Grant posts a subscription for this login to the service before logging in, so Login
            // finds subscription 5 ending on the given day.
            Grant("ann", 5, new DateTime(2031, 3, 4));
            var controller = new AccountController();

            var account = await controller.Login("ann", "ann-pass");

            Assert.Null(controller.Error);
            Assert.Equal(5, account.subscriptions.SubscriptionId);
            Assert.Equal(new DateTime(2031, 3, 4), account.subscriptions.ExDate);
            // Stored as FormLogin stores it.
            var option = new Option();
            await option.Save(new TblUser
            {
                FirstName = account.name_f, LastName = account.name_l, LoginName = account.login, Name = account.name,
                Email = account.email, Password = "ann-pass", SubscriptionDate = account.subscriptions.ExDate,
                SubscriptionId = account.subscriptions.SubscriptionId, Id = account.user_id
            });
            var stored = await option.GetSettings();
            // Id was copied from the account's user_id, so 11 is the id the service returned for
            // this login.
            Assert.Equal(11, stored.Id);
            Assert.Equal("Ann Lee", stored.Name);
            Assert.Equal(new DateTime(2031, 3, 4), stored.SubscriptionDate);
        }

        [Fact]
        public async Task WrongPasswordGivesTheServiceMessage()
        {
            var controller = new AccountController();

            // A rejected login returns null and copies the service's message into Error unchanged.
            Assert.Null(await controller.Login("ann", "wrong"));
            Assert.Equal("The user name or password is incorrect", controller.Error);
        }

        [Fact]
        public async Task UnpaidAccountHasNoActiveSubscription()
        {
            var controller = new AccountController();

            var account = await controller.Login("bob", "bob-pass");

            Assert.Equal("No Active Subscription", controller.Error);
            // Unlike a rejected login, Login still returns an account here, and only its
            // subscriptions is null.
            Assert.Null(account.subscriptions);
        }
    }
}
