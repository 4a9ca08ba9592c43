/*
 * Covers usage limits. The tests check the per-subscription limits LimitController reads from the
 * service and the per-model counts it keeps in tblLimit, including their daily and monthly
 * restarts. They also check Option.IsExceed, which compares those counts with the signed-in
 * subscription's limits, and the exceed notice that is fetched, cached and saved with its image.
 * Each test starts with an empty database and Option's limits reset by Profile, so any sign-in or
 * count it needs is written first through SignIn or StoreCount.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PelsaRix.Data;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using Xunit;

namespace PelsaRix.Tests
{
    /// <summary>Usage limits: the service's limits, the local counts, and the exceed check.</summary>
    public class LimitTests : Profile
    {
        private static Task SignIn(int subscriptionId)
        {
            // Stores a signed-in user whose subscription runs a year past today, so only the
            // subscription id decides which limits apply.
            return new Option().Save(new TblUser { Id = 11, Name = "Ann Lee", LoginName = "ann", SubscriptionId = subscriptionId, SubscriptionDate = DateTime.Today.AddYears(1) });
        }

        private static Task StoreCount(string model, int daily, DateTime dailyDate, int monthly, DateTime monthlyDate)
        {
            // Writes a count row directly, so a test can start from yesterday's or last month's
            // dates, or from counts too high to reach through InsertLocal.
            var command = new SQLiteCommand("INSERT INTO tblLimit (TypeModel, DailyCount, DailyDate, MonthlyCount, MonthlyDate) VALUES (@m, @d, @dd, @mo, @md);");
            command.Parameters.AddWithValue("@m", model);
            command.Parameters.AddWithValue("@d", daily);
            command.Parameters.AddWithValue("@dd", dailyDate);
            command.Parameters.AddWithValue("@mo", monthly);
            command.Parameters.AddWithValue("@md", monthlyDate);
            return new DB().ExecuteNonQuery(command);
        }

        [Fact]
        public async Task LimitsComeFromTheService()
        {
            var limits = await new LimitController().Get();

            // Subscription 5 is named Basic and allows 2 templates a day; subscription 6 gives -1
            // as its monthly icon value.
            var basic = limits.Single(l => l.SubscriptionId == 5);
            Assert.Equal("Basic", basic.Name);
            Assert.Equal(2, basic.Template.daily);
            Assert.Equal(-1, limits.Single(l => l.SubscriptionId == 6).Icons.monthly);
        }

        [Fact]
        public async Task InsertLocalCounts()
        {
            var controller = new LimitController();

            // Two inserts on an empty table: the first creates the Icon row, the second raises
            // both counts, giving 2 and 2. DailyDate is today and MonthlyDate is the first of this
            // month.
            await controller.InsertLocal("Icon");
            await controller.InsertLocal("Icon");

            var count = await controller.GetLocal("Icon");
            Assert.Equal(2, count.DailyCount);
            Assert.Equal(2, count.MonthlyCount);
            Assert.Equal(DateTime.Today, count.DailyDate);
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), count.MonthlyDate);
            // A model with no row gives null, not a zero count.
            Assert.Null(await controller.GetLocal("Vector"));
        }

        [Fact]
        public async Task DailyCountRestartsOnANewDay()
        {
            var thisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // A daily count of 9 dated yesterday and a monthly count of 20 dated this month.
            await StoreCount("Icon", 9, DateTime.Today.AddDays(-1), 20, thisMonth);
            var controller = new LimitController();

            // DailyDate is not today, so the daily count restarts at 1 and moves to today. The
            // month is unchanged, so the monthly count goes from 20 to 21.
            await controller.InsertLocal("Icon");

            var count = await controller.GetLocal("Icon");
            Assert.Equal(1, count.DailyCount);
            Assert.Equal(DateTime.Today, count.DailyDate);
            Assert.Equal(21, count.MonthlyCount);
        }

        [Fact]
        public async Task MonthlyCountRestartsOnANewMonth()
        {
            var lastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            // Both dates lie in last month, so the next insert must restart both counts.
            await StoreCount("Theme", 4, lastMonth, 30, lastMonth);
            var controller = new LimitController();

            await controller.InsertLocal("Theme");

            var count = await controller.GetLocal("Theme");
            Assert.Equal(1, count.MonthlyCount);
            // MonthlyDate moves to the first of this month, one month after the stored date.
            Assert.Equal(lastMonth.AddMonths(1), count.MonthlyDate);
            Assert.Equal(1, count.DailyCount);
        }

        [Fact]
        public async Task DailyLimitIsExceeded()
        {
            await SignIn(5);
            var controller = new LimitController();
            // Subscription 5 allows two templates a day; after one insert the count is still below
            // that.
            await controller.InsertLocal("Template");
            Assert.False(await Option.IsExceed(ModelType.Template));

            await controller.InsertLocal("Template");

            // The second insert brings the daily count to the limit of 2, so IsExceed is true and
            // records Daily in Option.ExceedType.
            Assert.True(await Option.IsExceed(ModelType.Template));
            Assert.Equal("Daily", Option.ExceedType);
        }

        [Fact]
        public async Task MonthlyLimitIsExceeded()
        {
            await SignIn(5);
            // The daily count is 0 but the monthly count is 3, which is enough to exceed under
            // subscription 5, so ExceedType reports Monthly.
            await StoreCount("Template", 0, DateTime.Today, 3, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));

            Assert.True(await Option.IsExceed(ModelType.Template));
            Assert.Equal("Monthly", Option.ExceedType);
        }

        [Fact]
        public async Task UnlimitedIsNeverExceeded()
        {
            await SignIn(6);
            await StoreCount("Vector", 500, DateTime.Today, 5000, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));

            // Even 500 a day and 5000 a month do not exceed under subscription 6.
            Assert.False(await Option.IsExceed(ModelType.Vector));
        }

        [Fact]
        public async Task NoSubscriptionIsAlwaysExceeded()
        {
            await SignIn(0);

            // With subscription id 0 and no stored counts at all, IsExceed still reports exceeded.
            Assert.True(await Option.IsExceed(ModelType.Icon));
        }

        [Fact]
        public async Task ExceedNoticeIsCachedWithItsImage()
        {
            var controller = new LimitController();

            // GetExceed fetches the notice from the service, keeps a copy that GetExceedLocal
            // reads back, and records an Exceed date through DateController.
            var notice = await controller.GetExceed();

            Assert.Equal("#f77777", notice.Color);
            Assert.Equal(notice.Url, controller.GetExceedLocal().Url);
            Assert.NotNull(await new DateController().GetDate("Exceed"));
            // The image is saved as Exceed.png directly under Option.BaseFolder and must not be
            // empty.
            var image = await controller.DownloadExceedImage(notice.Image);
            Assert.Equal(Option.BaseFolder + "Exceed.png", image);
            Assert.True(new FileInfo(image).Length > 0);
        }

        [Fact]
        public void ExceedNoticeIsNullBeforeItWasFetched()
        {
            // On a fresh profile nothing has been cached, so the local read gives null.
            Assert.Null(new LimitController().GetExceedLocal());
        }
    }
}
