/*
 * Checks that CommandLineDictionary turns a switch string into upper-cased keys with values,
 * merges a later dictionary over an earlier one, and writes itself back as a string the
 * constructor reads again.
 */
using System.Collections.Generic;
using Xunit;

namespace Tumbleweed.Tests
{
    public class CommandLineDictionaryTests
    {
        [Fact]
        public void Parses_upper_cased_keys_quoted_values_colons_and_bare_keys()
        {
            // Only the first colon after a key splits it from its value, so the drive colon in C:\
            // stays in the value. Quotes around a value are dropped, and the bare /rs becomes key
            // RS with an empty value.
            var clp = new CommandLineDictionary("/p:\"Comic Tumbleweed.png\" /S:C:\\Sounds\\Wind.mp3 /rs /O:-10");

            Assert.Equal(new Dictionary<string, string>
                {
                    { "P", "Comic Tumbleweed.png" },
                    { "S", "C:\\Sounds\\Wind.mp3" },
                    { "RS", "" },
                    { "O", "-10" },
                }, clp);
        }

        [Fact]
        public void Merge_lets_the_later_value_win()
        {
            // As Init does: the saved Config.txt first, the command line merged over it.
            var running_config = new CommandLineDictionary("/P:Saved.png /S:Saved.mp3");
            running_config.Merge(new CommandLineDictionary("/p:Given.png /R"));

            Assert.Equal("Given.png", running_config["P"]);
            Assert.Equal("Saved.mp3", running_config["S"]);
            Assert.Equal("", running_config["R"]);
        }

        [Fact]
        public void ToString_is_read_back_by_the_constructor_and_takes_given_separators()
        {
            var clp = new CommandLineDictionary("/P:a.png /RS /O:5");

            Assert.Equal("/P:a.png /RS /O:5", clp.ToString());
            Assert.Equal(clp, new CommandLineDictionary(clp.ToString()));
            Assert.Equal("-P=a.png -RS -O=5", clp.ToString("-", "="));
        }
    }
}
