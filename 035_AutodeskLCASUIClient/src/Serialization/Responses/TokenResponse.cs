/*
 * Holds an OAuth token reply: its type, its lifetime and the access token itself.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// OAuth TOken.
    /// </summary>
    [DataContract]
    public class TokenResponse
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TokenResponse()
        {
            // The fields start as empty strings rather than null, and Expires_in stays 0 until a
            // value is read.
            Token_Type = string.Empty;
            Expires_in = 0;
            Access_token = string.Empty;
        }

        /// <summary>
        /// None of these properties sets an explicit name, so the property names themselves,
        /// underscores included, are the member names a serializer matches.
        /// </summary>
        [DataMember, Required]
        public string Token_Type { get; set; }
        [DataMember, Required]
        public int Expires_in { get; set; }
        [DataMember, Required]
        public string Access_token { get; set; }
    }
}
