/*
 * Holds the static base URLs for the remote service. It also provides a JSON check that first
 * tests the shape of the trimmed text and parses it only when that test passes.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BelbeVo.Models
{
    public static class Base
    {
        #region Env
        public static string SolsatecMobileApiUrl = "https://results-portal.example/verificationMobileService/";
        #endregion

        /// <summary>
        /// Ends with '?', so callers append query parameters directly.
        /// </summary>
        public static string imagePath = "https://results-portal.example/verification/mobileservice/v1/MobileService.aspx?";
       
        /// <summary>
        /// Null input throws at Trim, before any check runs.
        /// </summary>
        public static bool IsValidJson(string strInput)
        {
            strInput = strInput.Trim();
            // " {\"a\":1} " trims and passes this shape test. "abc" returns false without parsing,
            // and "{oops}" passes the test but then fails the parse.
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    // The parsed token is discarded, because only whether parsing succeeds
                    // matters.
                    var obj = JToken.Parse(strInput);
                    return true;
                }
                catch (Newtonsoft.Json.JsonReaderException jex)
                {
                    //Exception in parsing json
                    Console.WriteLine(jex.Message);
                    return false;
                }
                catch (Exception ex) //some other exception
                {
                    Console.WriteLine(ex.ToString());
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
