/*
 * Holds error codes and their texts as string constants. The two classes are paired only by member
 * name, e.g. ErrorCodes.E99007 with ErrorMessages.E99007. The sets differ: E00001 has a code but
 * no text, and E99028 to E99032 have texts but no codes. Some texts take a value through
 * String.Format, and two of them describe successful events rather than errors.
 */
namespace Dorvafen.ScriptExchange.Common
{
    /// <summary>
    /// Codes of the errors that the adapter reports
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// E00001 has no matching entry in ErrorMessages.
        /// </summary>
        public const string E00001 = "E00001";
        public const string E99001 = "E99001";
        public const string E99002 = "E99002";
        public const string E99003 = "E99003";
        public const string E99004 = "E99004";
        public const string E99005 = "E99005";
        public const string E99006 = "E99006";
        public const string E99007 = "E99007";
        public const string E99011 = "E99011";
        public const string E99012 = "E99012";
        public const string E99013 = "E99013";
        public const string E99014 = "E99014";
        public const string E99015 = "E99015";
        public const string E99016 = "E99016";
        public const string E99017 = "E99017";
        public const string E99018 = "E99018";
        public const string E99022 = "E99022";
        public const string E99025 = "E99025";
        public const string E99027 = "E99027";
    }

    /// <summary>
    /// Texts of the errors and events that the adapter reports
    /// </summary>
    public static class ErrorMessages
    {
        /// <summary>
        /// Each text below sits under the same name as its code in ErrorCodes, so renaming one side
        /// breaks the pairing by name.
        /// </summary>
        public const string E99001 = "The Dorvafen adapter could not be initialised.";
        public const string E99002 = "The message could not be assembled.";
        public const string E99003 = "The request message failed validation.";
        public const string E99004 = "The message could not be encrypted.";
        public const string E99005 = "The adapter message could not be created.";
        public const string E99006 = "The Dorvafen gateway returned a fault for the message.";
        public const string E99007 = "The message could not be decrypted.";
        public const string E99011 = "The SCID does not match the health identity code of the service provider.";
        public const string E99012 = "The SCID does not match the entity id of the service provider.";
        public const string E99013 = "The SCID does not have the required length.";
        public const string E99014 = "The check character of the SCID is not valid.";
        public const string E99015 = "The message holds no SCID.";
        /// <summary>
        /// E99016 and E99022 both report an unreachable gateway. They differ in whether the message
        /// was kept for later forwarding.
        /// </summary>
        public const string E99016 = "The Dorvafen gateway could not be reached. The message has been stored and will be forwarded.";
        public const string E99017 = "The Dorvafen gateway could not process the message.";
        public const string E99018 = "The SCID could not be generated.";
        public const string E99022 = "The Dorvafen gateway could not be reached. Messages of this type are not stored and forwarded.";
        public const string E99025 = "The store and forward folders cannot be read and written.";
        /// <summary>
        /// Contains a {0} placeholder for the sender id, to be filled through String.Format before
        /// use. Used as it stands, the braces appear literally.
        /// </summary>
        public const string E99027 = "The sender {0} is not a configured service provider.";
        /// <summary>
        /// {0} takes the thumbprint that was searched for. No ErrorCodes constant exists for this
        /// text or the four after it.
        /// </summary>
        public const string E99028 = "The certificate with the thumbprint {0} could not be found.";
        /// <summary>
        /// E99029 and E99031 describe successful outcomes, a ping answered and an audit completed,
        /// rather than errors.
        /// </summary>
        public const string E99029 = "The Dorvafen gateway answered the ping.";
        public const string E99030 = "The Dorvafen gateway did not answer the ping.";
        public const string E99031 = "The adapter version audit has completed.";
        public const string E99032 = "The adapter version audit has failed";
    }
}
