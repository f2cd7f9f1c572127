/*
 * Checks Tools against real files in a fresh temporary folder with a subfolder, which the
 * constructor creates and Dispose deletes with everything in it. The tests cover sending log lines
 * to a settable callback, matching a name in a list, stepping through files by a ref index, and
 * finding files by extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tumbleweed.Tests
{
    public class ToolsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ToolsTests()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "sub"));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        private string[] MakeFiles(params string[] names)
        {
            var paths = names.Select(n => Path.Combine(Folder, n)).ToArray();
            foreach (var p in paths)
                File.WriteAllText(p, "x");
            return paths;
        }

        [Fact]
        public void Log_hands_each_formatted_line_to_the_open_debug_window()
        {
            var lines = new List<string>();
            // LogLine is static, so the finally block resets it to keep later tests from writing
            // into this list.
            Tools.LogLine = lines.Add;
            try
            {
                Tools.Log("Image set to: \"{0}\".", "a.png");
                // With no arguments the text comes through as it is, and the braces are not read
                // as format items.
                Tools.Log("{kept as it is}");
            }
            finally
            {
                Tools.LogLine = null;
            }

            Assert.Equal(new[] { "Image set to: \"a.png\".", "{kept as it is}" }, lines);
        }

        [Fact]
        public void GetItemIndex_prefers_exact_then_path_end_then_part_of_a_name()
        {
            var items = new[] { @"c:\x\comic.png", @"c:\x\tumbleweed.png", "tumbleweed.png" };

            // An exact match that ignores case wins, giving 2 over the path at 1. Without that
            // entry, the path ending in the name gives 1. A part of a name gives 0, and no match
            // gives null.
            Assert.Equal(2, Tools.GetItemIndex("Tumbleweed.png", items));
            Assert.Equal(1, Tools.GetItemIndex("tumbleweed.png", items.Take(2).ToArray()));
            Assert.Equal(0, Tools.GetItemIndex("COMIC", items));
            Assert.Null(Tools.GetItemIndex("sunset", items));
            // The index points into the given list, past blank and repeated entries.
            Assert.Equal(3, Tools.GetItemIndex("b.png", new[] { "", @"c:\x\a.png", @"c:\x\A.png", @"c:\x\b.png" }));
        }

        [Fact]
        public void GetFilePath_moves_on_and_wraps_with_increment_on_success()
        {
            var files = MakeFiles("a.png", "b.png");
            int index = 1;

            // Starting at 1 of 2 files, a success returns file 1 and wraps the index round to 0.
            Assert.Equal(files[1], Tools.GetFilePath(ref index, files, increment_on_success: true));
            Assert.Equal(0, index);
            Assert.Equal(files[0], Tools.GetFilePath(ref index, files, increment_on_success: true));
            Assert.Equal(1, index);
        }

        [Fact]
        public void GetFilePath_stays_without_increment_on_success()
        {
            var files = MakeFiles("a.png", "b.png");
            int index = 0;

            Assert.Equal(files[0], Tools.GetFilePath(ref index, files, increment_on_success: false));
            Assert.Equal(0, index);
        }

        [Fact]
        public void GetFilePath_picks_one_of_the_files_for_an_index_out_of_range()
        {
            var files = MakeFiles("a.png", "b.png", "c.png");
            int index = -1;

            var picked = Tools.GetFilePath(ref index, files, increment_on_success: false);

            // An index of -1 is replaced by some valid index, and the returned path is the file at
            // that index.
            Assert.InRange(index, 0, 2);
            Assert.Equal(files[index], picked);
        }

        [Fact]
        public void GetFilePath_gives_an_empty_string_for_a_missing_file()
        {
            var files = new[] { Path.Combine(Folder, "gone.png") };
            int index = 0;

            // A missing file gives an empty string and leaves the index as it was, even with
            // increment_on_success.
            Assert.Equal(string.Empty, Tools.GetFilePath(ref index, files, increment_on_success: true));
            Assert.Equal(0, index);
        }

        [Fact]
        public void GetFilesInSubFolder_keeps_only_the_given_extensions()
        {
            var kept = MakeFiles("a.PNG", Path.Combine("sub", "b.gif"));
            MakeFiles("c.txt", "d.jpg");

            // " png" and ".GIF" still match a.PNG and sub\b.gif, so case, a leading space and a
            // leading dot do not matter, and subfolders are searched.
            var found = Tools.GetFilesInSubFolder(Folder, " png", ".GIF");

            Assert.Equal(kept.OrderBy(f => f), found.OrderBy(f => f));
        }
    }
}
