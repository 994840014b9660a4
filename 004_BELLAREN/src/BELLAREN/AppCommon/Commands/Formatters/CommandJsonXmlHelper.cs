/*
 * Wraps a command's JSON in a small XML envelope for the message bus, with the JSON UTF-8 encoded
 * and then Base64 encoded inside the JsonB64Body element of the command namespace.
 */
namespace BELLAREN.AppCommon.Commands.Formatters
{
    using System;
    using System.Text;

    public static class CommandJsonXmlHelper
    {
        public const string BELLAREN_COMMAND_SCHEMA = "http://schemas.example/command/1.0/";

        private const string xmlContent = @"<?xml version=""1.0"" encoding=""UTF-8""?><bellaren:Command xmlns:bellaren=""{BELLAREN_COMMAND_SCHEMA}""><bellaren:JsonB64Body>{CONTENT}</bellaren:JsonB64Body></bellaren:Command>";

        /// <summary>
        /// Tworzy message bus - commandxml.
        /// </summary>
        public static string BuildXmlMessage(string commandJson)
        {
            var sb = new StringBuilder(xmlContent);

            // Base64 output holds only letters, digits, plus, slash and equals, so quotes, angle
            // brackets or ampersands in the JSON cannot break the XML.
            var commandContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(commandJson));
            sb.Replace("{BELLAREN_COMMAND_SCHEMA}", BELLAREN_COMMAND_SCHEMA);
            sb.Replace("{CONTENT}", commandContent);


            return sb.ToString();
        }
    }
}
