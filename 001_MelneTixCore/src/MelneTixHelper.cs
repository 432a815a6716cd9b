/*
 * Groups unrelated static helpers used across the app. None of them keeps state: the ones that
 * need services resolve them through Resolver.CurrentResolver on every call, such as the file
 * helper, the key data service holding the current user, and the property reader. EncodeEmoji and
 * DecodeEmoji form a pair. The first turns symbols in its listed code point ranges into
 * space-padded 0x hex tokens, and the second turns those tokens back, so their range lists must
 * stay identical. Several helpers catch every exception and return an empty string, null or a
 * partly filled object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MvvmCross.Localization;
using Newtonsoft.Json;
using Calnetro.Core;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using Calnetro.Core.Configuration;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Files;

namespace MelneTix.Core
{
    public static class MelneTixHelper
    {

        /// <summary>
        /// A new binder is built on each access from the constants' namespace and resource file
        /// name; GetErrorMessage reads its fallback text through it.
        /// </summary>
        public static IMvxLanguageBinder TextSource
        {
            get
            {
                return new MvxLanguageBinder(Constants.Instance.GeneralNamespace, Constants.Instance.ResourceFileName);
            }
        }


        /// <summary>
        /// Keeps the URL's extension only when it is at most four characters counting the dot. For
        /// example, id "42" with "a/b.jpg" gives "42.jpg", but "a/b.jpeg" (five characters) gives
        /// just "42". The same happens with "a.com/file", whose last dot yields ".com/file". A URL
        /// with no dot makes LastIndexOf return -1, and Substring(-1) throws.
        /// </summary>
        public static string GetPathForFile(string id, string url)
        {
            var extention = url.Substring(url.LastIndexOf('.'));
            string pictureName;
            if (!string.IsNullOrEmpty(extention) && extention.Length <= 4)
            {
                pictureName = id + extention;
            }
            else
            {
                pictureName = id;
            }
            // The final path is whatever IFileHelper.FullPath builds from the chosen name.
            var fileHelper = Resolver.CurrentResolver.Resolve<IFileHelper>();
            return fileHelper.FullPath(pictureName);
        }

        /// <summary>
        /// Returns the text from the last dot on, dot included, so "x/y.png" gives ".png". That
        /// form is what IsPdf and IsImage compare against. A URL without a dot throws.
        /// </summary>
        public static string GetExtension(string url)
        {
            return url.Substring(url.LastIndexOf('.'));
        }

        /// <summary>
        /// With no '/' the index is -1, so -1 + 1 = 0 and the whole string is returned.
        /// </summary>
        public static string GetFileName(string url)
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }
        /// <summary>
        /// Walks the string one code point at a time. Letters, digits and whitespace are copied as
        /// they are. Any other code point inside the listed ranges becomes a " 0x" hex token
        /// followed by a space. For example, "hi😀" gives "hi 0x1F600 ".
        /// </summary>
        public static string EncodeEmoji(string comment)
        {
            var emojiComment = comment;
            string convertedText = string.Empty;
            try
            {

                var encode = new System.Text.UnicodeEncoding();

                var key = 0;
                List<StringBuilder> returnList = new List<StringBuilder>();
                // Steps two chars over a surrogate pair, so ConvertToUtf32 below reads the pair as
                // one code point and the low half is never visited alone.
                for (int i = 0; i < emojiComment.Length; i += char.IsSurrogatePair(emojiComment, i) ? 2 : 1)
                {

                    char c = emojiComment[i];

                    // For a pair, c is the high surrogate, which is neither a letter nor
                    // whitespace, so every surrogate pair goes to the symbol branch.
                    if (Char.IsLetterOrDigit(c) || char.IsWhiteSpace(c))
                    {
                        returnList.Add(new StringBuilder(c.ToString()));
                    }
                    else
                    {
                        key = char.ConvertToUtf32(emojiComment, i);

                        var emojiText = System.Text.Encoding.Unicode.GetBytes(emojiComment);
                        var emojiChar = System.Text.Encoding.Unicode.GetChars(emojiText);
                        // Uppercase hex without leading zeros, for example U+2764 gives "2764".
                        // Parsing it back gives the same number for the range test.
                        var hexCode = key.ToString("X");
                        var unicodeValue = Int32.Parse(hexCode, System.Globalization.NumberStyles.HexNumber);

                        // hexCode is already a hex string, so the token is a space, "0x" and those
                        // digits, for example " 0x2764".
                        var emoji = new StringBuilder().AppendFormat(" 0x{0:X}", hexCode);


                        // A code point outside these ranges is never tokenized. For example, ©
                        // (0xA9) is below every range and stays "© ".
                        if (((unicodeValue >= 0x1F100 && unicodeValue <= 0x1F1FF) || (unicodeValue >= 0x1F600 && unicodeValue <= 0x1F64F) || (unicodeValue >= 0x2700 && unicodeValue <= 0x27BF) || (unicodeValue >= 0x1F680 && unicodeValue <= 0x1F6FF) || (unicodeValue >= 0x2460 && unicodeValue <= 0x24FF) || (unicodeValue >= 0x1F300 && unicodeValue <= 0x1F5FF) || (unicodeValue >= 0x2190 && unicodeValue <= 0x21FF) || (unicodeValue >= 0x1F200 && unicodeValue <= 0x1F2FF) || (unicodeValue >= 0x2600 && unicodeValue <= 0x26FF) || (unicodeValue >= 0x2000 && unicodeValue <= 0x206F) || (unicodeValue >= 0x2B00 && unicodeValue <= 0x2BFF) || (unicodeValue >= 0x3000 && unicodeValue <= 0x303F) || (unicodeValue >= 0x25A0 && unicodeValue <= 0x25FF) || (unicodeValue >= 0x2300 && unicodeValue <= 0x23FF) || (unicodeValue >= 0x1F0A0 && unicodeValue <= 0x1F0FF) || (unicodeValue >= 0x1F000 && unicodeValue <= 0x1F02F) || (unicodeValue >= 0x20A0 && unicodeValue <= 0x20CF) || (unicodeValue >= 0x1780 && unicodeValue <= 0x17FF) || (unicodeValue >= 0x2100 && unicodeValue <= 0x214F) || (unicodeValue >= 0x2200 && unicodeValue <= 0x22FF)))
                        {
                            var valueExists = returnList.LastOrDefault();
                            if (valueExists != null)
                            {
                                if (valueExists == new StringBuilder(" "))
                                {

                                    returnList.RemoveAt(returnList.Count - 1);
                                }
                            }
                            // The trailing space keeps the token apart from whatever follows:
                            // "😀ok" becomes " 0x1F600 ok".
                            returnList.Add(emoji);
                            returnList.Add(new StringBuilder(" "));
                        }
                        else
                        {
                            // Other symbols are kept whole (both halves of a surrogate pair) but also
                            // followed by a space.
                            returnList.Add(new StringBuilder(char.ConvertFromUtf32(key)));
                            returnList.Add(new StringBuilder(" "));
                        }
                    }



                }
                // Joining calls ToString on each StringBuilder.
                convertedText = string.Join("", returnList);


            }
            catch (Exception ex)
            {
            }
            // Stays empty when anything in the try throws, including a null comment.
            return convertedText;
        }

        /// <summary>
        /// Reverses EncodeEmoji: splits on spaces and turns the encoder's 0x tokens in the listed
        /// ranges back into characters. Any exception yields an empty string.
        /// </summary>
        public static string DecodeEmoji(string txt)
        {
            string decodedEmoji = string.Empty;
            try
            {
                string convert_text = txt;
                // Every extra space yields an empty token. For example, "hi 0x1F600 " splits into
                // "hi", "0x1F600" and "". That decodes as "hi" plus a space, then the emoji
                // replacing that space, then a trailing space that is dropped at the end, giving
                // "hi😀".
                string[] array_text = convert_text.Split(' ');
                List<string> returnList = new List<string>();
                foreach (var value in array_text)
                {

                    if (value != "")
                    {
                        // Only the encoder's 0x tokens, so a plain number or a word such as "face"
                        // stays a word.
                        if (value.StartsWith("0x", StringComparison.Ordinal) && OnlyHexInString(value))
                        {
                            // Convert.ToInt32 with base 16 accepts the 0x prefix. A token too
                            // large for an int throws OverflowException, and the catch then makes
                            // the whole result empty.
                            int hex_value = Convert.ToInt32(value, 16);

                            // A token in range replaces itself with the character and drops the
                            // space before it, undoing the space the encoder put in front of the
                            // token.
                            if ((hex_value >= 0x1F100 && hex_value <= 0x1F1FF) || (hex_value >= 0x1F600 && hex_value <= 0x1F64F) || (hex_value >= 0x2700 && hex_value <= 0x27BF) || (hex_value >= 0x1F680 && hex_value <= 0x1F6FF) || (hex_value >= 0x2460 && hex_value <= 0x24FF) || (hex_value >= 0x1F300 && hex_value <= 0x1F5FF) || (hex_value >= 0x2190 && hex_value <= 0x21FF) || (hex_value >= 0x1F200 && hex_value <= 0x1F2FF) || (hex_value >= 0x2600 && hex_value <= 0x26FF) || (hex_value >= 0x2000 && hex_value <= 0x206F) || (hex_value >= 0x2B00 && hex_value <= 0x2BFF) || (hex_value >= 0x3000 && hex_value <= 0x303F) || (hex_value >= 0x25A0 && hex_value <= 0x25FF) || (hex_value >= 0x2300 && hex_value <= 0x23FF) || (hex_value >= 0x1F0A0 && hex_value <= 0x1F0FF) || (hex_value >= 0x1F000 && hex_value <= 0x1F02F) || (hex_value >= 0x20A0 && hex_value <= 0x20CF) || (hex_value >= 0x1780 && hex_value <= 0x17FF) || (hex_value >= 0x2100 && hex_value <= 0x214F) || (hex_value >= 0x2200 && hex_value <= 0x22FF))
                            {
                                string Emojis = Char.ConvertFromUtf32(hex_value);
                                var valueExists = returnList.LastOrDefault();
                                if (valueExists != null)
                                {
                                    if (valueExists == " ")
                                    {
                                        returnList.RemoveAt(returnList.Count - 1);
                                    }
                                }
                                returnList.Add(Emojis);

                            }
                            else
                            {
                                // An out-of-range 0x token stays as text, but the space before it
                                // is still dropped.
                                var valueExists = returnList.LastOrDefault();
                                if (valueExists != null)
                                {
                                    if (valueExists == " ")
                                    {
                                        returnList.RemoveAt(returnList.Count - 1);
                                    }
                                }
                                returnList.Add(value);
                            }
                        }
                        else
                        {
                            // Plain words get their separating space back, unless they end in a
                            // symbol, whose following space the encoder added.
                            returnList.Add(value);
                            if (Char.IsLetterOrDigit(value[value.Length - 1]) || char.IsWhiteSpace(value[value.Length - 1]))
                            {
                                returnList.Add(" ");
                            }
                        }
                    }
                    else
                    {
                        // An empty token comes from a doubled or trailing space and puts one space
                        // back.
                        returnList.Add(" ");
                    }
                }
                // The last token has no separator after it.
                if (returnList.LastOrDefault() == " ")
                {
                    returnList.RemoveAt(returnList.Count - 1);
                }
                decodedEmoji = string.Join("", returnList);

            }
            catch (Exception ex) { }

            // Empty whenever anything in the try throws, including a null txt.
            return decodedEmoji;
        }

        /// <summary>
        /// async void: the caller cannot await completion. Failures are passed to ExceptionHandler
        /// instead of being thrown, and a null URL does nothing.
        /// </summary>
        public static async void RemoveImageFromCache(string pictureUrl)
        {
            try
            {
                if (pictureUrl != null)
                {
                    await FFImageLoading.ImageService.Instance.InvalidateCacheEntryAsync(pictureUrl, FFImageLoading.Cache.CacheType.All, true);
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public static bool OnlyHexInString(string test)
        {
            // The whole string must be an optional 0x or 0X prefix followed by at least one hex
            // digit. "0x1F600" and "beef" match, while "0x" alone and "0x12g" do not.
            return Regex.IsMatch(test, @"\A\b(0[xX])?[0-9a-fA-F]+\b\Z");
        }

        public static string ExtractYoutubeId(string url)
        {
            var videoID = "";
            var uri = new Uri(url);

            //Get URL parameters
            var parameters = ParseQueryString(uri);
            if (parameters != null && parameters.ContainsKey("v")) { 
            //Check if URL contains YouTube Video ID
                videoID = parameters["v"];
            }

            return videoID;
        }

        /// <summary>
        /// We use URI to extract url parameters.
        /// </summary>
        public static Dictionary<string, string> ParseQueryString(System.Uri uri)
        {
            try
            {
                // Remove anything other than query string from uri.
                var query = uri.Query.Substring(uri.Query.IndexOf('?') + 1);

                // Only pieces with exactly one '=' are kept, so "flag" and "a=b=c" are dropped. An
                // empty query yields an empty dictionary. A repeated key makes ToDictionary throw,
                // and the catch then returns null.
                var queryDictionary = query.Split('&').Select(o => o.Split('=')).Where(items => items.Count() == 2)
                                .ToDictionary(pair => System.Uri.UnescapeDataString(pair[0]),
                                              pair => Uri.UnescapeDataString(pair[1]));

                return queryDictionary;
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        /// <summary>
        /// Fields are filled in order. If a step throws, the fields set before it are kept, the
        /// rest keep their defaults, and the error goes to ExceptionHandler. OsTypeEnum is set only
        /// on iOS. The username comes from the stored current user's email, and ApiUrl comes from
        /// the "BaseUrl" property.
        /// </summary>
        public static AlneliaDeviceInfoDto GetDeviceInfo()
        {
            var deviceDto = new AlneliaDeviceInfoDto();
            try
            {
                deviceDto.OSType = Xamarin.Essentials.DeviceInfo.Platform.ToString();
                deviceDto.DeviceModel = Xamarin.Essentials.DeviceInfo.Model;
                deviceDto.OSVersion = Xamarin.Essentials.DeviceInfo.VersionString;
                deviceDto.AppVersion = Plugin.VersionTracking.CrossVersionTracking.Current.CurrentVersion;
                deviceDto.DeviceType = Xamarin.Essentials.DeviceInfo.Idiom.ToString();
                deviceDto.Manufacturer = Xamarin.Essentials.DeviceInfo.Manufacturer;
                if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
                {
                    deviceDto.OsTypeEnum = Calnetro.Core.CommonBusiness.Contract.Dto.OsType.iOS;
                }
                var keydataService = Resolver.CurrentResolver.Resolve<CommonBusiness.IKeyDataService>();
                var userDto = keydataService.Find<Security.Contract.Dto.UserDto>("CurrentUser");
                if (userDto != null)
                {
                    deviceDto.Username = userDto.Email;
                }
                var propertyReader = Resolver.CurrentResolver.Resolve<IPropertyReader>();
                deviceDto.ApiUrl = propertyReader.GetProperty("BaseUrl");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return deviceDto;
        }

        public static int GenerateRandomInt(int length = 5)
        {
            var chars = "0123456789";
            var random = new Random();

            var result = string.Empty;
            for (var i = 0; i <= length; i++)
            {
                var randomId = random.Next(0, chars.Length);
                result += randomId.ToString();
            }
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// Deep copy by a Json.NET round trip: only what the serializer writes survives, and a null
        /// source gives null.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            var json = JsonConvert.SerializeObject(source);

            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Measured against local now. A future time or one 31 or more days old gives null. For
        /// example, 90 seconds gives "1 minute ago" and 10800 seconds gives "3 hours ago". Days are
        /// truncated, so 1.9 days gives "yesterday", while 10 days gives Ceiling(10/7) = 2, "2
        /// weeks ago".
        /// </summary>
        public static string GetTimeAgo(DateTime d)
        {
            var s = DateTime.Now.Subtract(d);
            int dayDiff = (int)s.TotalDays;
            int secDiff = (int)s.TotalSeconds;
            if (dayDiff < 0 || dayDiff >= 31)
            {
                return null;
            }
            if (dayDiff == 0)
            {
                if (secDiff < 60)
                {
                    return "just now";
                }
                if (secDiff < 120)
                {
                    return "1 minute ago";
                }
                if (secDiff < 3600)
                {
                    return string.Format("{0} minutes ago", Math.Floor((double)secDiff / 60));
                }
                if (secDiff < 7200)
                {
                    return "1 hour ago";
                }
                if (secDiff < 86400)
                {
                    return string.Format("{0} hours ago", Math.Floor((double)secDiff / 3600));
                }
            }
            if (dayDiff == 1)
            {
                return "yesterday";
            }
            if (dayDiff < 7)
            {
                return string.Format("{0} days ago", dayDiff);
            }
            if (dayDiff < 31)
            {
                return string.Format("{0} weeks ago", Math.Ceiling((double)dayDiff / 7));
            }

            return null;
        }

        public static bool IsValidEmail(string email)
        {
            const string expresion = @"^[a-z][a-z0-9+-]*([_][a-z0-9+-]+)*([.][a-z0-9+-]+([_][a-z0-9+-]+)*)?@[a-z][a-z0-9-]*\.([a-z][a-z0-9-]*(\.[a-z][a-z0-9-]*)?)$";
            var result = Regex.Match(email.Trim(), expresion, RegexOptions.IgnoreCase);
            if (result.Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Expects "lat;long" with exactly one ';', for example "48.2;16.37" gives 48.2. Anything
        /// else, or an unparsable part, gives null. TryParse uses the current culture, so the
        /// decimal separator follows the device setting, and a null input throws.
        /// </summary>
        public static double? GetLatitudeValue(string valueLatLong)
        {
            string[] values = valueLatLong.Split(';');
            if (values.Length != 2)
            {
                return null;
            }

            double output;
            bool success = double.TryParse(values[0], out output);
            if (success)
            {
                return output;
            }

            return null;
        }

        /// <summary>
        /// Same rules as GetLatitudeValue, reading the part after the ';': "48.2;16.37" gives
        /// 16.37.
        /// </summary>
        public static double? GetLongitudeValue(string valueLatLong)
        {
            string[] values = valueLatLong.Split(';');
            if (values.Length != 2)
            {
                return null;
            }

            double output;
            bool success = double.TryParse(values[1], out output);
            if (success)
            {
                return output;
            }

            return null;
        }

        /// <summary>
        /// Messages are joined with no separator. A null or empty list falls back to the localized
        /// "msgConnectionError" text.
        /// </summary>
        public static string GetErrorMessage(this List<string> errorMessages)
        {
            var errorMessageValue = "";
            if (errorMessages != null && errorMessages.Count > 0)
            {
                errorMessageValue = string.Join("", errorMessages);
            }
            else
            {
                errorMessageValue = TextSource.GetText("msgConnectionError");
            }
            return errorMessageValue;
        }

        /// <summary>
        /// Converts to local time first, so a value already of Local kind is unchanged. Month and
        /// day names follow the current culture.
        /// </summary>
        public static string ToLocalDateTimeString(this DateTime dt)
        {
            return dt.ToLocalTime().ToString("dd MMM yyyy (ddd)");
        }

        public static bool IsPdf(this string extention)
        {
            if (extention == ".pdf")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact lowercase match against the dotted form GetExtension returns, so ".JPG" gives
        /// false.
        /// </summary>
        public static bool IsImage(this string extention)
        {
            if (extention == ".jpg" || extention == ".png" || extention == ".jpeg")
            {
                return true;
            }
            return false;
        }

    }

}
