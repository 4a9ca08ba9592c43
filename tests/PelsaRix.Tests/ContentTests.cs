/*
 * Syncs each content type from the service into the local SQLite database with its controller's
 * Get, then checks the local queries that GetLocal runs: by search term, by category id, and by
 * model type for categories. It also covers the list of category names read from S3 and cached as
 * Categories.json in the temp folder. That cache is used while it is fresh, refreshed once it is
 * old (the test ages it two days), and kept when the refresh fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PelsaRix.Data.Controller;
using Xunit;

namespace PelsaRix.Tests
{
    /// <summary>Sync from the service into SQLite, then the local search the library panes run.</summary>
    public class ContentTests : Profile
    {
        [Fact]
        public async Task CategoriesSyncAndListByType()
        {
            var controller = new CategoryController();
            // The second Get syncs again, so the count of eight from GetLocal below also shows
            // that repeating a sync adds no duplicate rows.
            Assert.Equal(8, (await controller.Get()).Count);
            await controller.Get();

            var icons = await controller.GetLocal("Icon");

            // Only the categories whose ModelType is Icon come back, in this order.
            Assert.Equal(new[] { "Arrows", "People" }, icons.Select(c => c.Name));
            Assert.All(icons, c => Assert.Equal("Icon", c.ModelType));
            // Without a type, GetLocal returns all eight synced categories.
            Assert.Equal(8, (await controller.GetLocal()).Count);
        }

        [Fact]
        public async Task CategoryNamesComeSortedFromS3()
        {
            var names = await new CategoryController().GetCategoires();

            Assert.Equal(new[] { "Arrows", "Business", "Classic", "Education", "Modern", "Nature", "People", "Shapes" }, names);
        }

        [Fact]
        public async Task CachedCategoryNamesAreRefreshedAfterADayAndKeptOffline()
        {
            var path = Path.Combine(Option.TempFolder, "Categories.json");
            // A cache holding a single name; because the file was just written, GetCategoires
            // returns it without going to S3.
            File.WriteAllText(path, "{\"Categories\":[\"Old\"]}");
            Assert.Equal(new[] { "Old" }, await new CategoryController().GetCategoires());

            // Ageing the file two days makes the next call try S3. With the download breaking off
            // partway, the old names are still returned.
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-2));
            await WithBrokenS3(async () => Assert.Equal(new[] { "Old" }, await new CategoryController().GetCategoires()));

            // With S3 reachable again, the stale cache is replaced by the eight names from S3.
            Assert.Equal(8, (await new CategoryController().GetCategoires()).Count);
        }

        [Fact]
        public async Task TemplatesSyncAndSearch()
        {
            var controller = new TemplateController();
            await controller.Get();

            // With no arguments, every template is listed, highest Id first.
            Assert.Equal(new[] { 103, 102, 101 }, (await controller.GetLocal()).Select(t => t.Id));
            // The term matches regardless of case: a lower-case pitch finds Sales Pitch.
            Assert.Equal("Sales Pitch", (await controller.GetLocal("pitch")).Single().Name);
            // The second argument filters by category. Template 103, whose CategoryId is the list
            // 1,2, matches category 2 together with 102.
            Assert.Equal(new[] { 103, 102 }, (await controller.GetLocal(null, 2)).Select(t => t.Id));
            Assert.Equal("1,2", (await controller.GetLocal()).First().CategoryId);
        }

        [Fact]
        public async Task IconsSyncAndSearch()
        {
            var controller = new IconController();
            await controller.Get();

            Assert.Equal(new[] { "Arrow Right", "Arrow Up", "Team" }, (await controller.GetLocal()).Select(i => i.Name));
            // The term arrow picks out both Arrow names and leaves out Team.
            Assert.Equal(new[] { "Arrow Right", "Arrow Up" }, (await controller.GetLocal("arrow")).Select(i => i.Name));
            Assert.Equal("team.png", (await controller.GetLocal(null, 4)).Single().FileName);
        }

        [Fact]
        public async Task VectorsSyncAndSearch()
        {
            var controller = new VectorController();
            await controller.Get();

            // Part of a name is enough to match.
            Assert.Equal("Leaf", (await controller.GetLocal("lea")).Single().Name);
            Assert.Equal(new[] { 303, 302 }, (await controller.GetLocal(null, 6)).Select(v => v.Id));
        }

        [Fact]
        public async Task ThemesSyncAndSearch()
        {
            var controller = new ThemeController();
            await controller.Get();

            Assert.Equal(new[] { 403, 401 }, (await controller.GetLocal("slate")).Select(t => t.Id));
            Assert.Equal(new[] { 403, 402 }, (await controller.GetLocal(null, 8)).Select(t => t.Id));
            // Term and category combine, so a theme must match both to be returned.
            Assert.Equal("slate-dark", (await controller.GetLocal("dark", 7)).Single().FileName);
        }

        [Fact]
        public async Task SyncOnlyFetchesTheAskedCategory()
        {
            var controller = new IconController();

            // Get with a category id fetches only that category, so the local table afterwards
            // holds just its one icon.
            var fetched = await controller.Get(4);

            Assert.Equal("Team", fetched.Single().Name);
            Assert.Equal("Team", (await controller.GetLocal()).Single().Name);
        }
    }
}
