using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PhotoManager.Services
{
    class GoogleDriveHelpers
    {
        /// <summary>
        /// The DriveFile scope limits access to files this application created or opened.
        /// </summary>
        static string[] Scopes = { DriveService.Scope.DriveFile };
        static string ApplicationName = "Picture Mapper Mobile";

        public async static void AuthentificateTest()
        {
            UserCredential credential;

            // FileMode.Open throws if credentials.json is missing under App.datapath.
            using (var stream = new FileStream(App.datapath + "/credentials.json", FileMode.Open, FileAccess.Read))
            {
                // The file token.json stores the user's access and refresh tokens, and is created
                // automatically when the authorization flow completes for the first time.
                string credPath = App.datapath + "/token.json";
                // Result blocks until the consent flow finishes, and later runs reuse the tokens
                // cached in token.json.
                credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                    GoogleClientSecrets.Load(stream).Secrets,
                    Scopes,
                    "user",
                    CancellationToken.None,
                    new FileDataStore(credPath, true)).Result;
            }

            // Create Drive API service.
            var service = new DriveService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = ApplicationName,
            });

            // Define parameters of request.
            FilesResource.ListRequest listRequest = service.Files.List();
            // Fetches one page of at most 10 files, with Fields trimming each entry to id and
            // name.
            listRequest.PageSize = 10;
            listRequest.Fields = "nextPageToken, files(id, name)";

            // List files.
            IList<Google.Apis.Drive.v3.Data.File> files = listRequest.Execute()
                .Files;
        }
    }
}
