/*
 * Tests the shared helpers in prinoDor.Utility and prinoDor.Entities: MP3 tag and play-time
 * reading, file and folder descriptions, icon caching, file-name checks, XML settings, module path
 * mapping, disk space, and SystemInfo's playlist and banner tracking. The MP3 tests build their
 * own files byte by byte with Frame, Id3v1 and WriteMp3, so each expected value can be traced to
 * the bytes written. Every test runs in a fresh temporary folder that the constructor creates and
 * Dispose deletes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using prinoDor.Entities;
using prinoDor.Utility;
using Xunit;

namespace prinoDor.Tests
{
    /// <summary>The rules of the shared own code (prinoDor.Utility / prinoDor.Entities) that the BLL and the views rest on.</summary>
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own empty folder and
        /// cannot see another test's files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "utility_" + Guid.NewGuid().ToString("N"));

        public UtilityTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes the folders and files the tests create inside.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds one ID3v2.3 text frame: a 4-byte id, a 4-byte big-endian size, 2 zero flag bytes,
        /// then the body. For "The Artist" the body is 11 bytes, so the size bytes are 00 00 00 0B.
        /// </summary>
        static byte[] Frame(string id, string text)
        {
            // The leading 0 is the ID3 encoding byte for ISO-8859-1, which matches the Latin-1
            // code page 28591 used for the text.
            byte[] body = new byte[] { 0 }.Concat(Encoding.GetEncoding(28591).GetBytes(text)).ToArray();
            // Reversing turns BitConverter's little-endian bytes into the big-endian order ID3
            // expects, on a little-endian machine.
            byte[] size = BitConverter.GetBytes(body.Length).Reverse().ToArray();
            return Encoding.ASCII.GetBytes(id).Concat(size).Concat(new byte[2]).Concat(body).ToArray();
        }

        /// <summary>An ID3v2.3 tag with the frames, then 10 s of MPEG-1 Layer III at 128 kbit/s (16000 bytes a second), then an optional ID3v1 tag.</summary>
        string WriteMp3(string name, byte[] id3v1, params byte[][] frames)
        {
            List<byte> file = new List<byte>();
            if (frames.Length > 0)
            {
                byte[] tag = frames.SelectMany(f => f).ToArray();
                file.AddRange(Encoding.ASCII.GetBytes("ID3"));
                // Version 3.0 and zero flags, then a 4-byte syncsafe size that holds 7 bits per
                // byte. Only the low two bytes are filled, so tags must stay under 16384 bytes.
                file.AddRange(new byte[] { 3, 0, 0, 0, 0, (byte)(tag.Length >> 7), (byte)(tag.Length & 0x7F) });
                file.AddRange(tag);
            }
            // 160000 bytes at 16000 bytes a second gives the 10 seconds of play time the tests
            // expect.
            byte[] audio = new byte[160000];
            for (int i = 0; i < audio.Length; i += 417)
            {
                // FF FB 90 00 is an MPEG-1 Layer III header for 128 kbit/s at 44.1 kHz without
                // padding, which makes each frame 417 bytes long.
                audio[i] = 0xFF; audio[i + 1] = 0xFB; audio[i + 2] = 0x90; audio[i + 3] = 0x00;
            }
            file.AddRange(audio);
            if (id3v1 != null)
                file.AddRange(id3v1);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// A 128-byte ID3v1 tag: "TAG", the title left as zeros, the artist at offset 33, the album
        /// at offset 63 and the genre number in the last byte.
        /// </summary>
        static byte[] Id3v1(string artist, string album, byte genre)
        {
            byte[] tag = new byte[128];
            Encoding.ASCII.GetBytes("TAG").CopyTo(tag, 0);
            Encoding.ASCII.GetBytes(artist).CopyTo(tag, 33);
            Encoding.ASCII.GetBytes(album).CopyTo(tag, 63);
            tag[127] = genre;
            return tag;
        }

        [Fact]
        public void MusicFileInfoObject_ReadsTheTagsAndPlayTime()
        {
            string path = WriteMp3("song.mp3", Id3v1("Old Artist", "Old Album", 8),
                Frame("TPE1", "The Artist"), Frame("TALB", "The Album"), Frame("TCON", "(17)"));

            MusicFileInfoObject song = new MusicFileInfoObject(new FileInfo(path));

            Assert.Equal("song.mp3", song.Name);
            Assert.Equal("The Artist", song.Artist);
            Assert.Equal("The Album", song.Album);
            Assert.Equal("Rock", song.Genre);
            // The ID3v2 frames win over the "Old" ID3v1 values at the end of the file, and the
            // play time comes from the 10 s of audio.
            Assert.Equal("00:10", song.Track);
            Assert.True(song.CorrectFormatMp3);
            Assert.NotNull(song.SmallIcon);
            Assert.NotNull(song.MiddleIcon);

            // No ID3v2 tag: the ID3v1 tag at the end answers; TLEN beats the frame count.
            song = new MusicFileInfoObject(new FileInfo(WriteMp3("v1.mp3", Id3v1("Old Artist", "Old Album", 8))));
            Assert.Equal(new[] { "Old Artist", "Old Album", "Jazz", "00:10" }, new[] { song.Artist, song.Album, song.Genre, song.Track });
            // TLEN is in milliseconds, so 125000 is 125 s, shown as 02:05. A TCON value that is
            // not a "(n)" number passes through as written, and the missing TPE1 gives an empty
            // artist.
            song = new MusicFileInfoObject(new FileInfo(WriteMp3("len.mp3", null, Frame("TLEN", "125000"), Frame("TCON", "Ambient Dub"))));
            Assert.Equal(new[] { "", "02:05", "Ambient Dub" }, new[] { song.Artist, song.Track, song.Genre });
        }

        [Fact]
        public void MusicFileInfoObject_NeverThrows_OnWhatIsNoMp3()
        {
            File.WriteAllText(Path.Combine(dir, "notes.mp3"), "not audio");
            Directory.CreateDirectory(Path.Combine(dir, "folder.mp3"));
            // The tag header declares 0x7F 0x7F, that is 16383 bytes, but the file ends right
            // after a frame id, so reading the tag runs past the end of the data.
            File.WriteAllBytes(Path.Combine(dir, "cut.mp3"), Encoding.ASCII.GetBytes("ID3\u0003\0\0\0\0\u007f\u007fTPE1"));

            // Covers a text file, a folder named like an MP3, the cut tag, and a path that does
            // not exist. The folder holds only these entries because each test starts with an
            // empty one.
            foreach (FileSystemInfo entry in new DirectoryInfo(dir).GetFileSystemInfos().Concat(new[] { new FileInfo(Path.Combine(dir, "gone.mp3")) }))
            {
                MusicFileInfoObject song = new MusicFileInfoObject(entry);
                Assert.False(song.CorrectFormatMp3, entry.Name);
                Assert.Equal("", song.Track);
                Assert.NotNull(song.SmallIcon);
            }
        }

        [Fact]
        public void DirectorySource_IsEqualByFullName_AndDescribesFilesAndFolders()
        {
            string file = Path.Combine(dir, "a.txt");
            File.WriteAllBytes(file, new byte[2048]);
            List<DirectorySource> list = new List<DirectorySource> { new DirectorySource(new FileInfo(file)) };

            // Contains finds a separate instance built from the same path, which shows that
            // equality goes by the full name.
            Assert.Contains(new DirectorySource(new FileInfo(file)), list);
            Assert.DoesNotContain(new DirectorySource(new DirectoryInfo(dir)), list);
            // 2048 bytes is shown as "2KB", and the type text is built from the extension in upper
            // case.
            Assert.Equal(new[] { "2KB", "TXT File", ".txt", dir }, new[] { list[0].FileSize, list[0].Type, list[0].ExtensionName, list[0].DirectoryName });

            // The views also hand a FileInfo of a folder.
            DirectorySource folder = new DirectorySource(new FileInfo(dir));
            Assert.True(folder.IsDiretory);
            Assert.Equal("--", folder.FileSize);
            // For a folder the date comes from the directory's own last write time.
            Assert.Equal(Directory.GetLastWriteTime(dir), folder.DateModified);
        }

        [Fact]
        public void DirectorySource_PhotoIconsAreThumbnails()
        {
            string photo = Path.Combine(dir, "p.png");
            using (System.Drawing.Bitmap red = new System.Drawing.Bitmap(100, 50))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(red))
                    g.Clear(System.Drawing.Color.Red);
                red.Save(photo, System.Drawing.Imaging.ImageFormat.Png);
            }
            System.Drawing.Bitmap middle = (System.Drawing.Bitmap)new DirectorySource(new FileInfo(photo)).MiddleIcon;

            // 100x50 scaled into the 50 px square: centred, 25 px high.
            Assert.Equal(50, middle.Width);
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), middle.GetPixel(25, 25).ToArgb());
            // Scaled to 50x25 and centred, the image covers rows 12 to 37. Row 5 lies in the empty
            // band above it, so its alpha is 0.
            Assert.Equal(0, middle.GetPixel(25, 5).A);
        }

        [Fact]
        public void SystemIconsImageList_KeepsOneIconPerFileType()
        {
            foreach (string name in new[] { "a.avi", "b.AVI", "c.wmv" })
                File.WriteAllText(Path.Combine(dir, name), "");
            SystemIconsImageList icons = new SystemIconsImageList();

            int avi = icons.GetIconIndex(Path.Combine(dir, "a.avi"));
            // Extensions are compared without regard to case, so .avi and .AVI share one cached
            // icon.
            Assert.Equal(avi, icons.GetIconIndex(Path.Combine(dir, "b.AVI")));
            Assert.NotEqual(avi, icons.GetIconIndex(Path.Combine(dir, "c.wmv")));
            // The folder is the third distinct type asked for, so it gets index 2, and the list
            // holds exactly those three images.
            Assert.Equal(2, icons.GetIconIndex(dir));
            Assert.Equal(3, icons.MiddleIconsImageList.Images.Count);
        }

        [Fact]
        public void IsContainsSpecialChar_RefusesWhatNoFileNameMayHold()
        {
            foreach (string bad in new[] { "a:b", "a?b", "a*b", "a<b", "a>b", "a|b", "a\"b", "a\\b", "a/b", "a\tb" })
                Assert.True(SystemInfo.IsContainsSpecialChar(bad), bad);
            // Spaces, brackets, a hyphen, a dot and accented letters are all accepted.
            Assert.False(SystemInfo.IsContainsSpecialChar("My Album (2) - é.jpg"));
        }

        [Fact]
        public void XMLHelper_ReadsSettingsWhatsNewAndModuleFolders()
        {
            string config = Path.Combine(dir, "AppConfig.xml");
            File.WriteAllText(config, "<AppConfig><WhatsNew region=\"US\" country=\"us\"/><Urls><SETSESSION_URL> http://127.0.0.1:1/s </SETSESSION_URL></Urls></AppConfig>");

            // The element's text is returned with its surrounding spaces trimmed, and a missing
            // element gives "".
            Assert.Equal("http://127.0.0.1:1/s", XMLHelper.ReadDefaultLanguage(config, "SETSESSION_URL"));
            Assert.Equal("", XMLHelper.ReadDefaultLanguage(config, "GETCLIENT_URL"));
            // Constants.prinoDorRegion selects the region attribute, so the result is "US" and not
            // the country's "us". A missing attribute or a missing file gives "".
            Assert.Equal("US", XMLHelper.ReadWhatsNew(config, Constants.prinoDorRegion));
            Assert.Equal("", XMLHelper.ReadWhatsNew(config, "banner_ids"));
            Assert.Equal("", XMLHelper.ReadWhatsNew(Path.Combine(dir, "missing.xml"), Constants.prinoDorRegion));
            // No file is passed in, so the module-to-folder mapping comes from the program's own
            // configuration and is a path relative to the startup folder.
            Assert.Equal("\\..\\Photos", XMLHelper.GetFolderFullPathByModuleName("MyAlbums"));
        }

        [Fact]
        public void ModulePathToNodeName_NamesTheModuleRootNodeOrTheFolder()
        {
            // A trailing backslash on a module root still maps to the module's root node.
            Assert.Equal("radNodMyAlbums", SystemInfo.ModulePathToNodeName(Constants.strModuleAlbumFullPath + "\\", NavigationItem._MyAlbums));
            Assert.Equal("radNodMyVideo", SystemInfo.ModulePathToNodeName(Constants.strApplicationStartupPath + "\\..\\Video", NavigationItem.video));
            // A path below a module maps to the name of its last folder.
            Assert.Equal("Trip", SystemInfo.ModulePathToNodeName(Constants.strModuleAlbumFullPath + "\\Trip", NavigationItem.SUBCHILDNODE));
        }

        [Fact]
        public void CheckDiskSpace_ComparesTheProgramDrivesFreeSpace()
        {
            // The test assumes the drive has at least the reserved amount free, and no drive can
            // offer long.MaxValue bytes.
            Assert.True(USBDiskManager.CheckDiskSpace(Constants.ReservedFreeSpace));
            Assert.False(USBDiskManager.CheckDiskSpace(long.MaxValue));
        }

        [Fact]
        public void SystemInfo_FindsThePlayOrderIndex_AndCountsBannerViews()
        {
            // Init resets the shared static state before the test fills it.
            SystemInfo.Init();
            SystemInfo.infoHashlist = new Hashtable { { 0, "/m/a.mp3" }, { 1, "/m/b.mp3" } };
            Assert.Equal(1, SystemInfo.playlistFind("/m/b.mp3"));
            // A path that is not in the playlist also gives 0, the same result as the first entry.
            Assert.Equal(0, SystemInfo.playlistFind("/m/gone.mp3"));

            SystemInfo.RecodeDashBanner(NavigationItem.Ads, eventActionType.View.ToString(), "3");
            SystemInfo.RecodeDashBanner(NavigationItem.Ads, eventActionType.View.ToString(), "7");
            SystemInfo.RecodeDashBanner(NavigationItem.Ads, eventActionType.View.ToString(), "3");
            // Each item, action and banner id combination is kept as one entry whose last field
            // counts the calls, so banner 3 ends at 2. Sorting is needed because Hashtable values
            // come back in no fixed order.
            Assert.Equal(new[] { "Ads,View,3,2", "Ads,View,7,1" }, SystemInfo.htUsageTracking.Values.Cast<string>().OrderBy(v => v));
        }
    }
}
