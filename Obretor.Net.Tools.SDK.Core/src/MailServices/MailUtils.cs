/*
 * Checks that a string has the rough shape of an email address, without any lookup. After
 * trimming, it rejects spaces and the listed punctuation and needs exactly one @. The part before
 * it must not be empty or start or end with a dot. The domain must contain a dot and not start or
 * end with one.
 */
using System;

namespace Obretor.Net.Tools.SDK.Core.MailServices
{
    public static class MailUtils
    {
        public static bool ValidateEmailAddress(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            value = value.Trim();

            if (value.IndexOfAny(new char[] { ' ', '/', '\\', '[', ']', ':', ';', '|', '=', ',', '+', '*', '?', '<', '>', '\"', '\"' }) >= 0)
            {
                return false;
            }

            string[] split = value.Split('@');

            if (split.Length != 2)
            {
                return false;
            }
            else
            {
                if (split[0].Length == 0 || split[0].StartsWith(".") || split[0].EndsWith("."))
                {
                    return false;
                }

                if (split[1].Length == 0 || split[1].StartsWith(".") || split[1].EndsWith(".") || !split[1].Contains("."))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
