/*
 * Writes a formatted seal check into a stream supplied at construction. The constructor checks
 * that the stream is present and writable and that the formatter is present.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Export.Contracts;

namespace Dorrivan.DeviceAppEvo.Export
{
    class StreamSealCheckWriter : ISealCheckWriter
    {
        private readonly ISealCheckFormatter _sealCheckFormatter;
        private readonly Stream _streamToWriteTo;

        public StreamSealCheckWriter(Stream streamToWriteTo, ISealCheckFormatter sealCheckFormatter)
        {
            // The stream is checked first, so a null stream is reported even when the formatter is
            // null as well.
            CheckStream(streamToWriteTo);
            CheckFormatter(sealCheckFormatter);

            _sealCheckFormatter = sealCheckFormatter;
            _streamToWriteTo = streamToWriteTo;
        }

        public Task WriteSealCheckAsync(SealCheck sealCheck)
        {
            var bytes = _sealCheckFormatter.FormatSealCheck(sealCheck);

            // The whole document is written in one call at the stream's current position; the
            // stream is neither flushed nor closed, so its owner decides when to rewind or dispose
            // it.
            return _streamToWriteTo.WriteAsync(bytes, 0, bytes.Length);
        }

        private static void CheckFormatter(ISealCheckFormatter sealCheckFormatter)
        {
            if (sealCheckFormatter == null)
            {
                throw new ArgumentNullException(nameof(sealCheckFormatter));
            }
        }

        private static void CheckStream(Stream streamToCheck)
        {
            if (streamToCheck == null)
            {
                throw new ArgumentNullException(nameof(streamToCheck));
            }

            if (!streamToCheck.CanWrite)
            {
                throw new ArgumentException("Stream must not be read-only.");
            }
        }
    }
}
