namespace FantasiaPhone
{
    using System;
    using System.Windows.Navigation;

    // Maps a file type association URI to a page.
    // Called when application is launched via the URI
    class CustomURIMapper : UriMapperBase
    {
        string tempUri;

        public override Uri MapUri(Uri uri)
        {
            tempUri = uri.ToString();

            // Check for and handle a file type association launch.
            if (tempUri.Contains("/FileTypeAssociation"))
            {
                // Adds 10, the length of "fileToken=", so the substring starts at the token value.
                // If the marker is absent, IndexOf gives -1 and the index becomes 9.
                int fileIdIndex = tempUri.IndexOf("fileToken=")+10;
                string fileId = tempUri.Substring(fileIdIndex);

                // Everything after the token is passed on unchanged, including any later query
                // parameters.
                return new Uri("/MainPage.xaml?fileToken=" + fileId, UriKind.Relative);
            }

            // Otherwise perform normal launch.
            return uri;
        }

    }
}
