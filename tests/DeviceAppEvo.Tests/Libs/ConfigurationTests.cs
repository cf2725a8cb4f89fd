/*
 * Checks the config dictionary built on a key-value parser over inline XML. It covers lookup by
 * key, falling back to the root's default attribute, and converting key text to int or enum. It
 * also covers the errors for duplicate or unknown keys. The parser is shown to give the same
 * entries when Parse runs twice.
 */
using System;
using System.Collections.Generic;
using Dorrivan.Libs.App.Configuration;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class ConfigurationTests
    {
        public enum Shape { Round, Square }

        /// <summary>
        /// Builds the whole parser and XML provider chain anew for each call, so tests share no
        /// state.
        /// </summary>
        private static ConfigDictionary<T> Dictionary<T>(string xml) =>
            new ConfigDictionary<T>(new KeyValueParser(new XmlDocumentProvider(xml)));

        [Fact]
        public void Values_are_found_by_key_and_unknown_keys_give_the_default()
        {
            var images = Dictionary<string>(
                "<Root default='generic.png'><KeyValuePair key='MC1' value='mc1.png'/><KeyValuePair key='MC2'/></Root>");

            Assert.Equal("mc1.png", images["MC1"]);
            Assert.Equal("generic.png", images["XX"]);
            // The MC2 entry has no value attribute and is expected to be left out, so only MC1
            // counts.
            Assert.Single(images);
        }

        [Fact]
        public void Keys_are_converted_to_the_key_type()
        {
            // Key "01" converts to 1, so looking up 2 finds only the second entry.
            Assert.Equal("b", Dictionary<int>("<Root><KeyValuePair key='01' value='a'/><KeyValuePair key='2' value='b'/></Root>")[2]);
            Assert.Equal("s", Dictionary<Shape>("<Root><KeyValuePair key='Square' value='s'/></Root>")[Shape.Square]);
        }

        /// <summary>
        /// Keys "1" and "01" both convert to 1, which is a duplicate. The second case has no
        /// default, so looking up 2 throws.
        /// </summary>
        [Theory]
        [InlineData("<Root><KeyValuePair key='1' value='a'/><KeyValuePair key='01' value='b'/></Root>", typeof(ArgumentException))]
        [InlineData("<Root><KeyValuePair key='1' value='a'/></Root>", typeof(KeyNotFoundException))]
        public void Duplicate_keys_and_unknown_keys_without_default_throw(string xml, Type exception)
        {
            Assert.Throws(exception, () => Dictionary<int>(xml)[2]);
        }

        [Fact]
        public void Parsing_twice_gives_the_entries_once()
        {
            var parser = new KeyValueParser(new XmlDocumentProvider("<Root><KeyValuePair key='a' value='1'/></Root>"));

            parser.Parse();

            // The second Parse call is expected to yield the single entry again rather than adding
            // it twice.
            Assert.Single(parser.Parse());
            Assert.False(parser.HasDefault);
            // Without a default attribute, reading Default throws instead of giving null.
            Assert.Throws<InvalidOperationException>(() => parser.Default);
        }
    }
}
