/*
 * Calls the service-facing controllers directly: profile read and update, server version and
 * package download, and S3 files and resources through AmazonFactory with its local cache and
 * download logging. It also covers thumbnail downloads per content type, the saved sync dates, the
 * local log file, and log lines posted to the service. Failures show up as null results with Error
 * set, or as the string Error from DownloadImage.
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
    /// <summary>Profile, version, S3 files, thumbnails, dates and logs.</summary>
    public class ServiceTests : Profile
    {
        [Fact]
        public async Task ProfileIsReadAndSaved()
        {
            var controller = new ProfileController();
            // Get takes the user id and returns the service's profile for it.
            Assert.Equal("1 Main St", (await controller.Get(11)).street);

            // Save sends the first name, last name and phone, and returns the updated profile; the
            // later Get confirms the service kept the change.
            var saved = await controller.Save(11, "Ann", "Lee-Hart", "555-0199");

            Assert.Equal("Lee-Hart", saved.name_l);
            Assert.Equal("555-0199", (await controller.Get(11)).phone);
        }

        [Fact]
        public async Task UnknownProfileGivesTheServiceMessage()
        {
            var controller = new ProfileController();

            // An unknown id gives null, with the service's message in Error.
            Assert.Null(await controller.Get(999));
            Assert.Equal("User not found", controller.Error);
        }

        [Fact]
        public async Task UpdatePackageIsDownloaded()
        {
            var controller = new VersionController();
            var version = await controller.GetServerVersion();
            Assert.Equal("1.1.0.0", version);

            var package = await controller.DownloadVersion(version);

            // The package is saved as a zip named after the version, in the Templates folder that
            // Profile set through XDG_TEMPLATES_DIR.
            Assert.Equal(Path.Combine(Folder, "Templates", "Mellefen-Powerpoint-Plugin.1.1.0.0.zip"), package);
            Assert.True(File.Exists(package));
        }

        [Fact]
        public async Task S3FilesAreDownloadedAndTheDownloadIsLogged()
        {
            var factory = new AmazonFactory();
            var folder = Path.Combine(Folder, "s3");
            Directory.CreateDirectory(folder);

            // Both calls write into the given folder and return the local path; GetResource takes
            // the S3 prefix and the file name separately.
            var categories = await factory.GetFileFromAmazon("Categories.json", null, folder);
            var icon = await factory.GetResource("mellefen/icons", "team.png", "Ann Lee", folder);

            Assert.Contains("\"Business\"", File.ReadAllText(categories));
            Assert.Equal(Path.Combine(folder, "team.png"), icon);
            Assert.True(File.Exists(icon));
            // Given a user name, GetResource posts a download line naming the file and the user to
            // the service log.
            Assert.Contains("download_file_name=team.png username=Ann Lee", VendorLog());
            Assert.Null(factory.Error);
        }

        [Fact]
        public async Task CachedResourceIsNotFetchedAgain()
        {
            var folder = Path.Combine(Folder, "s3");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "leaf.pptx"), "cached");

            // leaf.pptx already exists in the folder, so GetResource returns it as it is, without
            // downloading.
            var file = await new AmazonFactory().GetResource("mellefen/vectors", "leaf.pptx", null, folder);

            Assert.Equal("cached", File.ReadAllText(file));
        }

        [Fact]
        public async Task BrokenDownloadLeavesNoCachedFile()
        {
            var factory = new AmazonFactory();

            // The broken endpoint declares a length of 100 but sends fewer bytes, so the download
            // fails. GetResource returns null and sets Error, and it must not leave the partial
            // file behind as a cache that later calls would reuse.
            await WithBrokenS3(async () => Assert.Null(await factory.GetResource("mellefen/vectors", "leaf.pptx", null, Folder)));

            Assert.NotNull(factory.Error);
            Assert.False(File.Exists(Path.Combine(Folder, "leaf.pptx")));
        }

        [Fact]
        public async Task MissingS3KeySetsError()
        {
            var factory = new AmazonFactory();

            // A key that is not in S3 gives null with Error set, from both GetResource and
            // GetFileFromAmazon.
            Assert.Null(await factory.GetResource("mellefen/icons", "missing.png", null, Folder));
            Assert.NotNull(factory.Error);
            Assert.Null(await new AmazonFactory().GetFileFromAmazon("missing.json", null, Folder));
        }

        [Fact]
        public async Task ThumbnailIsDownloadedOnce()
        {
            var controller = new EntityController();

            var path = await controller.DownloadImage("arrow-up.png", ModelType.Icon);

            // Thumbnails go to the Image subfolder of the type's folder; the expected path joins
            // IconFolder and Image with backslashes.
            Assert.Equal(Option.IconFolder + @"Image\arrow-up.png", path);
            Assert.True(File.Exists(path));
            // Overwriting the file shows that the second call reuses it: the same path comes back
            // and the content is unchanged.
            File.WriteAllText(path, "cached");
            Assert.Equal(path, await controller.DownloadImage("arrow-up.png", ModelType.Icon));
            Assert.Equal("cached", File.ReadAllText(path));
        }

        [Fact]
        public async Task ThumbnailOutsideItsFolderOrMissingGivesError()
        {
            var controller = new EntityController();

            // A name that climbs out of the Image folder is refused with the string Error, as is a
            // missing file, and the failed download leaves no file behind.
            Assert.Equal("Error", await controller.DownloadImage(@"..\Settings.dat", ModelType.Template));
            Assert.Equal("Error", await controller.DownloadImage("missing.png", ModelType.Theme));
            Assert.False(File.Exists(Option.ThemeFolder + @"Image\missing.png"));
        }

        [Fact]
        public async Task DatesAreSavedAndRead()
        {
            var controller = new DateController();
            Assert.Null(await controller.GetDates());

            // Save records the current UTC time for the named type.
            await controller.Save("Icon");

            var saved = await controller.GetDate("Icon");
            Assert.InRange(saved.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
            var dates = await controller.GetDates();
            Assert.Equal(saved.Value, dates.IconDate);
            // GetDates returns every type at once, with unsaved ones at DateTime.MinValue, and is
            // itself null before any save; GetDate returns null for an unsaved type.
            Assert.Equal(DateTime.MinValue, dates.ThemeDate);
            Assert.Null(await controller.GetDate("Theme"));
        }

        [Fact]
        public void ErrorIsWrittenToTheLogFile()
        {
            // Log.Error must write both its own message and the exception's message to the file at
            // ApplicationSettings.LogPath.
            Log.Log.Error(new InvalidOperationException("disk full"), "Saving failed");

            var text = File.ReadAllText(ApplicationSettings.LogPath);
            Assert.Contains("Saving failed", text);
            Assert.Contains("disk full", text);
        }

        [Fact]
        public async Task LogLineReachesTheService()
        {
            // Write posts the line to the service, which records it in the log that VendorLog
            // reads.
            await new LogController().Write("ann opened the icon library");

            Assert.Contains("ann opened the icon library", VendorLog());
        }
    }
}
