// Stands in for Google.Apis.Drive.v3 (not served by NuGet here): DriveService and the files-list request, built on the served Google.Apis client classes.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Drive.v3
{
    public class DriveService : BaseClientService
    {
        public static class Scope
        {
            public const string DriveFile = "https://www.googleapis.com/auth/drive.file";
        }

        public DriveService(Initializer initializer) : base(initializer)
        {
            Files = new FilesResource(this);
        }

        public FilesResource Files { get; }

        public override string Name => "drive";

        public override string BaseUri => GetEffectiveUri(BaseUriOverride, "https://www.googleapis.com/drive/v3/");

        public override string BasePath => "drive/v3/";

        public override IList<string> Features => new string[0];
    }

    public class FilesResource
    {
        private readonly IClientService service;

        public FilesResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List()
        {
            return new ListRequest(service);
        }

        /// <summary>
        /// Only pageSize and fields are registered here. The library's list request also takes
        /// others, such as q and pageToken.
        /// </summary>
        public class ListRequest : ClientServiceRequest<Data.FileList>
        {
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            [RequestParameter("pageSize", RequestParameterType.Query)]
            public virtual int? PageSize { get; set; }

            [RequestParameter("fields", RequestParameterType.Query)]
            public virtual string Fields { get; set; }

            public override string MethodName => "list";

            public override string HttpMethod => "GET";

            public override string RestPath => "files";

            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("pageSize", new Parameter { Name = "pageSize", IsRequired = false, ParameterType = "query" });
                RequestParameters.Add("fields", new Parameter { Name = "fields", IsRequired = false, ParameterType = "query" });
            }
        }
    }
}

namespace Google.Apis.Drive.v3.Data
{
    public class FileList : IDirectResponseSchema
    {
        [JsonProperty("files")]
        public virtual IList<File> Files { get; set; }

        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        public virtual string ETag { get; set; }
    }

    /// <summary>
    /// Only id and name are mapped here. The library's File also carries many more fields, such as
    /// mimeType.
    /// </summary>
    public class File : IDirectResponseSchema
    {
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        [JsonProperty("name")]
        public virtual string Name { get; set; }

        public virtual string ETag { get; set; }
    }
}
