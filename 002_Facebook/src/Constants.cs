/*
 * Shared string constants: the form field name for the access token and two image MIME types.
 */
namespace Facebook
{
    public static class Constants
    {
        public const string AccessToken = "access_token";

        public static class Mime
        {
            public const string Png = "image/png";
            public const string Jpeg = "image/jpeg";
        }
    }
}
