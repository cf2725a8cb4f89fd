/*
 * Runs the app's value converters through IValueConverter with the invariant culture, and checks
 * both directions where a converter defines ConvertBack. The cases cover a bool mapped to two set
 * values, and negation where null counts as false. They also cover padding that keeps a minimum on
 * each side, and whitespace shown as a placeholder. The last cases cover choosing a value by
 * nullness, and image bytes turned into a stream source, where empty or null bytes give no image.
 */
using System.Globalization;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.Converter;
using Dorrivan.Libs.App.UserInterface.Converter;
using Xamarin.Forms;
using Xunit;

namespace DeviceAppEvo.Tests.Views
{
    public class ConverterTests
    {
        /// <summary>
        /// The target type is always object, because the tests check only the returned value.
        /// </summary>
        private static object Convert(IValueConverter converter, object value, object parameter = null) =>
            converter.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        [Theory]
        [InlineData(true, "on")]
        [InlineData(false, "off")]
        public void Bools_map_to_their_values_and_back(object value, string expected)
        {
            var converter = new BoolToAnythingConverter<string> { TrueValue = "on", FalseValue = "off" };

            Assert.Equal(expected, Convert(converter, value));
            Assert.Equal(expected == "on", converter.ConvertBack(expected, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(null, true)]
        public void Negation_works_both_ways(object value, bool expected)
        {
            var converter = new NegateBoolConverter();

            Assert.Equal(expected, Convert(converter, value));
            Assert.Equal(expected, converter.ConvertBack(value, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Base_padding_keeps_its_size_on_each_side_unless_the_inset_is_larger()
        {
            var converter = new BasePaddingConverter();

            // The parameter "8" sets a minimum of 8 on each side. From 0,20,0,34 that gives
            // 8,20,8,34, and a null inset gives 8 all round.
            Assert.Equal(new Thickness(8, 20, 8, 34), Convert(converter, new Thickness(0, 20, 0, 34), "8"));
            Assert.Equal(new Thickness(8), Convert(converter, null, "8"));
        }

        [Theory]
        [InlineData(" ", "-")]
        [InlineData("Lab 2", "Lab 2")]
        public void Missing_texts_show_a_placeholder(string value, string expected)
        {
            Assert.Equal(expected, Convert(new StringEmptyToPlaceholderConverter(), value));
        }

        [Fact]
        public void Null_and_other_values_are_told_apart()
        {
            var converter = new IsNullConverter<FontAttributes> { NullValue = FontAttributes.Bold, NonNullValue = FontAttributes.None };

            Assert.Equal(FontAttributes.Bold, Convert(converter, null));
            Assert.Equal(FontAttributes.None, Convert(converter, "Serial number"));
        }

        [Fact]
        public async Task Image_bytes_become_a_readable_source_and_no_bytes_no_image()
        {
            var converter = new ByteArrayToImageSourceConverter();
            var source = (StreamImageSource)Convert(converter, new byte[] { 1, 2, 3 });
            var stream = await source.Stream(default);

            // A length of 3 shows that the source's stream carries all three bytes given.
            Assert.Equal(3, stream.Length);
            Assert.Null(Convert(converter, new byte[0]));
            Assert.Null(Convert(converter, null));
        }
    }
}
