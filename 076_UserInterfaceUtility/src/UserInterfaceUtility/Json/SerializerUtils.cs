/*
 * Pretty-prints a JSON string in one pass over its characters, tracking whether it is inside a
 * quoted string so commas, brackets and colons within strings are copied unchanged. Outside
 * strings it breaks lines after commas and opening brackets and before closing ones, indenting by
 * depth.
 */
using System.Text;

namespace UserInterfaceUtility.Json
{
    public class SerializerUtils
    {
        // Handling JSON responses simpler
        public static string FormatOutput(string jsonString, char indentChar = ' ', int indent = 2)
        {
            // Whitespace already in the input is kept, so JSON that is already formatted gains
            // extra spacing; line breaks are CRLF and each depth level adds indent copies of
            // indentChar.
            var stringBuilder = new StringBuilder();
            // Set after a backslash so the next character, such as an escaped quote, is copied
            // without toggling inQuotes.
            bool escaping = false;
            bool inQuotes = false;
            int currentIndent = 0;

            foreach (char character in jsonString)
            {
                if (escaping)
                {
                    escaping = false;
                    stringBuilder.Append(character);
                }
                else
                {
                    if (character == '\\')
                    {
                        escaping = true;
                        stringBuilder.Append(character);
                    }
                    else if (character == '\"')
                    {
                        inQuotes = !inQuotes;
                        stringBuilder.Append(character);
                    }
                    else if (!inQuotes)
                    {
                        if (character == ',')
                        {
                            stringBuilder.Append(character);
                            stringBuilder.Append("\r\n");
                            stringBuilder.Append(indentChar, currentIndent * indent);
                        }
                        else if (character == '[' || character == '{')
                        {
                            stringBuilder.Append(character);
                            stringBuilder.Append("\r\n");
                            // Example: {"a":1} becomes {, a line break, two spaces and "a": 1,
                            // then a line break and } at depth 0.
                            stringBuilder.Append(indentChar, ++currentIndent * indent);
                        }
                        else if (character == ']' || character == '}')
                        {
                            stringBuilder.Append("\r\n");
                            // More closing than opening brackets make the repeat count negative,
                            // which StringBuilder.Append rejects with an exception; an empty []
                            // comes out as [, an indented blank line, then ].
                            stringBuilder.Append(indentChar, --currentIndent * indent);
                            stringBuilder.Append(character);
                        }
                        else if (character == ':')
                        {
                            stringBuilder.Append(character);
                            stringBuilder.Append(' ');
                        }
                        else
                        {
                            stringBuilder.Append(character);
                        }
                    }
                    else
                    {
                        stringBuilder.Append(character);
                    }
                }
            }

            return stringBuilder.ToString();
        }
    }
}
