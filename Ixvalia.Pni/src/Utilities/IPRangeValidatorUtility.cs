/*
 * Validates IP range input that is either typed text or the path of a .txt or .csv file.
 * ValidateIpRange chooses between these two routes and collects the accepted pieces into one
 * comma-separated IpRange. It sets flags for whether the file exists, whether it has lines and
 * whether any range matched. ParseIpRange does the checking: it splits on commas or semicolons and
 * keeps only the pieces that match one of four IPv4 forms.
 */
using Ixvalia.Pni.Core.Interfaces.Models;
using System;
using System.Text.RegularExpressions;

namespace Ixvalia.Pni.Utilities
{
    public static class IPRangeValidatorUtility
    {
        static string[] allowedFileTypes = { ".txt", ".csv" };

        public static AppSettingIpRangeValidationData ValidateIpRange(this string rangeInput)
        {
            AppSettingIpRangeValidationData response = new AppSettingIpRangeValidationData();
            response.IpRange = string.Empty;
            if (string.IsNullOrEmpty(rangeInput)== false)
            {
                // The extension check ignores case. Any other input, including a path with another
                // extension, is treated as typed ranges.
                if (Array.Find(allowedFileTypes, ext => rangeInput.ToLower().EndsWith(ext)) != null)
                {
                    if (System.IO.File.Exists(rangeInput))
                    {
                        response.IsValidFile = true;
                        var fileNamesFileLines = System.IO.File.ReadAllLines(rangeInput);
                        if (fileNamesFileLines != null && fileNamesFileLines.Length > 0)
                        {
                            response.FileHasData = true;
                            Array.ForEach(fileNamesFileLines, input =>
                            {
                                if (string.IsNullOrEmpty(input) == false)
                                {
                                    string validInputs = ParseIpRange(input.Trim());
                                    if (string.IsNullOrEmpty(validInputs) == false)
                                    {
                                        response.IpRange += validInputs;
                                        response.HasAnyValidRange = true;
                                    }
                                }
                            });
                            if (string.IsNullOrEmpty(response.IpRange) == false)
                            {
                                response.IpRange = response.IpRange.Trim(',');
                                response.IsValid = true;
                            }

                        }

                    }

                }
                else
                {
                    rangeInput = rangeInput.Replace(";", ",", StringComparison.InvariantCultureIgnoreCase);
                    string validInputs = ParseIpRange(rangeInput.Trim());
                    if (string.IsNullOrEmpty(validInputs) == false)
                    {
                        response.IpRange = validInputs.Trim(',');
                        response.IsValid = true;
                    }
                }
            }
            return response;
        }

        public static string ParseIpRange(string input)
        {
            string splitTerm = @"[,;]";
            string ipV4Range = @"(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)";
            // Prefix lengths 1 to 31 pass, so "/24" matches while "/0" and "/32" are rejected.
            string networkMaskRange = @"([1-9]|[12][0-9]|3[01])";
            string space = @"( )*";
            string ipRangeSingle_space = space + ipV4Range + @"{1}" + space;
            string ipRangeSingle_forwardslash = space + ipV4Range + @"{1}\/" + networkMaskRange + space;
            string ipRange_hyphen_asterisk = space + ipV4Range + space + @"\-" + space + @"\*" + space;
            string ipRange_hyphen_ip = space + ipV4Range + space + @"\-" + space + ipV4Range + space;
            // Anchored alternatives: a single address, address-to-address, address with prefix, or
            // address followed by "- *". Only ASCII spaces may surround the parts, and each octet
            // must be 0 to 255.
            string validationExpression = @"^(" + ipRangeSingle_space + "|" + ipRange_hyphen_ip + "|" + ipRangeSingle_forwardslash + "|" + ipRange_hyphen_asterisk + ")$";
            Regex IpRangeValidator = new Regex(validationExpression, RegexOptions.Compiled | RegexOptions.IgnoreCase);

            string[] ipRanges = Regex.Split(input, splitTerm);

            if (ipRanges != null && ipRanges.Length > 0)
            {
                string validInputs = string.Empty;
                Array.ForEach(ipRanges, value =>
                {
                    if (string.IsNullOrEmpty(value) == false && IpRangeValidator.IsMatch(value))
                    {
                        // Each accepted piece keeps its spaces and ends with a comma. Null is
                        // returned when no piece matches.
                        validInputs += value + ",";
                    }
                });
                if (string.IsNullOrEmpty(validInputs) == false)
                {
                    return validInputs;
                }
            }
            return null;
        }
    }
}
