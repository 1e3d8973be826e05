/*
 * Turns raw ICC profile bytes into a profile through the given service. It returns null when the
 * service declines or throws, so the caller uses the colour space's alternate instead. Either
 * failure is logged only when a log is supplied.
 */
using System;
using UglyToad.PdfPig.Graphics.Colors.Icc;
using UglyToad.PdfPig.Logging;

namespace UglyToad.PdfPig.Util
{
    internal static class IccProfileParser
    {
        public static IIccProfile Parse(ReadOnlyMemory<byte> profileBytes, IIccProfileService service, ILog log)
        {
            try
            {
                if (service.TryGetProfile(profileBytes, out var profile))
                {
                    return profile;
                }

                log?.Warn("An ICC profile could not be parsed by the configured IIccProfileService; the colour space will use its alternate.");
            }
            catch (Exception ex)
            {
                log?.Error("The configured IIccProfileService threw while parsing an ICC profile; the colour space will use its alternate.", ex);
            }

            return null;
        }
    }
}
