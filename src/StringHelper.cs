/*
 * Uppercases only the first character and passes null or empty strings through unchanged.
 */
namespace Renlezo.Util
{

    public class StringHelper
    {

        public static string ToTitleCase(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Example: "hello world" becomes "Hello world".
            return value.Substring(0, 1).ToUpper() + value.Substring(1);

        }
    }
}
