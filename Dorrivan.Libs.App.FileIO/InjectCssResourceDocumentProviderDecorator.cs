/*
 * Wraps another string document provider and, on each request, replaces a CSS marker comment in
 * its text with style rules built from four colour properties. The colours are read only when a
 * document is requested, so a change affects the next call and not an earlier result. Each colour
 * setter raises PropertyChanged only when the value differs, which lets UI bindings drive the
 * colours. Copying to a folder is not supported by this wrapper.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Dorrivan.Libs.App.FileIO.Contracts;
using Xamarin.Forms;

namespace Dorrivan.Libs.App.FileIO
{
    public class InjectCssResourceDocumentProviderDecorator : INotifyPropertyChanged, IStringDocumentProvider
    {
        /// <summary>
        /// Supplies the raw document text and is called once per GetStringDocument request.
        /// </summary>
        private readonly IStringDocumentProvider _decoratedDocumentProvider;
        private Color _backgroundColor;
        private Color _headerColor;
        private Color _linkColor;
        private Color _textColor;

        public InjectCssResourceDocumentProviderDecorator(IStringDocumentProvider decoratedDocumentProvider)
        {
            _decoratedDocumentProvider = decoratedDocumentProvider;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            // An equal value returns early, so no change event fires and bindings are not
            // triggered again.
            set
            {
                if (value.Equals(_backgroundColor))
                {
                    return;
                }

                _backgroundColor = value;
                OnPropertyChanged();
            }
        }

        public Color HeaderColor
        {
            get { return _headerColor; }
            set
            {
                if (value.Equals(_headerColor))
                {
                    return;
                }

                _headerColor = value;
                OnPropertyChanged();
            }
        }

        public Color LinkColor
        {
            get { return _linkColor; }
            set
            {
                if (value.Equals(_linkColor))
                {
                    return;
                }

                _linkColor = value;
                OnPropertyChanged();
            }
        }

        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                if (value == _textColor)
                {
                    return;
                }

                _textColor = value;
                OnPropertyChanged();
            }
        }


        public void CopyToFolder(string folder, bool overwrite)
        {
            // Only in-memory string output is offered, and any call throws NotSupportedException.
            throw new NotSupportedException();
        }

        public string GetStringDocument()
        {
            // String.Replace swaps every occurrence of the marker, which must match exactly,
            // including its spaces. A document without the marker comes back unchanged.
            var document = _decoratedDocumentProvider.GetStringDocument();
            var cssStyle = BuildCss();
            return document.Replace("<!-- INJECT_CSS -->", cssStyle);
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, so the setters call this without
        /// arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Scales a 0–1 channel to 0–255 by truncation and formats it as two lowercase hex digits.
        /// For example, 0.5 gives 127.5, which is cast to 127 and formatted as "7f".
        /// </summary>
        private static String ToHex(double colorChannel)
        {
            return (((byte) (colorChannel * 255)).ToString("x2"));
        }

        /// <summary>
        /// Alpha is dropped. For example, R=1, G=0.5, B=0 gives "#ff7f00".
        /// </summary>
        private static string ToHtmlColor(Color color)
        {
            return "#" + ToHex(color.R) + ToHex(color.G) + ToHex(color.B);
        }

        /// <summary>
        /// Produces three rules separated by CRLF: h1 uses HeaderColor, body uses BackgroundColor
        /// and TextColor, and a uses LinkColor.
        /// </summary>
        private string BuildCss()
        {
            return "h1 { color: " +
                   ToHtmlColor(HeaderColor) +
                   "; }\r\n" +
                   "body { background-color: " +
                   ToHtmlColor(BackgroundColor) +
                   "; color: " +
                   ToHtmlColor(TextColor) +
                   "; }\r\n" +
                   "a { color: " +
                   ToHtmlColor(LinkColor) +
                   "; }\r\n";
        }


        /// <summary>
        /// Bindable metadata for each colour, typed Color with default(Color). The values
        /// themselves live in the backing fields, not in these properties.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            propertyName: nameof(BackgroundColor),
            returnType: typeof(Color),
            declaringType: typeof(InjectCssResourceDocumentProviderDecorator),
            defaultValue: default(Color));

        public static readonly BindableProperty HeaderColorProperty = BindableProperty.Create(
            propertyName: nameof(HeaderColor),
            returnType: typeof(Color),
            declaringType: typeof(InjectCssResourceDocumentProviderDecorator),
            defaultValue: default(Color));

        public static readonly BindableProperty LinkColorProperty = BindableProperty.Create(
            propertyName: nameof(LinkColor),
            returnType: typeof(Color),
            declaringType: typeof(InjectCssResourceDocumentProviderDecorator),
            defaultValue: default(Color));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            propertyName: nameof(TextColor),
            returnType: typeof(Color),
            declaringType: typeof(InjectCssResourceDocumentProviderDecorator),
            defaultValue: default(Color));
    }
}
